/*
 * Caches the scene manager on Start and only logs each click.
 */
using UnityEngine;

public class MenuClick : MonoBehaviour 
{
	private SMSceneManager sm;
	private bool go;
	
	// Use this for initialization
	void Start () 
	{
		sm = GameEnvironment.Instance.SceneManager;
	}
	
	void OnClick()
	{
		Debug.Log("CLICK");
	}
}
