using UnityEngine;

/// <summary>
/// Added to a wreck or a ruin: its material fades from opaque to half transparent over one
/// second, then the component removes itself and the look stays.
/// </summary>
public class AnimateUnitTransparent : MonoBehaviour
{
	private Material material;
	private float amount;
	private float duration = 1f;
	private float finalAlpha = 0.5f;

	void Start()
	{
		material = gameObject.renderer.material;
	}

	void Update()
	{
		amount += Time.deltaTime / duration;
		Color c = material.color;
		c.a = Mathf.Lerp(1f, finalAlpha, Mathf.Clamp01(amount));
		material.color = c;
		if (amount >= 1f)
			Destroy(this);
	}
}
