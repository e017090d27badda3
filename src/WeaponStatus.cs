/// <summary>
/// Pairs a weapon's status with the logical status of its button.
/// </summary>
public class WeaponStatus
{
    public eWeaponStatus weaponStatus;
    public eButtonLogicalStatus buttonStatus;
}
