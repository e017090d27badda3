/// <summary>
/// Three arrow styles: a plain arrow, a dotted line or a circle.
/// </summary>
public enum eArrowType 
{
    Arrow,
    DottedLine,
    Circle
};
