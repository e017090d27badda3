// Stand-in for the CameraFade2 script (a full-screen colour overlay faded over time). Nothing
// is drawn: the overlay colour moves to the asked colour over the fade time with the engine's
// frames.
using UnityEngine;

public class CameraFade2 : MonoBehaviour
{
	static CameraFade2 instance;

	Color overlay = new Color(0, 0, 0, 0);
	Color from, to;
	float duration, elapsed;

	static CameraFade2 Instance
	{
		get
		{
			if (instance == null) instance = new GameObject("CameraFade2").AddComponent<CameraFade2>();
			return instance;
		}
	}

	public static void SetScreenOverlayColor(Color color)
	{
		CameraFade2 f = Instance;
		f.overlay = f.from = f.to = color;
		f.duration = 0f;
	}

	// The overlay goes from its present colour to newColor over time seconds.
	public static void StartAlphaFade(Color newColor, bool isFadeIn, float time)
	{
		CameraFade2 f = Instance;
		f.from = f.overlay;
		f.to = newColor;
		f.duration = time;
		f.elapsed = 0f;
	}

	void Update()
	{
		if (elapsed >= duration) return;
		elapsed += Time.deltaTime;
		overlay = Color.Lerp(from, to, duration > 0f ? elapsed / duration : 1f);
	}
}
