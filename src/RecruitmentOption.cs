/*
 * Models one recruitable option (unit, weapon, consumable or trait) as an XML entity whose
 * properties marked XmlGameProperty hold its side, size, cost, bands, modifiers and flags. It sits
 * under a recruitment slot or tile, which it reaches through FindAncestor. The IsCompatibleWith
 * overloads decide whether it may go into a given slot or tile by matching side, size and bands.
 * IsDead reads a different field depending on Type to tell whether the option is used up.
 */
using System.Collections.Generic;
using System.Linq;

[IsUpdatedViaParse]
public class RecruitmentOption : XmlGameEntity
{
    /// <summary>
    /// Static, so one set is shared by every instance; it lists the element tags accepted as
    /// children of this option.
    /// </summary>
    private static HashSet<string> xmlChildTags = new HashSet<string>(new[] { "UNIT", "UNITSIDE", "UNITWEAPON" });
    public override HashSet<string> XmlChildTags
    {
        get { return xmlChildTags; }
    }
    public override string XmlTag { get { return "RECRUITMENT_OPTION"; } }
    /// <summary>
    /// FindAncestor walks up the parent chain, so these are null when the option is not placed
    /// under a slot or tile.
    /// </summary>
    public RecruitmentSlot RecruitmentSlot { get { return FindAncestor<RecruitmentSlot>(); } }
    public RecruitmentTile RecruitmentTile { get { return FindAncestor<RecruitmentTile>(); } }

    [XmlGameProperty]
    public string Nationality { get; set; }
    [XmlGameProperty]
    public string Size { get; set; }
    [XmlGameProperty]
    public int Cost { get; set; }
    [XmlGameProperty]
    public string[] Bands { get; set; }
    [XmlGameProperty]
    public string Badge { get; set; }
    [XmlGameProperty]
    public string Insignia { get; set; }
    [XmlGameProperty]
    public bool IsBroken { get; set; }
    [XmlGameProperty]
    public int BreakingPoints { get; set; }
    [XmlGameProperty]
    public PlayerSide? PlayerSide { get; set; }

    [XmlGameProperty]
    public RecruitmentOptionType Type { get; set; }
    [XmlGameProperty]
    public int Count { get; set; }
    [XmlGameProperty]
    public bool IsHero { get; set; }
    [XmlGameProperty]
    public bool[] UsableByUnitType { get; set; }
    [XmlGameProperty]
    public int?[] ShootingModifiers { get; set; }
    [XmlGameProperty]
    public int?[] AssaultModifiers { get; set; }
    [XmlGameProperty]
    public bool DoubleAssaultHits { get; set; }
    [XmlGameProperty]
    public bool ForceAssaultRetreat { get; set; }
    [XmlGameProperty]
    public bool AllowsReRoll { get; set; }
    [XmlGameProperty]
    public bool Order { get; set; }
    [XmlGameProperty]
    public bool BluffOrder { get; set; }
    [XmlGameProperty]
    public bool SpecialOrder { get; set; }
    [XmlGameProperty]
    public int? IncreaseInitiative { get; set; }
    [XmlGameProperty]
    public bool IsLocked { get; set; }
    [XmlGameProperty]
    public bool IsPrize { get; set; }
    [XmlGameProperty]
    public bool AMMO_BONUS { get; set; }

    [XmlGameProperty]
    public bool ALLOWSREROLL_US { get; set; }
    [XmlGameProperty]
    public bool ALLOWSREROLL_GER { get; set; }

    [XmlGameProperty]
    public bool CanBeUsedByExplosiveWeapons { get; set; }
    [XmlGameProperty]
    public bool IsBought { get; set; }

    [XmlGameProperty]
    public bool HideInUnitWindow { get; set; }

    public bool IsCompatibleWith(RecruitmentSlot slot)
    {
        // Options offered on a tile hidden from the editor skip every check and fit any slot.
        if (!slot.RecruitmentTile.VisibleInEditor)
            return true;

        // A null PlayerSide fits either side; Size must be an exact string match, and at least one
        // band string must be shared, e.g. option bands {"A","B"} against slot bands {"B"} match,
        // while an empty Bands array never matches.
        return (this.PlayerSide == null || this.PlayerSide.Value == slot.RecruitmentTile.PlayerSide)
            && Size == slot.Size
            && Bands.Any(x => slot.Bands.Any(y => y.Equals(x)));
    }

    public bool IsCompatibleWith(RecruitmentTile tile)
    {
        // The tile is accepted as soon as one slot accepts the option; a hero also passes on any
        // slot when it has no Badge or its Badge equals the tile's. A tile with no slots rejects
        // every option, heroes included.
        foreach (var slot in tile.RecruitmentSlots)
        {
            if (IsCompatibleWith(slot) || (IsHero && (Badge == null || tile.Badge == Badge)))
                return true;
        }

        return false;
    }

    public List<Unit> Units
    {
        get { return FindAll<Unit>(null, null, true); }
    }
    public List<Ability> Abilities
    {
        get { return FindAll<Ability>(null, null, true); }
    }

    public bool IsDead
    {
        get
        {
			// Each Type has its own rule for being used up; types not listed here are never dead.
			if (Type == RecruitmentOptionType.UNIT)
			{
                // TrueForAll returns true on an empty list, so a unit option holding no units
                // counts as dead.
                return Units.TrueForAll(x => x.IsDead);
			}
			else if (Type == RecruitmentOptionType.WEAPON || Type == RecruitmentOptionType.CONSUMABLE)
			{
				// Dead exactly when Count is 0, e.g. 1 → 0 after the last use.
				return Count == 0;
			}
            else if (Type == RecruitmentOptionType.TRAIT)
            {
                // A trait counts as dead once bought.
                return IsBought;
            }
			return false;
        }
    }
}
