/// <summary>
/// Names the atlases, where each nation's unit atlas is followed by a matching _BACK entry, then
/// counters, recruit tiles and items.
/// </summary>
public enum AtlasEnum
{
    Building,
    Map,
    UnitGER,
    UnitGER_BACK,
    UnitUSA,
    UnitUSA_BACK,
    UnitGE2,
    UnitGE2_BACK,
    UnitENG,
    UnitENG_BACK,
    CounterGER,
    CounterUSA,
    RecruitTileGER,
    RecruitTileUSA,
    RecruitTileENG,
    Item
}
