/// <summary>
/// A map tile as defined in the Maps XML: its name and its 7x7 grid of areas.
/// </summary>
public class cMapComponent
{
	public string NAME;
	public cMapArea[,] ComponentMapAreas = new cMapArea[7, 7];
}
