/*
 * Sound fade mode: None is 0 and the default, FadeIn 1, FadeOut 2.
 */
using UnityEngine;

public enum eSoundFade {
	None,
	FadeIn,
	FadeOut
}
