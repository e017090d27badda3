/*
 * Campaign nationality menu: each nation button stores its nation's name in the campaign manager
 * and loads the Campaign scene.
 */
using UnityEngine;

public class MenuStart2 : MonoBehaviour 
{
	private SMSceneManager sm;
	private bool go;
	
	void Start () 
	{
		sm = GameEnvironment.Instance.SceneManager;
	}
	
	void Update () 
	{
		// The check runs on the first Update only, since go is set either way; a mouse release in
		// that single frame loads the intermediate scene.
		if (!go) 
		{
			if (Input.GetMouseButtonUp(0))
			{
				sm.LoadLevel("IntermediateSceneForCut", "Transitions/SMFadeTransition");
				Input.ResetInputAxes();
			}
			go=true;
		}
	}
	
	public void Button_Back()
	{
		sm.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
	}
	
	public void Button_US()
	{
		CampaignManager.Instance.Nationality = NationalityEnum.USA.ToString();
		sm.LoadLevel("Campaign", "Transitions/SMFadeTransitionNormal");
	}
	
	public void Button_GERMAN()
	{
		CampaignManager.Instance.Nationality = NationalityEnum.GER.ToString();
		sm.LoadLevel("Campaign", "Transitions/SMFadeTransitionNormal");
	}
	
	public void Button_UK()
	{
		CampaignManager.Instance.Nationality = NationalityEnum.ENG.ToString();
		sm.LoadLevel("Campaign", "Transitions/SMFadeTransitionNormal");
	}
}
