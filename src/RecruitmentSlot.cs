using System.Collections.Generic;

public class RecruitmentSlot : XmlGameEntity
{
    private static HashSet<string> xmlChildTags = new HashSet<string>(new[] { "RECRUITMENT_OPTION", "UNIT", "UNITSIDE", "UNITWEAPON" });
    public override HashSet<string> XmlChildTags
    {
        get { return xmlChildTags; }
    }
    public RecruitmentTile RecruitmentTile { get { return Parent as RecruitmentTile; } }
    public override string XmlTag { get { return "RECRUITMENT_SLOT"; } }
    [XmlGameProperty]
    public string Size { get; set; }
    [XmlGameProperty]
    public int OrderStars { get; set; }
    [XmlGameProperty]
    public string[] Bands { get; set; }
    [XmlGameProperty]
    public int X { get; set; }
    [XmlGameProperty]
    public int Y { get; set; }
    [XmlGameProperty]
    public int Width { get; set; }
    [XmlGameProperty]
    public int Height { get; set; }
    /// <summary>
    /// A slot holds at most one option. The getter returns the first option child, or null.
    /// </summary>
    public RecruitmentOption RecruitmentOption
    {
        get
        {
            var result = FindAll<RecruitmentOption>(null, null, false);
            return result.Count > 0 ? result[0] : null;
        }
        set
        {
            var lastOption = RecruitmentOption;
            // The current option's cost is refunded in the check. For example, 3 points available,
            // current cost 2 and new cost 5 gives 5 >= 5, so it is accepted.
            var lastCost = lastOption != null ? lastOption.Cost : 0;

            // Validate that the new option can be attached to this slot,
            // and that the army has enough Points to use it
            if (value == null || (value.IsCompatibleWith(this) && lastCost + FindAncestor<Army>().AvailablePoints >= value.Cost))
            {
                // Remove the previous RecruitmentOption (if it exists)
                while (children.Count > 0)
                {
                    RemoveChild(children[0], false);
                }
                // Attach the new RecruitmentOption to the slot
                if (value != null)
                    AddChild(value, false, false);
            }
        }
    }
}
