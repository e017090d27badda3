/// <summary>
/// Score entry categories: campaign, scenario or skirmish.
/// </summary>
public enum ScoreEntryType 
{
    CAMPAIGN,
    SCENARIO,
    SKIRMISH
};
