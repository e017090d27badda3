/*
 * Sets up the battle scene. On Start it finds the cameras, builds the shared sound manager,
 * creates the model and logic objects, links the interface component, and sets the global
 * Settings.GAMEWORLD reference. It then loads a scenario chosen by Settings flags. cMissionInfo is
 * a plain holder of per-mission data in two-element arrays. OwnArmy and EnemyArmy match the two
 * PLAYERS entries against the model's own side, so they need both GAME_Model and PLAYERS to be
 * filled.
 */
using System;
using UnityEngine;

public class cMissionInfo
{
	public PlayerSide[] sideActor;
	public Condition[] conditions;
	public bool primaryReached, secondaryReached;
	public eMissionType[] MissionType;
	public RecruitmentOption secondaryReward;
	public string[] TitleText, SubtitleText;
	/// <summary>
	/// Every array is allocated with two elements, and the string entries start null until they are
	/// filled.
	/// </summary>
	public cMissionInfo()
	{
		TitleText = new string[2];
		SubtitleText = new string[2];
		sideActor = new PlayerSide[2];
		MissionType = new eMissionType[2];
		conditions = new Condition[2];
	}
}

public class GAME_WORLD : MonoBehaviour {

	[HideInInspector]
	public GAME_MODEL GAME_Model;
	[HideInInspector]
	public GAME_LOGIC GAME_Logic;
	[HideInInspector]	
	public GAME_SCENARIO GAME_Scenario;
	[HideInInspector]
	public GAME_INTERFACE CIM;
	
	private int _ActiveTeamID = 0;
	private int _InactiveTeamID = 1;
	
	private LayerMask lmGUI_MAP=Settings.lmGUI_MAP;
	
	[HideInInspector]
    public  cPlayer[] PLAYERS = new cPlayer[2];

    private Camera mainCamera;
    private Camera nguiCamera2D;
    public cGameTokensMananger TokenManager
    {
        get
        {
			return CIM.TokenManager;
        }
    }

    /// <summary>
    /// Returns PLAYERS[0].ARMY when its nation equals the own side, otherwise PLAYERS[1].ARMY
    /// without checking it; OwnSide.Value throws if OwnSide holds no value.
    /// </summary>
    public cArmy OwnArmy
    {
        get
        {
			PlayerSide ownNation = GAME_Model.gameState.OwnSide.Value;

			return PLAYERS[0].ARMY.NATION == ownNation ?
				PLAYERS[0].ARMY : PLAYERS[1].ARMY;
        }
    }

    public cArmy EnemyArmy
    {
        get
        {
            PlayerSide ownNation = GAME_Model.gameState.OwnSide.Value;

            return PLAYERS[0].ARMY.NATION != ownNation ?
                PLAYERS[0].ARMY : PLAYERS[1].ARMY;
        }
    }
	
	public void Start () {
		
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(Camera)) as Camera;
        nguiCamera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent(typeof(Camera)) as Camera;
		
		AudioSource[] audios = GetComponents<AudioSource>();
		// At least two AudioSource components must be on this object; the first two are handed to
		// the shared sound manager.
		Utilities.soundManager=new SoundManager(audios[0],audios[1]);
		
		Application.targetFrameRate = 60;
		
		GAME_Model = new GAME_MODEL();
		GAME_Logic = new GAME_LOGIC(this);
		CIM = GetComponent<GAME_INTERFACE>();
		
		CIM.game_world = this;
		// This is set before LoadScenario, which reads GAME_Model back through Settings.GAMEWORLD.
		Settings.GAMEWORLD = this;
		
		LoadScenario();

        CC_Vintage CCRC = mainCamera.GetComponent<CC_Vintage>();
        if (CCRC != null)
            DestroyImmediate(CCRC);
	}
	
	public void LoadScenario()
	{
        // The seed is the whole seconds since startup, e.g. a Time.time of 3.7 gives seed 3.
        UnityEngine.Random.seed = (int)Time.time;
		GAME_Scenario = new GAME_SCENARIO(this);
		
		Settings.PlayAgaistAI = MultiplayerManager.Instance.PlayingScenario == null;
		// Undo takes precedence over the saved-game flag; with neither flag set, a new scenario
		// starts.
		if (Settings.SCENARIO_LOADFROMUNDO)
		{
			GAME_Scenario.LoadScenarioFromUndo();
		}
		else if (!Settings.SCENARIO_LOADSAVEDGAME)
		{
			GAME_Scenario.StartNewScenario(Settings.SCENARIO_CURRENT_NAME);
		}
		else
		{
			GAME_Scenario.LoadSavedScenario(Settings.SCENARIO_CURRENT_NAME);
		}
		
		Settings.GAMEWORLD.GAME_Model.ComputerPlayer.EvaluateMapOwners();
	}
	
	public void TouchedUnit(cGameUnit unit)
	{
	}
	
	public void OnGUI2()
	{
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
}
