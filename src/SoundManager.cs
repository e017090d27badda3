using UnityEngine;

/// <summary>
/// Plays sound effects and music. Clips load from Resources/GAME_SOUNDS/&lt;TIPO&gt;/&lt;clip name&gt;,
/// where tipo is one of the sound categories BASIC, GUNS and VARIOUS (eSoundsBASIC, eSoundsGUNS,
/// eSoundsVARIOUS name the clips). Music plays only while it is enabled in the options; effects play
/// at the options' sound level.
/// </summary>
public class SoundManager
{
	private AudioSource musicSource;
	private AudioSource soundSource;

	public SoundManager(AudioSource music, AudioSource sounds)
	{
		musicSource = music;
		soundSource = sounds;
	}

	public AudioClip GetClip(string tipo, string clipName)
	{
		// Callers pass no category and clip when an effect has no sound.
		if (tipo == null || clipName == null)
			return null;
		return Resources.Load<AudioClip>("GAME_SOUNDS/" + tipo.ToUpper() + "/" + clipName);
	}

	public void PlaySound(string tipo, string clipName, float pitchMod)
	{
		PlaySound(tipo, clipName, pitchMod, soundSource);
	}

	/// <summary>
	/// A nonzero pitchMod gives a random pitch within 1 ± pitchMod; 0 plays at normal pitch.
	/// </summary>
	public void PlaySound(string tipo, string clipName, float pitchMod, AudioSource source)
	{
		AudioClip clip = GetClip(tipo, clipName);
		if (clip == null)
			return;

		source.pitch = pitchMod == 0f ? 1f : Random.Range(1f - pitchMod, 1f + pitchMod);
		source.PlayOneShot(clip, (float)Settings.GET_SOUNDS_LEVEL() / Settings.MAX_SOUNDS_LEVEL);
	}

	/// <summary>
	/// Replaces the music playing. The clip starts after delay seconds at the given volume. There is
	/// no fade: fadeTime is accepted and ignored.
	/// </summary>
	public void PlayMusic(string tipo, string clipName, float delay, float fadeTime, float volume, bool loop = true)
	{
		if (!Settings.GET_MUSIC_ENABLED())
			return;

		AudioClip clip = GetClip(tipo, clipName);
		if (clip == null)
			return;

		musicSource.Stop();
		musicSource.clip = clip;
		musicSource.loop = loop;
		musicSource.volume = volume;
		musicSource.pitch = 1f;
		if (delay > 0f)
			musicSource.PlayDelayed(delay);
		else
			musicSource.Play();
	}
}
