/// <summary>
/// Victory condition kinds; besides plain Use there are five UseBox variants, one for each kind of
/// box.
/// </summary>
public enum VictoryConditionEnum
{
      Points 
    , Eliminate_Units
    , Use
    , UseBoxAmmo
    , UseBoxGrenade
    , UseBoxPanzer
    , UseBoxRifle
    , UseBoxAT_Rifle
    , Survive
    , Occupy
    , Always
}
