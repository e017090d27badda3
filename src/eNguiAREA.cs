/// <summary>
/// Area sprites of the square info, by sprite name.
/// </summary>
public enum eNguiAREA {
	AREA_MUSTSTOP
}
