// Stand-in for NGUI's containers and layout: UIPanel, UIGrid and UITable (lay their active
// children out in rows), UIScrollView, UIDragScrollView, UICenterOnChild, UIFollowTarget,
// UIRoot and UICamera (the selected object).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public void Refresh() { }
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;
	public bool repositionNow;

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
		return list;
	}

	// Places the active children left to right, maxPerLine to a row (0: one row).
	public void Reposition()
	{
		repositionNow = false;
		int n = 0;
		foreach (Transform t in GetChildList())
		{
			if (!t.gameObject.activeSelf) continue;
			int col = maxPerLine > 0 ? n % maxPerLine : n;
			int row = maxPerLine > 0 ? n / maxPerLine : 0;
			t.localPosition = new Vector3(col * cellWidth, -row * cellHeight, t.localPosition.z);
			n++;
		}
	}

	void Update()
	{
		if (repositionNow) Reposition();
	}
}

public class UITable : MonoBehaviour
{
	public int columns;
	public bool repositionNow;
	const float cellSize = 100f;

	// Stacks the active children top to bottom, columns to a row.
	public void Reposition()
	{
		repositionNow = false;
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf) continue;
			int cols = columns > 0 ? columns : 1;
			t.localPosition = new Vector3((n % cols) * cellSize, -(n / cols) * cellSize, t.localPosition.z);
			n++;
		}
	}

	void Update()
	{
		if (repositionNow) Reposition();
	}
}

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition() { }
}

public class UIDragScrollView : MonoBehaviour
{

	// A press or release reaches the scroll view; without rendering there is nothing to drag.
	void OnPress(bool pressed) { }
}

public class UICenterOnChild : MonoBehaviour
{
	public GameObject centeredObject;

	public void CenterOn(Transform target) { centeredObject = target != null ? target.gameObject : null; }
}

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
}

public class UIRoot : MonoBehaviour
{
}

public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
}
