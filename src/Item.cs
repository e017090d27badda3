using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Fired when a unit is done picking up the item.
/// </summary>
public class PickedItemEvent
{
    /// <summary>
    /// The unit that acquired the item.
    /// </summary>
    public Unit Unit;


    /// <summary>
    /// The item that was picked up.
    /// </summary>
    public Item Item;


    /// <summary>
    /// The position that the item was moved.
    /// </summary>
    public MapPoint PickupPosition;
}

/// <summary>
/// Items can have an owner and the owner is a unit. Used for flares, bazookas, ammo etc.
/// </summary>
public class Item : Unit
{
	public Item()
	{
		
	}

    private Unit owner;

    private MapPoint position;

    /// <summary>
    /// Shared by all items; only these child tags are read for an item.
    /// </summary>
    private static HashSet<String> xmlChildTags = new HashSet<string>(new String[] { "UNITSIDE", "UNITWEAPON" });

    public override HashSet<string> XmlChildTags
    {
        get
        {
            return xmlChildTags;
        }
    }

	public override String XmlTag
	{
		get
		{
			return "ITEM";
		}
	}

    /// <summary>
    /// Owner is for showing it in the UnitDisplayer. As long as Owner is set
    /// the Item is not on the board (its Square is null). Setting the Owner is an operation
    /// taken from the item with "WV-F12-TAKE" and unsetting it is an operation that comes from the unit
    /// with "WV-F10-DROP"
    /// </summary>
    [XmlGameProperty]
    public Unit Owner {
        get { return owner; }
        set
        {
            Debug.Log("HEY Setting owner to " + value);
            owner = value; }
    }

    /// <summary>
    /// This term indicates that the item should be a bonus that has no 
    /// weapon/unit side. When BONUS attribute is set. WV-F04_show_unit uses
    /// this to decide whether show the side in the Picked up dialog.
    /// </summary>
    [XmlGameProperty]
    public Boolean IsBonus { get; set; }

    /// <summary>
    /// Null means not yet computed; AllowedOwners fills it on first read and OnCache resets it.
    /// </summary>
    private List<Unit> allowedOwners
    {
        get;
        set;
    }


    /// <summary>
    /// The allowed owners for this item. If we are caching then the result is returned
    /// from cache -- otherwise the result is computed from the game state. The cache is
    /// invalidated by the OnCache() function.
    /// </summary>
    public List<Unit> AllowedOwners
    {
        get
        {
            if (null == allowedOwners)
            {
                InitFromGameState();
            }

            return allowedOwners;
        }
    }


    /// <summary>
    /// Determins the players that are allowed to take this item from the game state. Basically
    /// allowed if there is an unreached PRECONDITION that points at this unit and give the ITEM verb.
    /// </summary>
    private void InitFromGameState()
    {
        // A unit named by several matching conditions is added once per condition, so the list may
        // hold duplicates.
        allowedOwners = new List<Unit>();

        foreach (Condition c in GameState.ConditionSet.Conditions)
        {
            // Only unreached USE conditions that list this item among their targets grant
            // ownership.
            if (c.Action == ConditionAction.USE && !c.IsReached && Array.IndexOf(c.Targets, this) > -1)
            {
                if (c.Actors != null)
                {
                    foreach (Unit u in c.Actors)
                    {
                        allowedOwners.Add(u);
                    }
                }
                else
                {
                    // A condition without Actors allows every unit of the army on the condition's
                    // PlayerSide.
                    allowedOwners.AddRange(GameState.Armies[(int)c.PlayerSide].Units);
                }
            }
        }
    }

    /// <summary>
    /// Picking up or leaving the item may impact GameState so we must cacl allowed owners again.
    /// </summary>
    protected override void OnCache()
    {
        // Cleared before base.OnCache so the next AllowedOwners read recomputes from the current
        // game state.
        allowedOwners = null;
        base.OnCache();
    }


    /// <summary>
    /// Unit.square is only looked up upon load. The position is looked up
    /// every time square is read. This way the sqaure is updated when parent
    /// is moved. The DeploymentController, and any check-point based saving of
    /// state, needs this.
    /// 
    /// Items like Bazookas can have a position and an owner both. When an owner
    /// is attached the Item is really just sideways on the Owner. Spawning, dropping
    /// and picking up items is done with this logic in mind: UNIT_WV-F10-SPAWN,
    /// WV-F10-DROP, WV-F12-TAKE
    /// </summary>
    public override MapSquare Square
    {
        get
        {
            // An owner that is on the board supplies the square. An owner without a square falls
            // through to the item's own stored position.
            if ((Owner != null) && (Owner.Square != null))
            {
                return Owner.Square;
            }
            else if (position != null)
            {
                // When we are loading from XML, position is available
                // but GameState is not. We get this method call amid loading
                // when UnitWeapon or UnitSide calls MoveToUnit()
                if (GameState != null)
                {
                    return GameState.GetMapSquareAt(position);
                }

                return null;
            }
            else
            {
                return null;
            }
        }
        set
        {
            // Only the position is stored; the square is looked up again from GameState on every
            // read.
            position = (value != null) ? value.Position : null;
            return;
        }
    }

    public override MapPoint GetPosition()
    {
        if (Owner != null)
        {
            // While owned, the item's stored position is ignored and null is returned if the owner
            // is off the board.
            return (Owner.Square != null) ? Owner.Square.Position : null;
        }

        return position;
    }

    /// <summary>
    /// An item counts as destroyed whenever Square is null, so being off the board and being
    /// destroyed are the same state here.
    /// </summary>
    public override bool IsOnBoard { get { return Square != null; } }
    public override bool IsDestroyed { get { return !IsOnBoard; } }

    public override string Src 
    {
        set 
        {
            // The square is read before base.Src is assigned and restored after it, so setting a
            // source keeps the item where it was.
            MapSquare fieldValue = Square;
            base.Src = value;
            Square = fieldValue;
        }
    }


    
    [XmlGameProperty]
    public int Movements { get; set; }

    public override int AvailableMovements
    {
        get
        {
            // A carried item has no moves of its own.
            return (Owner == null) ? Movements : 0;
        }
    }

    public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
    {
        base.LoadFromXml(rootNode, root, loadChildren, isEditMode);

        // Without an X attribute the stored position is left as it was.
        if (rootNode.Attributes["X"] != null)
        {
            position = new MapPoint(0, 0, 0, 0);
            position.InitFromXml(rootNode);
        }

        // The first two UnitSide descendants become front and back. With fewer than two the sides
        // are unchanged; any extra sides are ignored.
        List<UnitSide> sides = FindAll<UnitSide>(null, null, true);
        if (sides.Count >= 2)
        {
            FrontSide = sides[0];
            FrontSide.IsFront = true;
            BackSide = sides[1];
            BackSide.IsBack = true;
        }

        // A missing SIDE attribute reads as FRONT.
        side = (UnitSideType)(int)XmlGameEntity.GetXmlAttribute(rootNode, "SIDE", UnitSideType.FRONT, side.GetType());
    }


    public override bool OnBeforeAddToXml(XmlNode node)
    {
        // Off-board items are written with no coordinates at all.
        if (Square == null)
        {
            X = null;
            Y = null;
            Offset_x = Offset_y = Offset = null;
        }
        else
        {

            X = Square.Position.X;
            Y = Square.Position.Y;

            // Zero offsets are stored as null rather than 0.
            Offset_x = Square.Position.Offset_x == 0 ? null : (int?)Square.Position.Offset_x;
            Offset_y = Square.Position.Offset_y == 0 ? null : (int?)Square.Position.Offset_y;

        }

        return true;
    }

}
