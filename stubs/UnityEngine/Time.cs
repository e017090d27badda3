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
		public static float smoothDeltaTime { get { return s_delta; } }
		public static float unscaledTime { get { return s_unscaled; } }
		public static float unscaledDeltaTime { get { return Step; } }
		public static float realtimeSinceStartup { get { return s_unscaled; } }
		public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
		public static float fixedTime { get { return s_time; } }
		public static float fixedDeltaTime { get { return Step * timeScale; } set { } }
		public static float maximumDeltaTime { get { return Step; } set { } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return Engine.s_frame; } }
		public static int captureFramerate { get; set; }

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
