/*
 * A building on the map, stored under "MAPBUILDING" with map squares as children, defense values
 * and a set of walls. Loading parses WALL child nodes into Wall objects when the node has no SRC
 * attribute, and rotating turns those walls along with the base entity's children. The Squares
 * list is cached until OnCache clears it, and saving drops WIDTH and HEIGHT from the written node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml;

[global::IsUpdatedViaParse]
public class MapBuilding : MapEntity
{


    public MapBuilding()
    {

    }

    private static HashSet<String> xmlChildTags = new HashSet<string>(new String[] { "MAPSQUARE" });

    public override HashSet<string> XmlChildTags
    {
        get
        {
            return xmlChildTags;
        }
    }

    [XmlGameProperty]
    public string RuineSrc { get; set; }

    [XmlGameProperty]
    public string Texture { get; set; }

    [XmlGameProperty]
    public string Texture_Ruine { get; set; }

    [XmlGameProperty]
    public bool CanShootThru { get; set; }

    [XmlGameProperty]
    public float GO_WIDTH { get; set; }

    [XmlGameProperty]
    public float GO_HEIGHT { get; set; }

    [XmlGameProperty]
    public int DefenseValue { get; set; }

    [XmlGameProperty]
    public int DefenseBonus { get; set; }

    [XmlGameProperty]
    public int Damage { get; set; }

    [XmlGameProperty]
    public string SrcRuine { get; set; }

    /// <summary>
    /// Damage lowers defense but never below zero: DefenseValue 3 with Damage 5 gives 0.
    /// </summary>
    public int ActualDefenseValue { get { return Math.Max(0, DefenseValue - Damage); } }

    [XmlGameProperty]
    public bool IsWreck { get; set; }

    public Wall[] walls;

    public override string XmlTag
    {
        get
        {
            return "MAPBUILDING";
        }
    }

    public override MapTerrainType DefaultTerrainType
    {
        get
        {
            return MapTerrainType.BUILDING;
        }
    }

    public override int Zorder
    {
        get
        {
            return 4;
        }
    }

    private List <MapSquare> squaresCache;

    public List<MapSquare> Squares
    {
        get
        {
            List<MapSquare> returnMe;

            // The stored list is reused only while caching is enabled; otherwise it is rebuilt
            // with FindAll on every read and stored again.
            if (true == IsCachingEnabled && null != squaresCache)
            {
                returnMe = squaresCache;
            }
            else
            {
                returnMe = squaresCache = FindAll<MapSquare>(null, null, true);
            }

            return returnMe;
        }
    }


    protected override void OnCache()
    {
        base.OnCache();
        // Clearing the field makes the next Squares read rebuild the list from the current
        // children.
        squaresCache = null;
    }

    public override void LoadFromXml(System.Xml.XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
    {
        base.LoadFromXml(rootNode, root, loadChildren, isEditMode);

		// Walls are read only when there is no SRC attribute; with SRC present, the walls field is
		// not assigned here.
		if(rootNode.Attributes["SRC"]==null){
			XmlNodeList wallNodes = rootNode.SelectNodes("WALL");
			
			this.walls = new Wall[wallNodes.Count];
			
			for(int i = 0; i<wallNodes.Count; i++){
				this.walls[i] = Wall.Parse(wallNodes[i]);
				
				this.walls[i].parent = this;
				
			}
		}
    }

    public override void AddToXml(System.Xml.XmlNode parentNode, XmlGameEntity root)
    {
        base.AddToXml(parentNode, root);

        // base.AddToXml has just appended this building's node, so LastChild is that node.
        XmlNode entry = parentNode.LastChild;
        entry.Attributes.RemoveNamedItem("WIDTH");
        entry.Attributes.RemoveNamedItem("HEIGHT");
    }

    /// <summary>
    /// When buildings are rotated so are their walls
    /// </summary>
    public override void RotateClockwise()
    {
        base.RotateClockwise();

        if (walls != null)
        {
            foreach (Wall w in walls)
            {
                // A quarter turn maps (x, y) to (2·Width − y, x). base.RotateClockwise has already
                // swapped Width and Height, so Width here is the old Height; with an old Height of
                // 3, the point (1, 0) becomes (6, 1).
                w.start = new Vector2(2 * this.Width - w.start.y, w.start.x);
                w.end = new Vector2(2 * this.Width - w.end.y, w.end.x);
            }
        }
    }

}
