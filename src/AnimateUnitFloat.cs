using UnityEngine;

/// <summary>
/// Makes the selected unit's piece hover: it rises a little and bobs gently until EndFloat puts
/// it back at its height.
/// </summary>
public class AnimateUnitFloat : MonoBehaviour
{
	public float height = 1.5f;
	public float amplitude = 0.3f;
	public float speed = 3f;

	private bool floating;
	private float baseY;
	private float time;

	public void StartFloat()
	{
		if (floating)
			return;
		floating = true;
		baseY = transform.localPosition.y;
		time = 0f;
	}

	public void EndFloat()
	{
		if (!floating)
			return;
		floating = false;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x, baseY, p.z);
	}

	void Update()
	{
		if (!floating)
			return;
		time += Time.deltaTime;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x, baseY + height + Mathf.Sin(time * speed) * amplitude, p.z);
	}
}
