/*
 * Represents a map position in half-square steps: each axis stores a whole-square coordinate plus
 * an offset, and the combined micro value is coordinate*2+offset. Equality, hashing, the text form
 * and every arithmetic operator work on micro values, and results are split again through the
 * Micro setters. Two points built with different X/offset pairs but the same micro value are
 * therefore equal. XML load and save use the split X, Y and offset form instead.
 */
using UnityEngine;
using System.Xml;
using Utilz;

public class MapPoint : Positionable, System.IEquatable<MapPoint> {
	private int x;
	private int y;
	private int offset_x;
	private int offset_y;
	
	public MapPoint(){}
	public MapPoint(int x, int y, int offset_x=0, int offset_y=0) {
		this.x = x;
		this.y = y;
		this.offset_x = offset_x;
		this.offset_y = offset_y;
	}
	
	public static MapPoint FromMicro(int micro_x, int micro_y) {
		return new MapPoint() { Micro_x = micro_x, Micro_y = micro_y };
	}
	
	public void InitFromXml(XmlNode rootNode) {
		X = (int) XmlGameEntity.GetXmlAttribute(rootNode, "X", X, typeof(int));
		Y = (int) XmlGameEntity.GetXmlAttribute(rootNode, "Y", Y, typeof(int));
		// OFFSET sets both offsets first, and the per-axis OFFSET_X and OFFSET_Y attributes read
		// afterwards override it, so this order must be kept. Each read falls back to the field's
		// current value when the attribute is absent.
		offset_x = offset_y = (int) XmlGameEntity.GetXmlAttribute(rootNode, "OFFSET", offset_x, typeof(int));
		offset_x = (int) XmlGameEntity.GetXmlAttribute(rootNode, "OFFSET_X", offset_x, typeof(int));
		offset_y = (int) XmlGameEntity.GetXmlAttribute(rootNode, "OFFSET_Y", offset_y, typeof(int));
	}
	
	public void AddToXml(XmlNode node) {
		var xai = node.OwnerDocument.CreateAttribute("X");
		xai.Value = this.X.ToString();
		node.Attributes.Append(xai);
		
		xai = node.OwnerDocument.CreateAttribute("Y");
		xai.Value = this.Y.ToString();
		node.Attributes.Append(xai);
		
		// Zero offsets are not written. On reading, a missing attribute keeps the field's existing
		// value, which is 0 for a freshly constructed point.
		if (this.Offset_x != 0) {
			xai = node.OwnerDocument.CreateAttribute("OFFSET_X");
			xai.Value = this.Offset_x.ToString();
			node.Attributes.Append(xai);
		}
		if (this.Offset_y != 0) {
			xai = node.OwnerDocument.CreateAttribute("OFFSET_Y");
			xai.Value = this.Offset_y.ToString();
			node.Attributes.Append(xai);
		}
	}
	
	public override string ToString() {
		return Micro_x + ";" + Micro_y;
	}
	
	/// <summary>
	/// Expects the micro_x;micro_y form written by ToString. Splitting through the Micro setters
	/// means "5;-3" gives X=2 with offset 1, and Y=-1 with offset -1.
	/// </summary>
	public static MapPoint Parse(string sPoint) {
		var tab = sPoint.Split (';');
		return new MapPoint() { Micro_x = int.Parse(tab[0]), Micro_y = int.Parse(tab[1]) };
	}
	
	public bool Equals(MapPoint p) {
    	// If parameter is null return false.
    	if (object.ReferenceEquals(p, null)) {
        	return false;
    	}

    	// Optimization for a common success case.
    	if (object.ReferenceEquals(this, p)) {
        	return true;
    	}

    	// Return true if the fields match.
    	return Micro_x == p.Micro_x && Micro_y == p.Micro_y;
    }

	public override bool Equals(object obj) {
    	MapPoint p = obj as MapPoint;
    	return (p as MapPoint != null) ? Equals(p) : false;
	}
	
	public Vector2 GetVector2() {
		return new Vector2((float) Micro_x, (float) Micro_y);
	}
	
	/// <summary>
	/// Example: micro (1,2) hashes to 256+2=258. Points that are equal under Equals have the same
	/// micro values, so they get the same hash.
	/// </summary>
	public override int GetHashCode() {
		return ((Micro_x << 8) + Micro_y);
	}

	public int X {
		get {
			return x;
		}
		set {
			x = value;
		}
	}

	public int Y {
		get {
			return y;
		}
		set {
			y = value;
		}
	}

	public int Offset_x {
		get {
			return offset_x;
		}
		set {
			offset_x = value;
		}
	}

	public int Offset_y {
		get {
			return offset_y;
		}
		set {
			offset_y = value;
		}
	}

	public int Micro_x {
		get {
			return (X*2)+offset_x;
		}
		// Splits with C# truncating division: 5 gives X=2 and offset 1, and -3 gives X=-1 and
		// offset -1. The getter always rebuilds the same micro value.
		set {
			X = value/2;
			offset_x = value%2;
		}
	}
	
	public int Micro_y {
		get {
			return (Y*2)+offset_y;
		}
		set {
			Y = value/2;
			offset_y = value%2;
		}
	}

	public MapPoint GetPosition() {
		return this;
	}

	public static MapPoint operator +(MapPoint a, MapPoint b) {
		return new MapPoint() { Micro_x = (a.Micro_x + b.Micro_x), Micro_y = (a.Micro_y + b.Micro_y) };
	}

	public static MapPoint operator -(MapPoint a, MapPoint b) {
		return new MapPoint() { Micro_x = (a.Micro_x - b.Micro_x), Micro_y = (a.Micro_y - b.Micro_y) };
	}

	/// <summary>
	/// A null left operand equals only a null right operand. Otherwise Equals handles a null right
	/// operand by returning false.
	/// </summary>
	public static bool operator ==(MapPoint a, MapPoint b) {
		if (System.Object.ReferenceEquals(a, null)) {
			return System.Object.ReferenceEquals(b, null);
		}
		return a.Equals(b);
	}

	public static bool operator !=(MapPoint a, MapPoint b) {
		return !(a == b);
	}

	public static MapPoint operator* (MapPoint a, int b) {
		return MapPoint.FromMicro(a.Micro_x*b, a.Micro_y*b);
	}
	
	public static MapPoint operator* (int a, MapPoint b) {
		return MapPoint.FromMicro(b.Micro_x*a, b.Micro_y*a);
	}
	
	/// <summary>
	/// Integer division truncates toward zero, so micro (5,-3)/2 becomes (2,-1).
	/// </summary>
	public static MapPoint operator/ (MapPoint a, int b) {
		return MapPoint.FromMicro(a.Micro_x/b, a.Micro_y/b);
	}
}
