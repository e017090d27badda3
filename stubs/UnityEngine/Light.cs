// Stand-in for UnityEngine.Light: holds its settings, lights nothing.
namespace UnityEngine
{
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

	public partial class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float range { get; set; } = 10f;
	}
}
