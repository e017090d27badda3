/*
 * Models a recruitment tile for one player side: XML-loaded properties such as cost, badge and
 * order stars, plus child slots, options and units. The child lists are cached in fields while
 * IsCachingEnabled is on, and OnCache clears them so the next read rescans. CampaignPrize searches
 * the Campaign repository for a campaign whose PrizeSrc names this tile, and IsLocked uses that to
 * keep prize tiles locked until their campaign is completed. IsDead combines the slot list and the
 * units.
 */
using System.Collections.Generic;

[IsUpdatedViaParse]
public class RecruitmentTile : XmlGameEntity
{
    /// <summary>
    /// Filled lazily by the getters below and set back to null in OnCache.
    /// </summary>
    private List<RecruitmentSlot> recruitmentSlotsCache;
    private List<RecruitmentOption> recruitmentOptionsCache;

    private static HashSet<string> xmlChildTags = new HashSet<string>(new[] { "RECRUITMENT_SLOT", "RECRUITMENT_OPTION", "UNIT", "UNITSIDE", "UNITWEAPON" });
    public override HashSet<string> XmlChildTags
    {
        get { return xmlChildTags; }
    }
    public override string XmlTag { get { return "RECRUITMENT_TILE"; } }
    [XmlGameProperty]
    public PlayerSide PlayerSide { get; set; }
    [XmlGameProperty]
    public string Nationality { get; set; }
    [XmlGameProperty]
    public int Cost { get; set; }
    [XmlGameProperty]
    public string Subname { get; set; }
    [XmlGameProperty]
    public string Insignia { get; set; }
    [XmlGameProperty]
    public string Badge { get; set; }
    [XmlGameProperty]
    public int BreakingPoints { get; set; }
    [XmlGameProperty]
    public bool IsOfficer { get; set; }
    [XmlGameProperty]
    public bool VisibleInEditor { get; set; }
    [XmlGameProperty]
    public int OrderStars { get; set; }
    [XmlGameProperty]
    public bool IsBought { get; set; }

    public List<RecruitmentSlot> RecruitmentSlots
    {
        get
        {
            // When caching is off the list is rebuilt on each read, but it is still stored, so a
            // later read with caching on returns that stored list until OnCache clears it.
            if (IsCachingEnabled && recruitmentSlotsCache != null)
                return recruitmentSlotsCache;

            return recruitmentSlotsCache = FindAll<RecruitmentSlot>(null, null, false);
        }
    }
    public List<RecruitmentOption> RecruitmentOptions
    {
        get
        {
            if (IsCachingEnabled && recruitmentOptionsCache != null)
                return recruitmentOptionsCache;

            return recruitmentOptionsCache = FindAll<RecruitmentOption>(null, null, true);
        }
    }

    public bool IsCampaignPrize
    {
        get
        {
            return CampaignPrize != null;
        }
    }

    public Campaign CampaignPrize
    {
        get
        {
            // A campaign whose PrizeSrc matches either this tile's Name or its Src claims it;
            // campaigns with a null PrizeSrc are skipped, and Find returns the first match or
            // null. The repository is searched on every read.
            return XmlGameEntity.GetAllFromRepository<Campaign>(false, false).Find(x => x.PrizeSrc != null && (x.PrizeSrc == this.Name || x.PrizeSrc == this.Src));
        }
    }
    private bool? isLocked;
    public bool IsLocked
    {
        get
        {
            // Computed on first read and then kept; OnCache does not reset it, so this instance
            // keeps its first answer.
            if (isLocked != null)
                return isLocked.Value;

            var campaignPrize = CampaignPrize;
            // Tiles that are no campaign's prize are never locked; a prize tile is locked while
            // CampaignManager reports its campaign as not completed.
            isLocked =  CampaignPrize != null && !CampaignManager.Instance.IsCampaignCompleted(campaignPrize);
            return isLocked.Value;
        }
    }

    private List<Unit> unitsCache;
    public List<Unit> Units
    {
        get
        {
            if (IsCachingEnabled && unitsCache != null)
                return unitsCache;

            return unitsCache = FindAll<Unit>(null, null, true);
        }
    }

    public bool IsDead
    {
        get
        {
            // Dead only once no slots remain and every unit is dead; a tile with no slots and no
            // units counts as dead because TrueForAll is true on an empty list.
            return RecruitmentSlots.Count == 0 && Units.TrueForAll(x => x.IsDead);
        }
    }


    /// <summary>
    /// Drops the slot, option and unit caches so the next read rescans the children.
    /// </summary>
    protected override void OnCache()
    {
        // The base runs first, then the three caches are dropped so the next reads rescan the
        // children.
        base.OnCache();
        recruitmentSlotsCache = null;
        recruitmentOptionsCache = null;
        unitsCache = null;
    }
}
