/// <summary>
/// Four facings N, E, S and W, numbered 0 to 3 clockwise from north.
/// </summary>
public enum RotationEnum 
{
    N,
    E,
    S,
    W
}
