/*
 * Two small records attached to map squares and filled from XML nodes. MapLOSPenalty keys a value
 * by an offset, with an optional rail and a set of safe offsets, and can turn a quarter clockwise.
 * MapLink stores a typed offset from a source square to a destination square, and only the
 * "MOVEMENT" type allows moving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class MapLOSPenalty
{
    public MapSquare source;
    public MapPoint delta;
    public MapPoint[] safeDeltas;
	public HashSet<MapPoint> safePositions;
    public int value;
    public int? rail;

    public MapLOSPenalty(MapPoint delta = null) { 
        this.delta = delta; 
    }

    public void LoadFromXml(System.Xml.XmlNode rootNode)
    {
        MapPoint position = new MapPoint(0, 0, 0, 0);
        position.InitFromXml(rootNode);
        this.delta = position;

        XmlAttribute a = rootNode.Attributes["RAIL"];
        if (a != null)
        {
            // RAIL is parsed as a nullable int; when the attribute is absent, rail stays null.
            rail = (int?) XmlGameEntity.GetXmlAttribute(a.Value, null, typeof(int?));
        }

        XmlAttribute y = rootNode.Attributes["SAFEDELTAS"];
        if (y != null)
        {
            this.safeDeltas = (MapPoint[]) XmlGameEntity.GetXmlAttribute(y.Value, null, typeof(MapPoint[]));
        }

        XmlAttribute t = rootNode.Attributes["VALUE"];
        if (t != null)
        {
            // VALUE falls back to 0 when it cannot be parsed; when absent, the field keeps its
            // default of 0.
            this.value = (Int32)XmlGameEntity.GetXmlAttribute(t.Value, (Int32)0, typeof(Int32));
        }
        
    }

    public void RotateClockwise()
    {
        // A quarter turn in micro units maps (x, y) to (−y, x), e.g. (2, 1) becomes (−1, 2); each
        // safe delta is turned in place the same way.
        this.delta = MapPoint.FromMicro(-this.delta.Micro_y, this.delta.Micro_x);
        if (this.safeDeltas != null)
        {
            for (int i = 0; i < this.safeDeltas.Length; i++)
            {
                this.safeDeltas[i] = MapPoint.FromMicro(-this.safeDeltas[i].Micro_y, this.safeDeltas[i].Micro_x);
            }
        }
    }
}

public class MapLink
{
    public MapSquare source;
    public MapSquare destination;
    public MapPoint delta;
    public String type;

    /// <summary>
    /// With no type given, a link counts as a movement link.
    /// </summary>
    public MapLink(MapPoint delta = null, String type = "MOVEMENT")
    {
        this.delta = delta;
        this.type = type;
    }

    /// <summary>
    /// Link is from source to destination and type can be movement, etc.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="destination"></param>
    /// <param name="type"></param>
    public MapLink(MapSquare source, MapSquare destination, String type)
    {
        this.source = source;
        this.destination = destination;
        this.type = type;
        // The delta runs from source to destination: destination minus source.
        this.delta = this.destination.Position - this.source.Position;
    }

    public void LoadFromXml(System.Xml.XmlNode rootNode)
    {
        MapPoint position = new MapPoint(0, 0, 0, 0);
        position.InitFromXml(rootNode);
        this.delta = position;

        XmlAttribute y = rootNode.Attributes["TYPE"];
        if (y != null)
        {
            // The type is upper-cased so that "movement" in XML still matches the "MOVEMENT" check
            // in CanMove.
            this.type = y.Value.ToUpper();
        }

    }

    public bool CanThrowGranade { get { return true; } }
    public bool CanMove { get { return this.type == "MOVEMENT"; } }
}
