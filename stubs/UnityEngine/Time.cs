// Stand-in for UnityEngine.Time: a fixed step of 1/30 s per frame, scaled by timeScale, so runs repeat.
namespace UnityEngine
{
	public static partial class Time
	{
		internal const float Step = 1f / 30f;
		static float s_time, s_unscaled, s_delta;
		internal static float s_levelLoadTime;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_delta; } }
		public static float realtimeSinceStartup { get { return s_unscaled; } }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance()
		{
			s_delta = Step * timeScale;
			s_time += s_delta;
			s_unscaled += Step;
		}
		internal static void Reset()
		{
			s_time = s_unscaled = s_delta = s_levelLoadTime = 0;
			timeScale = 1f;
		}
	}
}
