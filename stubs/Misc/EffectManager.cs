// Stand-in for the text-effect plug-in's EffectManager (animates banner text). Nothing is drawn
// here, so resetting and playing an animation change nothing the game reads.
using UnityEngine;

public class EffectManager : MonoBehaviour
{
	public void ResetAnimation() { }
	public void PlayAnimation(int index) { }
}
