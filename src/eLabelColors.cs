/// <summary>
/// Six label colors; White is 0, so default-initialized values are White.
/// </summary>
public enum eLabelColors
{
	White,
	Orange,
	Green,
	Black,
	Red,
	Grey
}
