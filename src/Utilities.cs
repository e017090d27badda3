using UnityEngine;

/// <summary>
/// Shared helpers of the battle scene: the sound manager and resource loader made by GAME_WORLD and
/// GAME_INTERFACE, the screen size, and a point-in-rectangle test.
/// </summary>
public static class Utilities
{
	public static SoundManager soundManager;
	public static cResourceLoader ResourceLoader;
	public static Vector2 ScreenSize;

	/// <summary>
	/// Edges count as inside.
	/// </summary>
	public static bool IsInRect(Rect r, Vector2 position)
	{
		return position.x >= r.x && position.x <= r.x + r.width
			&& position.y >= r.y && position.y <= r.y + r.height;
	}
}
