/// <summary>
/// Names three effects: a building drop, a map drop and a building delete.
/// </summary>
public enum EffectEnum
{
    BuildingDrop,
    MapDrop,
    BuildingDelete
}
