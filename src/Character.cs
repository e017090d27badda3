/*
 * Defines an XML-serialized game entity with the CHARACTER tag and no child tags, carrying a full
 * name, two colour arrays and a nation.
 */
using System.Collections.Generic;

public class Character : XmlGameEntity
{
    private static HashSet<string> xmlChildTags = new HashSet<string>();
    public override HashSet<string> XmlChildTags { get { return xmlChildTags; } }
    public override string XmlTag { get { return "CHARACTER"; } }

    [XmlGameProperty]
    public string FullName { get; set; }

    [XmlGameProperty]
    public int[] Color { get; set; }

    [XmlGameProperty]
    public int[] BorderColor { get; set; }

    [XmlGameProperty]
    public string Nation { get; set; }

    public Character()
    {
    }
}
