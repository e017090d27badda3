using UnityEngine;

/// <summary>
/// Light of the time of day. Indexes run 0..11 in two-hour steps from 04:00 (index 10 is 00:00);
/// 9 to 11 are night.
/// </summary>
public class vWeather
{
	private static Color[] colorsOfTime = new Color[] {
		new Color(0.55f, 0.45f, 0.55f),	// 04:00
		new Color(0.95f, 0.70f, 0.55f),	// 06:00
		new Color(1.00f, 0.92f, 0.80f),	// 08:00
		new Color(1.00f, 1.00f, 0.95f),	// 10:00
		Color.white,					// 12:00
		new Color(1.00f, 0.98f, 0.92f),	// 14:00
		new Color(1.00f, 0.88f, 0.70f),	// 16:00
		new Color(1.00f, 0.65f, 0.40f),	// 18:00
		new Color(0.60f, 0.45f, 0.50f),	// 20:00
		new Color(0.25f, 0.28f, 0.45f),	// 22:00
		new Color(0.18f, 0.20f, 0.38f),	// 00:00
		new Color(0.22f, 0.24f, 0.42f)	// 02:00
	};

	public int currentTimeIdx = GameState.ScenarioTimeOfDay_Default;

	public Color GetColorOfTime(int timeIdx)
	{
		return colorsOfTime[((timeIdx % 12) + 12) % 12];
	}

	/// <summary>
	/// Goes to the given time (wrapping past 11) and colours the battle's directional light.
	/// </summary>
	public void SetTimeOfDay(int timeIdx)
	{
		currentTimeIdx = ((timeIdx % 12) + 12) % 12;
		Settings.GLOBAL_CIM_GameArea.DirectionalLight.color = GetColorOfTime(currentTimeIdx);
	}
}
