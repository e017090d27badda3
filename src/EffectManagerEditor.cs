using UnityEngine;

/// <summary>
/// Plays the editor's one-shot effects (a piece dropped on the map, a piece deleted) at a world
/// position. effects holds one prefab per EffectEnum value, in the enum's order; each copy is
/// removed after effectTime seconds.
/// </summary>
public class EffectManagerEditor : MonoBehaviour {

	private static EffectManagerEditor _instance;
	public static EffectManagerEditor instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning("No EffectManagerEditor component in scene. Creating one now.");
				GameObject go = new GameObject();
				go.name = "EffectManagerEditor";
				go.AddComponent<EffectManagerEditor>();
				_instance = go.GetComponent<EffectManagerEditor>();
			}
			return _instance;
		}
	}

	public GameObject[] effects;
	public float effectTime = 2f;

	void Awake()
	{
		_instance = this;
	}

	public void PlayEffect(EffectEnum effect, Vector3 position)
	{
		int index = (int)effect;
		// A scene without the prefab for this effect shows nothing.
		if (effects == null || index >= effects.Length || effects[index] == null)
			return;
		GameObject fx = (GameObject)Instantiate(effects[index], position, effects[index].transform.rotation);
		Destroy(fx, effectTime);
	}
}
