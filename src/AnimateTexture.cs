/*
 * Scrolls a texture's UV offset on one of the renderer's materials at uvAnimationRate units per
 * second. By default the "_Detail" texture moves up one unit per second.
 */
using UnityEngine;

public class AnimateTexture : MonoBehaviour
{
	public int materialIndex;

	public Vector2 uvAnimationRate;

	public string textureName;

	private Vector2 uvOffset;

	public AnimateTexture()
	{
		this.uvAnimationRate = new Vector2(0f, 1f);
		this.textureName = "_Detail";
		this.uvOffset = Vector2.zero;
	}

	private void LateUpdate()
	{
		this.uvOffset += this.uvAnimationRate * Time.deltaTime;
		// The offset keeps accumulating while the renderer is hidden, so scrolling resumes at the
		// position it would have reached.
		if (base.renderer.enabled)
		{
			base.renderer.materials[this.materialIndex].SetTextureOffset(this.textureName, this.uvOffset);
		}
	}
}
