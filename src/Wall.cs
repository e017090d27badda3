using System.Xml;
using UnityEngine;

/// <summary>
/// A wall of a building: a segment in micro units (two per square), relative to the building's
/// position. The shot ray of LOSChecker is a Wall too, in board micro units.
/// </summary>
public class Wall
{
	public Vector2 start;
	public Vector2 end;
	public MapBuilding parent;

	/// <summary>
	/// Reads a WALL node: X1, Y1 (start) and X2, Y2 (end).
	/// </summary>
	public static Wall Parse(XmlNode node)
	{
		return new Wall {
			start = new Vector2((int)XmlGameEntity.GetXmlAttribute(node, "X1", 0, typeof(int)), (int)XmlGameEntity.GetXmlAttribute(node, "Y1", 0, typeof(int))),
			end = new Vector2((int)XmlGameEntity.GetXmlAttribute(node, "X2", 0, typeof(int)), (int)XmlGameEntity.GetXmlAttribute(node, "Y2", 0, typeof(int)))
		};
	}

	/// <summary>
	/// True when this segment crosses the wall moved by offset (the building's position);
	/// touching an end point counts as crossing.
	/// </summary>
	public bool Intersects(Wall wall, Vector2 offset)
	{
		Vector2 a = start, b = end, c = wall.start + offset, d = wall.end + offset;
		float d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
		if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
			return true;
		return (d1 == 0 && OnSegment(c, d, a)) || (d2 == 0 && OnSegment(c, d, b))
			|| (d3 == 0 && OnSegment(a, b, c)) || (d4 == 0 && OnSegment(a, b, d));
	}

	static float Cross(Vector2 p, Vector2 q, Vector2 r)
	{
		return (q.x - p.x) * (r.y - p.y) - (q.y - p.y) * (r.x - p.x);
	}

	static bool OnSegment(Vector2 p, Vector2 q, Vector2 r)
	{
		return Mathf.Min(p.x, q.x) <= r.x && r.x <= Mathf.Max(p.x, q.x) && Mathf.Min(p.y, q.y) <= r.y && r.y <= Mathf.Max(p.y, q.y);
	}
}
