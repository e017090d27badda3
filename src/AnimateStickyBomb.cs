/*
 * Drives a sticky bomb attached to a unit and wobbles it with an iTween rotation shake once a
 * second. At Start it begins a looping clock-ticking sound only if no bomb in the parent unit's
 * StickyBombs list is already flagged ProducesSound. A bomb therefore stays silent when another on
 * the unit already ticks. StopEverySound mutes it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimateStickyBomb : MonoBehaviour
{
	private AudioSource audiosource;

	private float timePassed;

	private float animtimePassed;

	private float interval = 30f;

	private float animInterval = 1f;

	private bool going;

	private cGameUnit parentUnit;

	private Vector3 origRotation;

	public bool ProducesSound;

	public AnimateStickyBomb()
	{
		this.origRotation = Vector3.zero;
	}

	private void Start()
	{
		this.audiosource = NGUITools.AddMissingComponent<AudioSource>(base.gameObject);
		// The cGameUnit is found among the parent's children, so the bomb must be parented. Each
		// GameObject in StickyBombs must carry this component.
		this.parentUnit = base.transform.parent.gameObject.GetComponentInChildren<cGameUnit>();
		bool flag = true;
		using (List<GameObject>.Enumerator enumerator = this.parentUnit.StickyBombs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.GetComponent<AnimateStickyBomb>().ProducesSound)
				{
					flag = false;
				}
			}
		}
		if (flag)
		{
			this.StartTicking();
		}
	}

	public void StartTicking()
	{
		this.ProducesSound = true;
		this.timePassed = 0f;
		this.origRotation = base.gameObject.transform.eulerAngles;
		// Any running shake is stopped and the angles saved just before are reapplied, so ticking
		// starts from the current pose.
		iTween.Stop(base.gameObject);
		base.gameObject.transform.eulerAngles = this.origRotation;
		this.audiosource.clip = Utilities.soundManager.GetClip("VARIOUS", eSoundsVARIOUS.S027830044_clock_ticking.ToString());
		this.audiosource.volume = 0.5f;
		this.audiosource.loop = true;
		// Linear rolloff between 1 and 200 units, with no Doppler shift, makes the tick fade
		// evenly with distance from the bomb.
		this.audiosource.minDistance = 1f;
		this.audiosource.maxDistance = 200f;
		this.audiosource.dopplerLevel = 0f;
		this.audiosource.rolloffMode = AudioRolloffMode.Linear;
		this.audiosource.Play();
		this.going = true;
	}

	private void StopTicking()
	{

	}

	public void StopEverySound()
	{
		this.audiosource.mute = true;
	}

	private void Update()
	{
		this.animtimePassed += Time.deltaTime;
		if (this.animtimePassed > this.animInterval)
		{
			this.animtimePassed = 0f;
			// The shake lasts 0.8 s of each 1 s interval, leaving a short pause between wobbles.
			iTween.ShakeRotation(base.gameObject, new Vector3(0f, 30f, 0f), 0.8f);
		}
	}
}
