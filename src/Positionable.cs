/// <summary>
/// Interface for anything that can report its position as a MapPoint.
/// </summary>
public interface Positionable
{
	MapPoint GetPosition();
}
