/// <summary>
/// One area (square) of a map tile: its terrain type, its place inside the tile (LOCAL_*) and, in a
/// placed copy, on the whole field (GLOBAL_*). keyGlobal names it by its field position.
/// </summary>
public class cMapArea
{
	public cMapComponent Parent;
	public eMapAreaType Type;
	public int LOCAL_ROW;
	public int LOCAL_COL;
	public int GLOBAL_ROW;
	public int GLOBAL_COL;

	public cMapArea(cMapComponent parent)
	{
		Parent = parent;
	}

	public string keyGlobal
	{
		get { return GLOBAL_ROW + "_" + GLOBAL_COL; }
	}

	/// <summary>A copy with the same type and local place; the caller sets its global place.</summary>
	public cMapArea GetCopy()
	{
		cMapArea copy = new cMapArea(Parent);
		copy.Type = Type;
		copy.LOCAL_ROW = LOCAL_ROW;
		copy.LOCAL_COL = LOCAL_COL;
		return copy;
	}
}
