/*
 * Describes one store item read from XML under the PURCHASEITEM tag: a Code that orders and names
 * the store cells, the billing PurchaseId, the cell image, and screenshot, image and description
 * arrays read together by index.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseItem : XmlGameEntity
{
    private static readonly HashSet<string> xmlChildTags = new HashSet<string>();

    public override HashSet<string> XmlChildTags
    {
        get
        {
            return xmlChildTags;
        }
    }

    public override string XmlTag
    {
        get { return "PURCHASEITEM"; }
    }

    [XmlGameProperty]
    public int Code
    {
        get;
        set;
    }

    [XmlGameProperty]
    public string PurchaseId
    {
        get;
        set;
    }

    [XmlGameProperty]
    public double Price
    {
        get;
        set;
    }

    [XmlGameProperty]
    public string CellImage
    {
        get;
        set;
    }
    
    [XmlGameProperty]
    public string[] Images
    {
        get;
        set;
    }

    /// <summary>
    /// Its length sets how many screenshot cells the store builds.
    /// </summary>
    [XmlGameProperty]
    public string[] ScreenShots
    {
        get;
        set;
    }

    [XmlGameProperty]
    public string[] Descriptions
    {
        get;
        set;
    }

}
