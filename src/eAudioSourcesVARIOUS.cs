/// <summary>
/// Sound category of the clips eSoundsVARIOUS names (see SoundManager).
/// </summary>
public enum eAudioSourcesVARIOUS {
	VARIOUS
}
