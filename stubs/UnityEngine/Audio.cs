// Stand-in for UnityEngine's sound components (AudioSource, AudioListener): nothing is heard; Play records what would play.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AudioSource : Behaviour
	{
		/// <summary>Stand-in only: names of the clips played, in order (the last ones).</summary>
		public static readonly List<string> Played = new List<string>();
		bool m_playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float time { get; set; }
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public float dopplerLevel { get; set; } = 1f;
		public AudioRolloffMode rolloffMode { get; set; }
		public bool isPlaying { get { return m_playing; } }
		static void Record(AudioClip c) { Played.Add(c != null ? c.name : "(none)"); if (Played.Count > 100) Played.RemoveAt(0); }
		public void Play() { m_playing = clip != null; Record(clip); }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }
		public void PlayOneShot(AudioClip c) { Record(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) { Record(c); }
		public void Stop() { m_playing = false; }
	}

	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public partial class AudioListener : Behaviour
	{
	}
}
