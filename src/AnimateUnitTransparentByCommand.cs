using UnityEngine;

/// <summary>
/// On a die: StartAnimation fades it to mostly transparent (a discarded die), Reset shows it fully
/// again for the next roll.
/// </summary>
public class AnimateUnitTransparentByCommand : MonoBehaviour
{
	public float duration = 0.5f;
	public float finalAlpha = 0.25f;

	private Material material;
	private bool fading;
	private float amount;

	Material Mat
	{
		get
		{
			if (material == null)
				material = gameObject.renderer.material;
			return material;
		}
	}

	public void StartAnimation(int idx)
	{
		amount = 0f;
		fading = true;
	}

	public void Reset()
	{
		fading = false;
		amount = 0f;
		SetAlpha(1f);
	}

	void SetAlpha(float a)
	{
		Color c = Mat.color;
		c.a = a;
		Mat.color = c;
	}

	void Update()
	{
		if (!fading)
			return;
		amount += Time.deltaTime / duration;
		SetAlpha(Mathf.Lerp(1f, finalAlpha, Mathf.Clamp01(amount)));
		if (amount >= 1f)
			fading = false;
	}
}
