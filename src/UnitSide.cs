using System;
using System.Collections.Generic;

/// <summary>
/// One face of a unit counter: the front (fresh) or back (hit, or wreck) side with its values,
/// abilities and weapons.
/// </summary>
public class UnitSide : XmlGameEntity
{
	private static HashSet<String> xmlChildTags = new HashSet<String>(new String[] { "UNITWEAPON", "ABILITY" });

	public override HashSet<String> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}

	public override String XmlTag {
		get {
			return "UNITSIDE";
		}
	}

	public Unit Unit {
		get { return FindAncestor<Unit>(); }
	}

	public bool IsFront { get; set; }

	public bool IsBack { get; set; }

	[XmlGameProperty]
	public String Texture { get; set; }

	[XmlGameProperty]
	public String Texture_Editor { get; set; }

	[XmlGameProperty]
	public int Movements { get; set; }

	/// <summary>
	/// Defence against a shot at the front [0] and at the flank or rear [1] (see ShotSide).
	/// </summary>
	[XmlGameProperty]
	public int[] DefenseValues { get; set; }

	public int DefenseValue {
		get { return DefenseValues != null && DefenseValues.Length > 0 ? DefenseValues[0] : 0; }
	}

	/// <summary>
	/// A hit on this side turns the unit to its other side instead of removing it.
	/// </summary>
	[XmlGameProperty]
	public bool Hit { get; set; }

	[XmlGameProperty]
	public bool IsWreck { get; set; }

	[XmlGameProperty]
	public int WreckDefenseValue { get; set; }

	[XmlGameProperty]
	public int WreckDamage { get; set; }

	public int WreckActualDefenseValue {
		get { return Math.Max(0, WreckDefenseValue - WreckDamage); }
	}

	[XmlGameProperty]
	public int OrderStars { get; set; }

	[XmlGameProperty]
	public int PersonalOrderStars { get; set; }

	[XmlGameProperty]
	public bool Autonomous { get; set; }

	/// <summary>
	/// Null when the unit has no ambush; true on the hidden (ambushed) face.
	/// </summary>
	[XmlGameProperty]
	public bool? Ambush { get; set; }

	/// <summary>
	/// Null when the unit has no tripod; true on the face with the tripod set up.
	/// </summary>
	[XmlGameProperty]
	public bool? Tripod { get; set; }

	/// <summary>
	/// Null when the side has no opportunity fire.
	/// </summary>
	[XmlGameProperty]
	public bool? OpportunityFire { get; set; }

	/// <summary>
	/// Assault value; null when the side cannot assault.
	/// </summary>
	[XmlGameProperty]
	public int? Assault { get; set; }

	[XmlGameProperty]
	public bool Terrifying { get; set; }

	[XmlGameProperty]
	public bool PositiveWaves { get; set; }

	[XmlGameProperty]
	public bool Amphibious { get; set; }

	[XmlGameProperty]
	public bool UrbanFighter { get; set; }

	[XmlGameProperty]
	public int? Scout { get; set; }

	/// <summary>
	/// Range of the charm ability; null when the side has none.
	/// </summary>
	[XmlGameProperty]
	public int? Charm { get; set; }

	public List<UnitWeapon> Weapons {
		get { return FindAll<UnitWeapon>(null, null, false); }
	}

	public List<Ability> Abilities {
		get { return FindAll<Ability>(null, null, false); }
	}
}
