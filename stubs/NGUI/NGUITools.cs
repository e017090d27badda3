// Stand-in for NGUI's NGUITools helpers the game calls: AddChild, AddMissingComponent, GetActive.
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab under the parent, at the parent's origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
}
