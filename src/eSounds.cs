/// <summary>
/// Sound categories, named as the folders under Resources/GAME_SOUNDS (see SoundManager).
/// </summary>
public enum eSounds {
	GUNS
}
