/// <summary>
/// Terrain types with fixed values 0 to 14; NOT_SET is the last value, 14, so a default-initialised
/// value is CLEAR, not NOT_SET.
/// </summary>
public enum MapTerrainType
{
    CLEAR = 0,
    BOCAGE = 1,
    FOREST = 2,
    BUILDING = 3,
    ROOM = 4,
    DEFPOS = 5,
    RIVER = 6,
    SEA = 7,
    BUSHES = 8,
    DEEPFOREST = 9,
    MUD = 10,
    SWAMP = 11,
    WHEATFIELD = 12,
    RUINE = 13,
    NOT_SET = 14
}
