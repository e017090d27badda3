/// <summary>
/// Data holder linking a watching unit and a target unit with their squares and an optional
/// movement index.
/// </summary>
public class SpottedEvent {
	public SpottedEvent () {
	}

	public Unit Watcher {get; set;}
	public Unit Target { get; set; }
	public MapSquare WatcherSquare { get; set; }
	public MapSquare TargetSquare { get; set; }
	public int? movementIndex { get; set; }
}
