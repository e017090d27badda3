/// <summary>
/// Kinds of recruitment option: unit, consumable, trait or weapon.
/// </summary>
public enum RecruitmentOptionType
{
    UNIT, 
    CONSUMABLE,
    TRAIT,
    WEAPON
}
