/// <summary>
/// Four camera drag directions, Left, Top, Right and Bottom, with Left as zero.
/// </summary>
public enum eCameraDragDirections
{
    Left,
    Top,
    Right,
    Bottom
}
