/*
 * Drifts a menu smoke texture left and cycles its opacity through three timed phases. Every frame
 * it moves the object left by shift units per second and advances a shared phase timer. After
 * timeIdle it fades the UITexture alpha from 1 to 0 over timeDisappearing. It then snaps the
 * position back to its Awake start and fades in over timeAppearing before going idle again; with
 * the defaults a cycle is 8 + 4 + 4 = 16 s.
 */
using UnityEngine;

public class AnimateSmokeMenu : MonoBehaviour
{
	private float diff;

	private float totdiff;

	private float timePassed;

	private float alpha;

	private UITexture texture;

	private Vector3 startpos;

	private eMenuSmokeStatus status;

	private Vector3 temppos;

	public float shift = 1f;

	private float timeIdle = 8f;

	private float timeDisappearing = 4f;

	private float timeAppearing = 4f;

	private Vector3 textureStartPosition;

	public AnimateSmokeMenu()
	{
		this.startpos = Vector3.zero;
		this.temppos = Vector3.zero;
		this.textureStartPosition = Vector3.zero;
	}

	private void Awake()
	{
		// The starting local position recorded here is where each cycle returns to; the object
		// must carry a UITexture.
		this.startpos = base.transform.localPosition;
		this.temppos = this.startpos;
		this.texture = base.GetComponent<UITexture>();
		this.status = eMenuSmokeStatus.Idle;
		this.timePassed = 0f;
		this.textureStartPosition = this.texture.transform.localPosition;
	}

	private void Update()
	{
		this.timePassed += Time.deltaTime;
		this.diff = Time.deltaTime * this.shift;
		this.temppos.x -= this.diff;
		base.transform.localPosition = this.temppos;
		this.totdiff += this.diff;
		if (this.timePassed > this.timeIdle && this.status == eMenuSmokeStatus.Idle)
		{
			this.timePassed = 0f;
			this.status = eMenuSmokeStatus.Disappearing;
			this.alpha = 1f;
			Debug.Log("-> DISAPP");
		}
		if (this.status == eMenuSmokeStatus.Disappearing)
		{
			// For example, 1 s into the 4 s fade, alpha is (4 - 1) / 4 = 0.75.
			this.alpha = (this.timeDisappearing - this.timePassed) / this.timeDisappearing;
			this.texture.alpha = this.alpha;
			if (this.timePassed > this.timeDisappearing)
			{
				this.timePassed = 0f;
				this.status = eMenuSmokeStatus.Appearing;
				// The Appearing block below runs in this same frame with timePassed at zero, so
				// alpha is immediately set to 0 and the fade-in starts from transparent.
				this.texture.alpha = 1f;
				// The position resets while the texture is fully transparent, which hides the jump
				// back to the start.
				this.temppos = this.startpos;
				Debug.Log("-> APPEAR");
			}
		}
		if (this.status == eMenuSmokeStatus.Appearing)
		{
			// With 4 s, alpha is 0.5 at 2 s, and the phase ends once the timer passes 4 s.
			this.alpha = this.timePassed / this.timeAppearing;
			this.texture.alpha = this.alpha;
			if (this.timePassed > this.timeAppearing)
			{
				this.timePassed = 0f;
				this.status = eMenuSmokeStatus.Idle;
				this.texture.alpha = 1f;
				Debug.Log("-> IDLE");
			}
		}
	}
}
