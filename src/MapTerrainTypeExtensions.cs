/// <summary>
/// Gives each terrain its default defense bonus: 2 for bocage and ruins, 1 for both forest kinds
/// and bushes, and 0 for any other terrain.
/// </summary>
public static class MapTerrainTypeExtensions {
    public static int GetDefaultDefenseBonus(this MapTerrainType terrainType) {
        switch (terrainType) {
            case MapTerrainType.DEEPFOREST:
                return 1;
            case MapTerrainType.FOREST:
                return 1;
            case MapTerrainType.BUSHES:
                return 1;
            case MapTerrainType.BOCAGE:
                return 2;
            case MapTerrainType.RUINE:
                return 2;
            default:
                return 0;
        }
    }
}
