using UnityEngine;

/// <summary>
/// On a fire, ability or option button: what the button stands for (ability, weapon and its
/// index, status), its highlight sprite and, for options such as extra ammo, how many uses are
/// available and chosen.
/// </summary>
public class scriptButtonFireType : MonoBehaviour
{
	public eAbilities FireAbility;
	public int weaponIndex;
	public UnitWeapon Weapon;
	public UISprite sprHighlight;
	public eButtonLogicalStatus ButtonLogicalStatus;
	public eWeaponStatus weaponStatus;

	public bool optionChecked;
	public int optionNumberAvailable;
	public int optionNumberConsumed;
	public BonusModifier optionBonusModifier;
}
