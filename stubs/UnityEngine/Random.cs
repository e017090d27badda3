// Stand-in for UnityEngine.Random: a seeded generator (same seed, same run).
namespace UnityEngine
{
	public static partial class Random
	{
		static int s_seed;
		static System.Random s_rng = new System.Random(0);

		public static int seed { get { return s_seed; } set { s_seed = value; s_rng = new System.Random(value); } }
		public static float value { get { return (float)s_rng.NextDouble(); } }
		/// <summary>
		/// max is never returned, since NextDouble stays below 1, and the same holds for value.
		/// Unity's float results can include both ends.
		/// </summary>
		public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : s_rng.Next(min, max); }
		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
		internal static void Reset() { seed = 0; }
	}
}
