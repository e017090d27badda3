using System;

/// <summary>
/// Marks which fields and properties are saved and how they are loaded.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class XmlGamePropertyAttribute
    : Attribute
{
    /// <summary>
    /// Options are set by name; unset flags stay false and Priority stays 0.
    /// </summary>
    public XmlGamePropertyAttribute()
    {
    }

    // Story name of XML tag, e.g. CAMPAIGN, SCENARIO - used in Game progress saving
    public String TagName { get; set; }
    
    // Story default property, e.g. CAMPAIGN.companyName, such that XmlClassName is superfluous
    public String DefaultProperty { get; set; }

    // Construct default property only, e.g. for loading purchased scenarios
    public bool ConstructDefault { get; set; }

    // Prevent writing to XML in certain cases (transient vars, special formatting squirreled away elsewhere)
    public bool DontWrite { get; set; }

    // For writeable properties only: the amount of information to be written - useful to limit save file size
    public bool WriteOnlyOnSrc { get; set; }

    // The priority with which a property should be loaded
    public int Priority { get; set; }
}
