/*
 * Base class for placed map objects: it holds a position, size, rotation and terrain type, and
 * keeps its children sorted by descending Zorder. The Position setter shifts every child by the
 * same delta and mirrors the point into the X, Y and offset properties that are written to XML.
 * Hit tests recurse into children and return the deepest entity containing a point. Loading adds
 * the parent's position to the stored one, and saving writes RelativePosition, so XML holds
 * parent-relative coordinates while memory holds absolute ones. Setting Rotation performs repeated
 * clockwise quarter turns.
 */
using System;

using System.Xml;
using UnityEngine;



public class MapEntity : XmlGameEntity, System.IComparable<XmlGameEntity>
{
    /// <summary>
    /// Absolute position; assign it through Position so that children move with it.
    /// </summary>
    protected MapPoint position = new MapPoint(0, 0, 0, 0);
    protected int rotation = 0;
    private MapTerrainType terrainType;


    public MapEntity()
    {

    }

    [XmlGameProperty(DefaultProperty = "DefaultWidth")]
    public int Width { get; set; }

    [XmlGameProperty(DefaultProperty = "DefaultHeight")]
    public int Height { get; set; }

    [XmlGameProperty]
    public int X { get; set; }

    [XmlGameProperty]
    public int Y { get; set; }

    [XmlGameProperty]
    public int Offset_x { get; set; }

    [XmlGameProperty]
    public int Offset_y { get; set; }


    [XmlGameProperty]
    public int Offset { get; set; }

    [XmlGameProperty(TagName = "TYPE", Priority = -1, DefaultProperty = "DefaultTerrainType")]
    public virtual MapTerrainType TerrainType { 
        get { return terrainType; } 
        set { terrainType = value; } 
    }


    public virtual int CompareTo(XmlGameEntity b)
    {
        // The comparison is reversed, so sorting puts a higher Zorder first, e.g. a building (4)
        // before a map (1).
        return ((MapEntity) b).Zorder.CompareTo(Zorder);
    }

    public bool Contains(MapPoint point)
    {
        // Micro coordinates run two per square on each axis, and the range is half-open: Width 2
        // at Micro_x 10 covers 10 through 13.
        return (
            point.Micro_x >= position.Micro_x
            &&
            point.Micro_x < position.Micro_x + (Width * 2)
            &&
            point.Micro_y >= position.Micro_y
            && 
            point.Micro_y < position.Micro_y + (Height * 2)
        );
    }

    public bool Contains(int micro_x, int micro_y)
    {
        return (
            micro_x >= position.Micro_x
            &&
            micro_x < position.Micro_x + (Width * 2)
            &&
            micro_y >= position.Micro_y
            &&
            micro_y < position.Micro_y + (Height * 2)
        );
    }

    public virtual MapEntity GetMapEntityAt(MapPoint point)
    {
        if (Contains(point))
        {
            // Children are checked in their sorted order, higher Zorder first, and the first hit
            // wins; if no child claims the point, this entity is returned.
            foreach (MapEntity c in children)
            {
                MapEntity e = c.GetMapEntityAt(point);
                if (e != null)
                {
                    return e;
                }
            }

            return this;
        }
        else
        {
            return null;
        }
    }

    public virtual T GetMapEntityAt<T>(MapPoint point) where T : MapEntity, new()
    {
        // The throwaway new T() only supplies the tag to match, which is why T needs a
        // parameterless constructor.
        return GetMapEntityAt<T>(point, new T().XmlTag);
    }

    protected virtual T GetMapEntityAt<T>(MapPoint point, String theXmlTag) where T : MapEntity
    {
        if (Contains(point))
        {
            foreach (MapEntity c in children)
            {
                T e = c.GetMapEntityAt<T>(point, theXmlTag);
                if (e != null)
                {
                    return e;
                }
            }

            // Inside the area but with a different tag, this returns null, so the caller goes on
            // to the next sibling.
            if (this.XmlTag == theXmlTag)
            {
                return this as T;
            }
        }

        return null;
    }

    public virtual void RotateClockwise()
    {
        MapPoint oldPosition = this.Position;
        // Moving to the origin makes the setter shift the children into coordinates relative to
        // this entity; restoring oldPosition at the end shifts them back.
        this.Position = new MapPoint(0,0,0,0);
        
        int t = Height;
        Height = Width;
        Width = t;

        foreach (MapEntity c in children)
        {
            // The child's relative square turns a quarter: new X = Width − c.Height − Y, where
            // Width is already the old Height, new Y = X, and offsets become (−Offset_y,
            // Offset_x). With old size 4×2, a 1×1 child at (0, 0) moves to (1, 0).
            var newPos = new MapPoint(Width - c.Height - c.position.Y, c.position.X, -c.position.Offset_y, c.position.Offset_x);
            c.Position = newPos;
            // The child's Position is set before it rotates, so its own children move with it and
            // are then turned around it.
            c.RotateClockwise();
        }

        this.Position = oldPosition;
    }

    public override string XmlRepositoryFile
    {
        get
        {
            return "XML/MAPS/" + XmlTag;
        }
    }

    /// <summary>
    /// When a new Child is added we need to make sure the children are sorted - not in XML order, but such
    /// that they are drawn in the correct order.
    /// </summary>
    /// <param name="child"></param>
    public override void AddChild(XmlGameEntity child, bool preventCaching = false, bool assignNewId = false)
    {
        base.AddChild(child, preventCaching, assignNewId);
		// While caching is locked, sorting is deferred; LoadChildNodes sorts once after all
		// children are read.
		if(!IsCachingLocked)
		    children.Sort();
    }

    /// <summary>
    /// We also do it after the children have been read in.
    /// </summary>
    /// <param name="rootNode"></param>
    /// <param name="isEditMode"></param>
    /// <param name="root"></param>
    public override void LoadChildNodes(XmlNode rootNode, bool isEditMode, XmlGameEntity root)
    {
        // When setting the XML we don't want to clear the cache because it hasn't rendered  yet
        IsCachingLocked = true;
        base.LoadChildNodes(rootNode, isEditMode, root);
        IsCachingLocked = false;
        children.Sort();
    }

    /// <summary>
    /// Outside edit mode the position is read from the node; entities nested in another
    /// map entity are then shifted by the parent's position.
    /// </summary>
    /// <param name="rootNode"></param>
    /// <param name="isEditMode"></param>
    /// <param name="root"></param>
    public override void LoadFromXml(XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
    {
        base.LoadFromXml(rootNode, root, loadChildren, isEditMode);

        // In edit mode the node's coordinates are not applied here, and the current position is
        // kept.
        if (!isEditMode)
        {
            MapPoint p = new MapPoint(0, 0, 0, 0);
            p.InitFromXml(rootNode);
            Position = p;
        }

		if((Parent!=null)&&(Parent is MapEntity)){
			// Stored coordinates are relative to the parent, so adding the parent's Position makes
			// them absolute.
			Position = Position + ((MapEntity)Parent).Position;
		}
    }
 
    public override bool OnBeforeAddToXml(XmlNode node)
    {
        // Written relative to the parent, the way LoadFromXml reads it back.
        RelativePosition.AddToXml(node);
        return true;
    }

    public override Boolean OnBeforeAddEditedChildrenToXml(XmlNode node, XmlGameEntity srcEntity, XmlGameEntity root)
    {
        // Copies this entity's current placement onto srcEntity before its edited children are
        // written.
        MapEntity me = (MapEntity)srcEntity;
        me.Position = this.Position;
        me.Rotation = this.Rotation;
        return true;
    }

    /// <summary>
    /// Position relative to parent entity.
    /// </summary>
    public MapPoint RelativePosition
    {
        get
        {
            MapPoint center = new MapPoint();
            MapEntity parentEntity = Parent as MapEntity;
            if (parentEntity != null)
            {
                center = parentEntity.Position;
            }

            return this.Position - center;
        }
    }

    public override String XmlTag 
    {
        get
        {
            return "MAPENTITY";
        }
    }

    public virtual int DefaultWidth { get { return 1; } }

    public virtual int DefaultHeight { get { return 1; } }

    public virtual MapTerrainType DefaultTerrainType
    {
        get
        {
            return MapTerrainType.NOT_SET;
        }
    }

    public virtual int Zorder
    {
        get
        {
            return 0;
        }
    }

    public override string Src
    {
        set
        {
            // Position and Rotation are captured before base.Src and reassigned afterwards, so the
            // entity keeps its placement whatever base.Src changes.
            MapPoint fieldValue = Position;
            int fieldValue2 = Rotation;

            base.Src = value;

            Position = fieldValue;
            Rotation = fieldValue2;
        }
    }

    public MapPoint Position
    {
        get
        {
            return this.position;
        }

        set
        {

            // Only shift children when the position is manually set:
            MapPoint delta = value - position;
            // Each child moves through its own setter, so the same delta reaches every descendant.
            foreach (MapEntity child in children)
            {
                child.Position += delta;
            }

            this.position = value;
            this.X = value.X;
            this.Y = value.Y;
            this.Offset = this.Offset_x = this.Offset_y = 0;

            // Equal offsets are stored as a single Offset, otherwise as separate values: (1, 1)
            // gives Offset 1, while (1, 0) gives Offset_x 1 and Offset_y 0.
            if (value.Offset_x == value.Offset_y)
                this.Offset = value.Offset_x;
            else
            {
                this.Offset_x = value.Offset_x;
                this.Offset_y = value.Offset_y;
            }
        }
    }

    [XmlGameProperty]
    public int Rotation
    {
        get
        {
            return rotation;
        }
        set
        {
            if (value != rotation)
            {
                // Turns only go forward: from rotation 3 to a value of 1, the target becomes 5,
                // two turns run (3→4→5), and 5 % 4 leaves 1.
                value = value % 4;
                if (value < rotation)
                {
                   value += 4;
                }

                while (rotation < value)
                {
                    RotateClockwise();
                    rotation++;
                }

                rotation = rotation % 4;
            }

        }
    }
}
