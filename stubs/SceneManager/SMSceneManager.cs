// Stand-in for the scene-manager plug-in's SMSceneManager: loads a level by name through the
// engine stand-in. The transition prefab it names is not played (there is no renderer).
using UnityEngine;

public class SMSceneManager
{
	public void LoadLevel(string levelName)
	{
		LoadLevel(levelName, null);
	}

	public void LoadLevel(string levelName, string transitionType)
	{
		Application.LoadLevel(levelName);
	}
}
