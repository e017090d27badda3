/*
 * Fades a text material's alpha from 1 to 0 over 1.5 seconds. Awake takes the renderer's material
 * unless one was assigned and makes it opaque. startFade restarts the fade, and Update lowers
 * alpha each frame until progress reaches 1 or endFade is called. ResetColor makes it opaque
 * again.
 */
using UnityEngine;

public class AnimateTextTransparent : MonoBehaviour
{
	private Color color;

	private float amount;

	public Material material;

	private bool update;

	private float timeOfTransparency = 1.5f;

	public AnimateTextTransparent()
	{
	}

	private void Awake()
	{
		if (this.material == null)
		{
			this.material = base.gameObject.renderer.material;
		}
		this.color = this.material.color;
		this.color.a = 1f;
		this.material.color = this.color;
		this.update = false;
	}

	public void ResetColor()
	{
		this.color.a = 1f;
		this.material.color = this.color;
	}

	public void startFade()
	{
		this.color.a = 1f;
		this.material.color = this.color;
		this.update = true;
		this.amount = 0f;
	}

	public void endFade()
	{
		this.update = false;
	}

	private void Update()
	{
		if (this.update)
		{
			this.amount += Time.deltaTime / this.timeOfTransparency;
			if (this.amount < 1f && this.update)
			{
				// For example, 0.75 s in, progress is 0.5 and alpha is 0.5.
				this.color.a = 1f - this.amount;
				this.material.color = this.color;
			}
			else
			{
				// On completion alpha keeps its last value above zero; it is not forced to 0.
				this.endFade();
			}
		}
	}
}
