/*
 * Moves the object back and forth between local posStart and posEnd with iTween, taking 0.4 s per
 * leg, starting at Start.
 */
using UnityEngine;

public class AnimateTriangle : MonoBehaviour
{
	public Vector3 posStart;

	public Vector3 posEnd;

	public AnimateTriangle()
	{
	}

	public void Setup()
	{
		// Stopping existing tweens first keeps repeated Setup calls from stacking movements.
		iTween.Stop(base.gameObject);
		base.transform.localPosition = this.posStart;
		iTween.MoveTo(base.gameObject, iTween.Hash(new object[]
		{
			"position",
			this.posEnd,
			"islocal",
			true,
			"time",
			0.4f,
			"looptype",
			iTween.LoopType.pingPong
		}));
	}

	private void Start()
	{
		this.Setup();
	}
}
