using System;
using System.Collections.Generic;

/// <summary>
/// A weapon of a unit side, or a weapon bought as a recruitment option (consumable or permanent).
/// </summary>
public class UnitWeapon : XmlGameEntity
{
	private static HashSet<String> xmlChildTags = new HashSet<String>(new String[] { "ABILITY" });

	public override HashSet<String> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}

	public override String XmlTag {
		get {
			return "UNITWEAPON";
		}
	}

	private Unit unit;

	/// <summary>
	/// The unit that carries the weapon. A recruitment option's weapon is shared by the units of
	/// its tile, so Unit.UsableWeapons hands it to the unit listing it.
	/// </summary>
	public Unit Unit {
		get { return unit ?? FindAncestor<Unit>(); }
		set { unit = value; }
	}

	public GameState GameState {
		get { return FindAncestor<GameState>() ?? (Unit != null ? Unit.GameState : null); }
	}

	/// <summary>
	/// The consumable or weapon option the weapon was bought as; null for a weapon of a unit side
	/// (even when the unit itself was bought as an option).
	/// </summary>
	public RecruitmentOption RecruitmentOption {
		get {
			for (XmlGameEntity e = Parent; e != null; e = e.Parent) {
				if (e is Unit)
					return null;
				if (e is RecruitmentOption)
					return (RecruitmentOption)e;
			}
			return null;
		}
	}

	[XmlGameProperty]
	public eWeaponType WeaponType { get; set; }

	/// <summary>
	/// Attack value against each UnitType (index = (int)UnitType); null where the weapon cannot attack.
	/// </summary>
	[XmlGameProperty]
	public int?[] AttackValues { get; set; }

	[XmlGameProperty]
	public int? LimitedRange { get; set; }

	/// <summary>
	/// Penalty for firing after moving; null when the weapon cannot fire on the move.
	/// </summary>
	[XmlGameProperty]
	public int? FireOnMove { get; set; }

	[XmlGameProperty]
	public int Destruction { get; set; }

	[XmlGameProperty]
	public int? Dispersal { get; set; }

	[XmlGameProperty]
	public bool IsDispersalMandatory { get; set; }

	[XmlGameProperty]
	public bool? Howitzer { get; set; }

	[XmlGameProperty]
	public bool? IndirectFire { get; set; }

	[XmlGameProperty]
	public int? Smoke { get; set; }

	[XmlGameProperty]
	public int? SmokeIncrement { get; set; }

	[XmlGameProperty]
	public bool Hawkeye { get; set; }

	[XmlGameProperty]
	public bool Perforating { get; set; }

	[XmlGameProperty]
	public bool SuppressiveFire { get; set; }

	[XmlGameProperty]
	public bool FrighteningShot { get; set; }

	[XmlGameProperty]
	public bool IgnoreDamageRoll { get; set; }

	[XmlGameProperty]
	public bool IgnoreOpportunityFire { get; set; }

	[XmlGameProperty]
	public bool CanBeThrownInBuildings { get; set; }

	[XmlGameProperty]
	public bool HasFired { get; set; }

	/// <summary>
	/// Area weapons aim at an interspace: dispersal, howitzer and smoke weapons.
	/// </summary>
	public bool IsAreaWeapon {
		get { return Dispersal.HasValue || Howitzer.HasValue || Smoke.HasValue; }
	}

	public bool IsStickyBomb {
		get { return WeaponType == eWeaponType.StickyBomb; }
	}

	public bool IsSniper {
		get { return WeaponType == eWeaponType.SniperRifle; }
	}

	public bool IsExplosive {
		get {
			switch (WeaponType) {
			case eWeaponType.Rifles:
			case eWeaponType.MachineGunInf:
			case eWeaponType.MachineGunLV:
			case eWeaponType.SniperRifle:
			case eWeaponType.SmokeGrenade:
				return false;
			default:
				return true;
			}
		}
	}

	/// <summary>
	/// Weapons that come from a recruitment option rather than from the unit's side.
	/// </summary>
	public bool IsConsumable {
		get { return RecruitmentOption != null; }
	}

	public bool IsPermanentWeapon {
		get { return RecruitmentOption != null && RecruitmentOption.Type == RecruitmentOptionType.WEAPON; }
	}

	/// <summary>
	/// The first weapon of a side is its primary weapon (the one a gun damage marker disables).
	/// </summary>
	public bool IsPrimary {
		get {
			UnitSide side = Parent as UnitSide;
			return side != null && side.Weapons.IndexOf(this) == 0;
		}
	}

	public List<Ability> Abilities {
		get { return FindAll<Ability>(null, null, false); }
	}

	public int? GetFireOnMoveBy(Unit shooter)
	{
		return FireOnMove;
	}

	public ShootingActionEnumerator GetShootingEnumerator(Unit shooter)
	{
		return new ShootingActionEnumerator(this, shooter);
	}

	public AreaShootingActionEnumerator GetAreaShootingEnumerator(Unit shooter)
	{
		return new AreaShootingActionEnumerator(this, shooter);
	}

	public StickyBombActionEnumerator GetStickyBombEnumerator(Unit bomber)
	{
		return new StickyBombActionEnumerator(this, bomber);
	}

	public BuildingDestructionActionEnumerator GetBuildingDestructionEnumerator(Unit shooter)
	{
		return new BuildingDestructionActionEnumerator(this, shooter);
	}

	public WreckDestructionActionEnumerator GetWreckDestructionEnumerator(Unit shooter)
	{
		return new WreckDestructionActionEnumerator(this, shooter);
	}
}
