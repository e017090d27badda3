/// <summary>
/// Trait sprites of the square info, by sprite name.
/// </summary>
public enum eNguiTRAIT {
	AREA_MODS_OPP
}
