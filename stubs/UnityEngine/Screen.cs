// Stand-in for UnityEngine.Screen and Resolution: a fixed 1280x720 window.
namespace UnityEngine
{
	public partial struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
	}


	public static partial class Screen
	{
		public static int width { get; internal set; } = 1280;
		public static int height { get; internal set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		/// <summary>
		/// Applies at once here; Unity applies it when the frame ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}
}
