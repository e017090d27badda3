/// <summary>
/// NGUI atlases, by the name GAME_INTERFACE.getAtlas takes.
/// </summary>
public enum eAtlases {
	ATLAS_FIRE1
}
