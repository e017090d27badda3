using UnityEngine;

/// <summary>
/// On the menu camera: sets the volume of the sound effects (the non-looping audio sources of
/// this object) from the sounds level option.
/// </summary>
public class scriptSoundsVolume : MonoBehaviour
{
	void Start()
	{
		RegolaVolume();
	}

	public void RegolaVolume()
	{
		float volume = (float)Settings.GET_SOUNDS_LEVEL() / Settings.MAX_SOUNDS_LEVEL;
		foreach (AudioSource source in GetComponents<AudioSource>())
			if (!source.loop)
				source.volume = volume;
	}
}
