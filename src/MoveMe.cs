/*
 * Moves the trail around a closed loop of path objects, lerping from the previous point to the
 * current one over each interval, then advancing and wrapping. It clears the trail every
 * clearInterval seconds.
 */
using UnityEngine;

public class MoveMe : MonoBehaviour {

	public SplineTrailRenderer trailReference;

	public GameObject[] Paths;
	public int currentPath;
	public int previousPath;

	public float timePassed;
	public float clearTimePassed;

	public float interval = 0.25f;
	public float clearInterval = 15;

	GameObject PathTarget { get { return Paths[currentPath]; }}
	GameObject PathPrevious 
	{ 
		get { 
			// Index 0 wraps to the last path, closing the loop.
			previousPath = currentPath - 1;
			if(previousPath == -1) previousPath = Paths.Length-1;
			return Paths[previousPath];
		}
	}

	// Use this for initialization
	void Awake () {
	}
	
	// Update is called once per frame
	void Update () {

		if(timePassed < interval)
		{
			var positionStart = PathPrevious.transform.position;
			var positionEnd = PathTarget.transform.position;
			// E.g. 0.1 s into a 0.25 s interval gives 0.4 of the way.
			var progress = timePassed/interval;

			var positionLerp = Vector3.Lerp(positionStart, positionEnd, progress);

			trailReference.transform.position = positionLerp;
		}
		else
		{
			timePassed = 0;

			currentPath++;
			if(currentPath >= Paths.Length) currentPath = 0;
		}

		timePassed += Time.deltaTime;
		clearTimePassed += Time.deltaTime;

		if(clearTimePassed > clearInterval)
		{
			clearTimePassed = 0;
			trailReference.Clear();
		}
	}
}
