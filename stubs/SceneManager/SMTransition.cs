// Stand-in for the scene-manager plug-in's SMTransition: only the name of the level loaded last.
using UnityEngine;

public class SMTransition
{
	public static string LastLoadedLevel
	{
		get { return Application.loadedLevelName; }
	}
}
