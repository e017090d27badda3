using UnityEngine;

public class MenuCampaignUS : MonoBehaviour 
{
	private SMSceneManager sm;
	private bool go;
	
	void Start () 
	{
		sm = GameEnvironment.Instance.SceneManager;
	}
	
	void Update () 
	{
		
	}
	
	/// <summary>
	/// Starts TORLETRONEW1 as a new game, not from a save, with no online scenario or game list
	/// selected.
	/// </summary>
	public void Button_GO()
	{
		Debug.Log("OK");
		
		MultiplayerManager.Instance.PlayingScenario = null;
		MultiplayerManager.Instance.PlayingGamesList = null;
		Settings.SCENARIO_LOADSAVEDGAME = false;
		Settings.SCENARIO_CURRENT_NAME = "TORLETRONEW1";
		sm.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
	}
	
	public void Button_BACK()
	{
		Debug.Log("OK");
		sm.LoadLevel("MainMenuCampaign2", "Transitions/SMPLAINTransition");
	}
}
