using UnityEngine;

/// <summary>
/// On the menu camera: keeps the music (the looping audio sources of this object) on or off as
/// the music option says.
/// </summary>
public class scriptMusicVolume : MonoBehaviour
{
	void Start()
	{
		RegolaVolume();
	}

	public void RegolaVolume()
	{
		float volume = Settings.GET_MUSIC_ENABLED() ? 1f : 0f;
		foreach (AudioSource source in GetComponents<AudioSource>())
			if (source.loop)
				source.volume = volume;
	}
}
