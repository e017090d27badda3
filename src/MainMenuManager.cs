/*
 * Menu button handlers: load scene 1 or 2 by build index, or quit the application.
 */
using UnityEngine;

public class MainMenuManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	public void OnEditorButton(){
		Application.LoadLevel(1);
	}

	public void OnInfoUnitsButton()
	{
		Application.LoadLevel(2);
	}
	
	public void OnQuitButton(){
		Application.Quit();
	}
}
