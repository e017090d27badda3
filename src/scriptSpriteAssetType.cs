using UnityEngine;

/// <summary>
/// On a sprite standing for one of a unit's assets (a weapon, a consumable option or an ability):
/// it opens the matching info window. Plain info slots open it on click; fire buttons, whose click
/// selects the weapon, on double click.
/// </summary>
public class scriptSpriteAssetType : MonoBehaviour
{
	private cGameUnit unit;
	private UnitWeapon weapon;
	private WeaponInfo weaponInfo;
	private ConsumableInfo consumable;
	private eAbilities ability = eAbilities.NONE;

	public void Setup(cGameUnit _unit, UnitWeapon w, WeaponInfo wi, ConsumableInfo ci, eAbilities a = eAbilities.NONE)
	{
		unit = _unit;
		weapon = w;
		weaponInfo = wi;
		consumable = ci;
		ability = a;
	}

	void OnClick()
	{
		if (GetComponent<scriptButtonFireType>() == null)
			ShowInfo();
	}

	void OnDoubleClick()
	{
		ShowInfo();
	}

	void ShowInfo()
	{
		if (unit == null)
			return;
		vNguiWindowsManager wm = Settings.GAMEWORLD.CIM.NguiWindowsManager;
		if (weapon != null)
		{
			vWinInfo_Unit_Weapon win = (vWinInfo_Unit_Weapon)wm.GetWindow(vWinInfo_Unit_Weapon.Name);
			win.Reset();
			win.ShowWeapon(weapon, unit);
		}
		else if (consumable != null)
		{
			vWinInfo_Unit_Consumable win = (vWinInfo_Unit_Consumable)wm.GetWindow(vWinInfo_Unit_Consumable.Name);
			win.Reset();
			win.ShowConsumable(consumable, unit);
		}
		else if (ability != eAbilities.NONE)
			((vWinInfo_Unit_Ability)wm.GetWindow(vWinInfo_Unit_Ability.Name)).ShowAbility(ability, unit, gameObject);
	}
}
