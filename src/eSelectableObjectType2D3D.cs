/// <summary>
/// An object is 2D (obj2D, 0, the default) or 3D (obj3D, 1).
/// </summary>
public enum eSelectableObjectType2D3D
{
	obj2D,
	obj3D
}
