/*
 * Loads the army roster on start and tracks which of two players is active. The two team IDs start
 * at 0 and 1, and SwitchActiveTeam swaps them.
 */
using UnityEngine;


public class cGameManager : MonoBehaviour {

	public GameObject PREFAB_UNIT_1;
	public GameObject PREFAB_UNIT_2;
	
	
	
    cArmyList ArmyList;
    cArmyLoader ArmyLoader;
    public GAME_SCENARIO Scenario;
    int _ActiveTeamID;
    public cArmy ActiveArmy {
        get {
            // The Players entries must be filled before these properties are read, since each
            // property returns that player's ARMY.
            return Players[_ActiveTeamID].ARMY;
        }
    }

    public cArmy InactiveArmy {
        get {
            return Players[_InactiveTeamID].ARMY;
        }
    }

    [HideInInspector]
    public cPlayer[] Players = new cPlayer[2];
    int _InactiveTeamID=1;

    
    public void SwitchActiveTeam() {
        int temp = _ActiveTeamID;
        _ActiveTeamID = _InactiveTeamID;
        _InactiveTeamID = temp;
        
    }
	// Use this for initialization
	void Start () {
	
		ArmyList=new cArmyList();
		ArmyList.LoadArmyList();

	}
	
	public void CreateScenario(PlayerSide pl1_nation, PlayerSide pl2_nation, string scenarioname) {

	}
}
