/*
 * Describes one scenario objective read from a CONDITION element: the action to test, the actors,
 * targets, locations and turns it concerns, and how often it has fired. ConditionSet evaluates it
 * and raises TriggerCount. Its CONSEQUENCE children are exposed as Consequences, cached while
 * caching is enabled and dropped whenever OnCache runs.
 */
using System;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Description of Condition.
/// </summary>
public class Condition : XmlGameEntity
{
	[XmlGameProperty]
	public bool MustBeAlone {get;set;}

	[XmlGameProperty]
	public PlayerSide PlayerSide {get;set;}

	[XmlGameProperty]
	public ConditionAction Action {get;set;}
	
	[XmlGameProperty]
	public XmlGameEntity[] Actors {get;set;}
	
	[XmlGameProperty]
	public int? ActorsQuantity {get;set;}

	[XmlGameProperty]
	public XmlGameEntity[] Targets {get;set;}

	[XmlGameProperty]
	public int? TargetQuantity {get;set;}
	
	[XmlGameProperty]
	public MapPoint[] Locations {get;set;}

	[XmlGameProperty]
	public int[] Turns {get;set;}

	[XmlGameProperty]
	public bool HappensOnlyAtEndOfTurn {get;set;}

	[XmlGameProperty]
	public int TriggerCount {get;set;}

	/// <summary>
	/// ConditionSet.Update skips conditions already reached, so its own increments stop at 1.
	/// </summary>
	public bool IsReached
	{
		get
		{
			return this.TriggerCount > 0;
		}
	}
	
	/// <summary>
	/// The XML child tags that BaseGameEntity understands. We override this because we don't currently support PlayerActions
	/// </summary>
	/// <value>The xml child tags.</value>
	static HashSet<string> xmlChildTags = new HashSet<string>()
	{
		"CONSEQUENCE",
	};

	public override HashSet<string> XmlChildTags
	{
		get
		{
			return xmlChildTags;
		}
	}
	
	public override string XmlTag
	{
		get
		{
			return "CONDITION";
		}
	}

    List<Consequence> consequencesCache;

    /// <summary>
    /// Returns the stored list only when caching is on and a list exists; otherwise it runs FindAll
    /// again and stores the result, so with caching off every read searches anew.
    /// </summary>
    public List<Consequence> Consequences
    {
        get
        {
            if (this.IsCachingEnabled && this.consequencesCache != null)
            {
                return this.consequencesCache;
            }
            else
            {
                return this.consequencesCache = this.FindAll<Consequence>();
            }
        }
    }

    protected override void OnCache()
    {
        base.OnCache();

        this.consequencesCache = null;
    }

	public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		base.LoadFromXml(rootNode, root, loadChildren, isEditMode);
	}
}
