/*
 * Base for UI panels: it records the time of each enable, calls the overridable Init then,
 * searches its hierarchy by name without regard to case, and offers the Button_Click hook that
 * root panels bind bar buttons to.
 */
using UnityEngine;

public class UISmartPanel : MonoBehaviour {

	public const float LoadingTime = 0.5f;
	public float lastOpened;

	public GameObject GetGameObjectChild(string name, GameObject parent = null)
	{
		// Only the top-level call uppercases name, so callers passing their own parent must pass
		// an uppercase name.
		if (parent == null)
		{
			parent = gameObject;
			name = name.ToUpper();
		}

		if (name == parent.name.ToUpper())
		{
			return parent.gameObject;
		}

		for (int i=0; i<parent.transform.childCount; i++)
		{
			var child = parent.transform.GetChild(i).gameObject;
			var found = GetGameObjectChild(name, child);

			if (found != null)
			{
				return found;
			}
		}
		
		return null;
	}

	protected bool IsOpening
	{
		get
		{
			return Time.time - lastOpened < LoadingTime;
		}
	}

	//Events
	void OnEnable()
	{
		lastOpened = Time.time;
		Init ();
	}

	public virtual void Init()
	{

	}

	public T FindChild<T>(string name, GameObject parent = null) where T : MonoBehaviour
	{
		return GetGameObjectChild(name, parent).GetComponent<T>();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public virtual void Button_Click()
	{
	}
}
