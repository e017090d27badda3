/*
 * Fades a bullet's material out over timeOfTransparency seconds. Each enable swaps in the
 * "Transparent/Diffuse" shader and resets progress to 1. LateUpdate then lowers progress and, once
 * it is below 0.75, writes it as alpha. At zero or below, the original shader is restored and
 * alpha writes stop.
 */
using UnityEngine;

public class AnimateBulletTransparent : MonoBehaviour
{
	private Color color;

	private Material material;

	private Shader oldShader;

	private float amount = 1f;

	private bool update = true;

	public float timeOfTransparency = 4.5f;

	public AnimateBulletTransparent()
	{
	}

	private void Awake()
	{
		base.gameObject.SetActive(true);
		base.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
	}

	private void SetupMaterial()
	{
		this.material = base.gameObject.renderer.material;
		// The old shader is kept so it can be put back when the fade completes.
		this.oldShader = this.material.shader;
		this.material.shader = Shader.Find("Transparent/Diffuse");
		this.color = this.material.color;
		this.material.color = this.color;
		this.color.a = 1f;
		this.amount = 1f;
	}

	private void OnEnable()
	{
		this.SetupMaterial();
	}

	private void LateUpdate()
	{
		// With the default 4.5 s, alpha writes begin about 1.1 s in, when progress drops below
		// 0.75, and alpha reaches zero at 4.5 s.
		this.amount -= Time.deltaTime / this.timeOfTransparency;
		if ((double)this.amount < 0.75 && this.update)
		{
			this.color.a = this.amount;
			this.material.color = this.color;
		}
		else if ((double)this.amount <= 0.0)
		{
			this.material.shader = this.oldShader;
			this.update = false;
		}
	}
}
