/*
 * Builds the end-of-mission summary for the game that just finished. Start caches the widgets and
 * hides the high-score badge, level-up badge and ranking window. ManageEndScenario must run after
 * Start. It reads the current GameState and sets side-specific sprites, plus the title and reason
 * text by winner and ReasonForVictory. It then lays out and fills a seven-row points table, shows
 * the panel and starts SpecialEffectsPoints. That coroutine reveals each row with sound and
 * sparks, then the total, any high-score and level-up badges, and finally the ranking window.
 * Button_Click picks the next scene from the multiplayer, skirmish and campaign state.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class vWinEndGame : vNguiWindow 
{
	public static string Name = "vWinEndGame";

    UISprite[] sprBack;
    UISprite sprBackOverlay;

    UILabel[] lblTitle;

    UISprite sprCharacter;
    UISprite sprCharacterShadow;

    UISprite sprStar;
    
    UILabel lblPointsTOT;

    UILabel lblResult;

    UISprite btn_BACK;

    UILabel lblKillsTOT;
    UILabel[] lblKillsNum;
    UISprite[] sprFlag;

    UISprite sprIconsBGLabelTOT;
    UIWidget[] ContainersWidgets;
    /// <summary>
    /// One wrapper per points row, built by ManagePointSections from ContainersWidgets and read by
    /// SetPointsForRow and SpecialEffectsPoints.
    /// </summary>
    ContainerPoints[] containerClass;

	GameObject sprHighscore;
	GameObject sprLevelUp;

    /// <summary>
    /// Game state captured by ManageEndScenario; Button_Click also reads its OwnSide, so it depends
    /// on that method having run.
    /// </summary>
    GameState gs = null;

	private Camera myCamera;
	private SoundManager soundMan;
	private static Color badColor = new Color(1f, 0f, 0f);
	private static Color goodColor = new Color(1f, 1f, 1f);
	public GameObject winRanking = null;

	/// <summary>
	/// True when the winner is the player's own side; it decides both the title text and whether
	/// the primary-objective row scores.
	/// </summary>
	bool hasReachedPrimaryObjective;


    void Start () 
    {
		this.myCamera = GameObject.FindGameObjectWithTag("MainCamera").gameObject.GetComponent<Camera>();
		
		this.Panel = transform.GetComponent<UIPanel>();

        this.sprBack = getSprites (5,1,5, "sprBack");
        this.sprBackOverlay = getSprite( "sprBackOverlay" );

        this.lblTitle = getLabels(2,1,2, "lblTitle" );

        this.sprCharacter = getSprite( "sprCharacter" );
        this.sprCharacterShadow = getSprite( "sprCharacterShadow" );

        this.sprStar = getSprite("sprStar");

        this.lblPointsTOT = getLabel ( "lblPointsTOT" );

        this.lblResult = getLabel ( "lblResult" );
        
        this.btn_BACK = getSprite( "btn_BACK" );

        this.lblKillsTOT = getLabel ( "lblKillsTOT" );
        this.lblKillsNum = getLabels (4,1,4, "lblKillsNum" );
        this.sprFlag = getSprites (2,1,2, "sprFlag" );

        this.sprIconsBGLabelTOT = getSprite ( "sprIconsBGLabelTOT" );
        this.ContainersWidgets = getWidgets ( 7, 1, 7, "ContainerPoints" );

        this.HideAllButtons();    

		this.winRanking.gameObject.SetActive(false);

		// GameObject.Find returns only active objects, so both badges are looked up while still
		// active and deactivated only afterwards. Swapping these steps would leave the fields
		// null.
		this.sprHighscore = GameObject.Find("sprHighscore");
		this.sprLevelUp = GameObject.Find("sprLevelUp");

		this.sprHighscore.gameObject.SetActive(false);
		this.sprLevelUp.gameObject.SetActive(false);
    }

	/// <summary>
	/// Fills and shows the summary. The sound manager is taken from the MenuEndMission component on
	/// the main camera, and SpecialEffectsPoints depends on it being set first.
	/// </summary>
	public void ManageEndScenario()
	{
		MenuEndMission currentCamera = this.myCamera.GetComponent<MenuEndMission>();
		this.soundMan = currentCamera.soundman;
		
		this.Panel.enabled = true;
		this.Panel.Refresh();

		this.sprIconsBGLabelTOT.gameObject.SetActive( true );

		// Resets the panel's TweenPosition before playing it forward, so the slide-in starts from
		// its first frame on every call.
		TweenPosition tp = this.Panel.GetComponent<TweenPosition>();
		tp.enabled = true;
		tp.ResetToBeginning();
		tp.PlayForward();

		gs = Settings.GAMEWORLD.GAME_Model.gameState;
        string endText = string.Empty;

		gs.DoBackup();
			UnityEngine.Debug.Log("END GAME GS: " + gs.ToXmlString() );

        // Every side-specific sprite uses the German art when OwnSide is GERMAN, and the US art
        // for any other side.
        this.sprCharacter.spriteName = 
			(gs.OwnSide == PlayerSide.GERMAN) ? "phase_leader_ger" : "phase_leader_us";

        this.sprCharacterShadow.spriteName = 
			(gs.OwnSide == PlayerSide.GERMAN) ? "phase_leader_ger" : "phase_leader_us";

        this.sprFlag[0].spriteName = 
			(gs.OwnSide == PlayerSide.GERMAN) ? "FLAG_SMALL_GER" : "FLAG_SMALL_US";
        this.sprFlag[1].spriteName = 
			(gs.OwnSide == PlayerSide.GERMAN) ? "FLAG_SMALL_GER" : "FLAG_SMALL_US";

		string spriteName = (gs.OwnSide == PlayerSide.GERMAN) ? "btn_main_GER" : "btn_main_US";
		this.btn_BACK.spriteName = spriteName;
		// Sets the normal, pressed and hover states to the same sprite, so the back button keeps
		// the side's art in every state.
		this.btn_BACK.GetComponent<UIButton>().normalSprite = spriteName;
		this.btn_BACK.GetComponent<UIButton>().pressedSprite = spriteName;
        this.btn_BACK.GetComponent<UIButton>().hoverSprite = spriteName;

		hasReachedPrimaryObjective = (gs.Winner == gs.OwnSide);

		if (hasReachedPrimaryObjective)
		{
			this.lblTitle[0].text = "MISSION COMPLETE!";
            this.lblTitle[0].color = new Color(0, 244f/255f, 42f/255f );

            this.lblTitle[1].text = "You successfully completed this mission";
            
			// Each ReasonForVictory has its own message. If the reason matches none of them,
			// endText stays empty and lblResult is blank.
			if (gs.ReasonForVictory == ReasonForVictory.NO_MORE_ORDERS)
			{
				endText = "Your enemy has no more orders!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.NO_MORE_UNITS)
			{
				endText = "Your enemy has no more units!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.NO_VICTORY)
			{
				endText = "NO_VICTORY";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.VICTORY_CONDITION_REACHED)
			{
				endText = "Primary objective reached!";
			}
            else if (gs.ReasonForVictory == ReasonForVictory.VICTORY_CONDITION_NOT_REACHED)
            {
				endText = "The enemy could not reach his goal!";
            }
            
            // Tints the second background sprite green for a win; the defeat branch tints it red.
            this.sprBack[1].color = new Color ( 124f/255f, 1, 125f/255f );
		}
		else
		{
			this.lblTitle[0].text = "DEFEAT!";
            this.lblTitle[0].color = Color.red;

            this.lblTitle[1].text = "You failed to complete the mission";
			
			if (gs.ReasonForVictory == ReasonForVictory.NO_MORE_ORDERS)
			{
				endText = "Your army has no more orders!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.NO_MORE_UNITS)
			{
				endText = "You have lost all your units!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.NO_VICTORY)
			{
				endText = "NO_VICTORY";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.VICTORY_CONDITION_REACHED)
			{
				endText = "The Enemy has reached his Primary objective!";
			}
            else if (gs.ReasonForVictory == ReasonForVictory.VICTORY_CONDITION_NOT_REACHED)
            {
				endText = "Time's up, and you didn't reach your goal";                
            }   

            this.sprBack[1].color = new Color ( 1, 118f/255f, 118f/255f );
		}
		this.lblResult.text = endText;

        Scenario scenario = gs.Parent as Scenario;

		// ManagePointSections creates containerClass, which UpdatePointsTable then fills, so this
		// order must be kept.
		ManagePointSections();
		UpdatePointsTable();

		this.ShowPanel(true, this.Panel);
        
		StartCoroutine(SpecialEffectsPoints());
	}

	/// <summary>
	/// Reveals the table after a 2s wait. For each row it shows the points label and restarts its
	/// rotation tween. A row with points then retriggers its sparks, plays ring_05 and waits 0.45s.
	/// A row showing "-" plays ring_04 and waits 0.2s. With 3 scoring rows out of 7, the rows take
	/// 3×0.45 + 4×0.2 = 2.15s.
	/// </summary>
	private IEnumerator SpecialEffectsPoints()
	{
		lblPointsTOT.gameObject.SetActive(false);

		yield return new WaitForSeconds (2.0f);

	    foreach (ContainerPoints cp in containerClass)
	    {
	        cp.lblPoints1.gameObject.SetActive(true);

	        TweenRotation script = (cp.lblPoints1.GetComponent<TweenRotation>() as TweenRotation);
	        script.ResetToBeginning();
	        script.PlayForward();

	        // SetPointsForRow formats zero as "-", so this test separates rows that earned or lost
	        // points from empty ones.
	        if (cp.lblPoints1.text != "-")
	        {
	            for(int i=0; i<cp.lblPoints1.transform.childCount; i++)
	            {
	                GameObject fx = cp.lblPoints1.transform.GetChild(i).gameObject;
	                if(fx.name == "FX_NGUI_Psys_sparks_FAST")
	                {
	                    // Turning the effect off and back on restarts its particles even if it was
	                    // already active; only the first child with this name is affected.
	                    fx.gameObject.SetActive(false);
	                    fx.gameObject.SetActive(true);
	                    break;
	                }
	            }
	            AudioSource asource = cp.lblPoints1.GetComponent<AudioSource>();
				this.soundMan.PlaySound("BASIC",eSoundsBASIC.pickup_ring_05.ToString(),0,asource);
	            yield return new WaitForSeconds (.45f);
	        }
	        else
	        {
	            AudioSource asource = cp.lblPoints1.GetComponent<AudioSource>();
				this.soundMan.PlaySound("BASIC",eSoundsBASIC.pickup_ring_04.ToString(),0,asource);
	            yield return new WaitForSeconds (.2f);
	        }
	    }

	    yield return new WaitForSeconds (.2f);

	    lblPointsTOT.gameObject.SetActive(true);
	    for(int i=0; i<lblPointsTOT.transform.childCount; i++)
	    {
	        GameObject fx = lblPointsTOT.transform.GetChild(i).gameObject;
	        if(fx.name == "FX_NGUI_Psys_sparks_FAST")
	        {
	            fx.gameObject.SetActive(false);
	            fx.gameObject.SetActive(true);
	            break;
			}
	    }
	    AudioSource totalSource = lblPointsTOT.GetComponent<AudioSource>();
		this.soundMan.PlaySound("BASIC",eSoundsBASIC.pickup_ring_05.ToString(),0,totalSource);


		// The high-score badge appears only while the game's basic state machine is in
		// BasicGameStateEndScenario and it reports a new high score.
		FSMState state = Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState;
		if (state is BasicGameStateEndScenario)
		{
			BasicGameStateEndScenario currentstate = ((BasicGameStateEndScenario)state);

			if (currentstate.IsNewHighScore)
			{
				Vector3 objSqrPosition = this.sprHighscore.transform.localPosition;
				Vector3 destination = objSqrPosition;
				Vector3 startingPoint = destination;
				// The badge starts 200 units to the right of its layout position and slides back
				// to it.
				startingPoint.x += 200f;
				
				this.LaunchAnimation_EnterFromPosition(this.sprHighscore, startingPoint, destination);
				yield return new WaitForSeconds(0.85f);
			}
		}

		// A level-up means the ranking's Rank is higher than the stored
		// Settings.PLAYER_CURRENT_RANKING.
		bool levelUp = CampaignManager.Instance.PlayerRanking.Rank > Settings.PLAYER_CURRENT_RANKING;
		if(levelUp)
		{
			Vector3 objSqrPosition = this.sprLevelUp.transform.localPosition;
			Vector3 destination = objSqrPosition;
			Vector3 startingPoint = destination;
			startingPoint.x += 200f;
			
			this.LaunchAnimation_EnterFromPosition(this.sprLevelUp, startingPoint, destination);
			yield return new WaitForSeconds(0.85f);
		}

		yield return new WaitForSeconds(1.0f);

		// The ranking window also enters from 200 units to its right. If the player levelled up,
		// its avatar flips 0.75s later with the achievement sound.
		Vector3 correctPos = this.winRanking.gameObject.transform.localPosition;
		Vector3 animationStartPos = correctPos;
		animationStartPos.x += 200f;

		vWinRanking win = this.winRanking.GetComponent<vWinRanking>();
		if ( win != null )
		{
			yield return new WaitForEndOfFrame();
			win.LaunchAnimation_EnterFromPosition(animationStartPos, correctPos);
			yield return new WaitForEndOfFrame();
			if ( levelUp )
			{
				yield return new WaitForSeconds(0.75f);
				win.LaunchAnimation_FlipAvatar();

				AudioSource asource = win.GetComponent<AudioSource>();
				if(asource != null)
				{
					this.soundMan.PlaySound("VARIOUS",eSoundsVARIOUS.S033781376_shiny_achievement_unlocked.ToString(),0.0f, asource);
				}
			}
		}
	}

	/// <summary>
	/// Activates the object, places it at start, plays its AudioSource clip once if both exist,
	/// then moves it in local space to dest over 1.4s with an elastic ease-out.
	/// </summary>
	public void LaunchAnimation_EnterFromPosition(GameObject go, Vector3 start, Vector3 dest)
	{
		go.gameObject.SetActive( true );
		go.transform.localPosition = start;

		AudioSource asource = go.GetComponent<AudioSource>();
		if(asource != null && asource.clip != null)
			asource.PlayOneShot(asource.clip);

		iTween.MoveTo (go, iTween.Hash (
			"position",	dest,
			"time",		1.4f,
			"easetype", iTween.EaseType.easeOutElastic,
			"islocal",	true
		));
	}
	
	/// <summary>
	/// Routes to the next scene in the same order as Button_Click. It sends any completed, won
	/// campaign to EndCampaign without checking that the current scenario is the campaign's last.
	/// </summary>
	public void Button_Click_OLD()
	{
        SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
        Campaign campaign = CampaignManager.Instance.PlayingCampaign;
        if(MultiplayerManager.Instance.PlayingScenario != null)
		{
	        sceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
		}
        else if(PanelQuickMenu.Scenario != null)
		{
	        sceneManager.LoadLevel("Skirmish", "Transitions/SMFadeTransitionNormal");
		}
		else if(campaign != null && CampaignManager.Instance.IsCampaignCompleted(campaign) && Settings.GAMEWORLD.GAME_Model.gameState != null &&
        		Settings.GAMEWORLD.GAME_Model.gameState.Winner == gs.OwnSide )
		{
	        sceneManager.LoadLevel("EndCampaign", "Transitions/SMFadeTransitionNormal");
        }
        else if(CampaignManager.Instance.PlayingScenario != null)
        {
        	sceneManager.LoadLevel("Campaign", "Transitions/SMFadeTransitionNormal");
        }
        else
        {
        	sceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
        }
	}

	/// <summary>
	/// Order decides the scene: multiplayer goes to MainMenu, a quick-menu scenario to Skirmish,
	/// and the won final scenario of a completed campaign to EndCampaign. Any other campaign
	/// scenario goes to Campaign, and everything else to MainMenu.
	/// </summary>
	public override void Button_Click()
	{
		SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
		GameState gs = Settings.GAMEWORLD.GAME_Model.gameState;
		Campaign campaign = CampaignManager.Instance.PlayingCampaign;

		if (MultiplayerManager.Instance.PlayingScenario != null)
		{
			sceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
		}
		else if (PanelQuickMenu.Scenario != null)
		{
			sceneManager.LoadLevel("Skirmish", "Transitions/SMFadeTransitionNormal");
		}
		else if (
			campaign != null
			&& CampaignManager.Instance.IsCampaignCompleted(campaign)
			&& gs != null
			&& gs.Winner == this.gs.OwnSide /* Win game*/
			&& campaign.ScenarioSrcs[campaign.ScenarioSrcs.Length-1] == gs.FindAncestor<Scenario>().Name // last scenario
		)
		{
			sceneManager.LoadLevel("EndCampaign", "Transitions/SMFadeTransitionNormal");
		}
		else if(CampaignManager.Instance.PlayingScenario != null)
		{
			sceneManager.LoadLevel("Campaign", "Transitions/SMFadeTransitionNormal");
		}
		else
		{
			sceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
		}
	}
	
	public override string GetType()
	{
		return Name;
	}

    /// <summary>
    /// Lays out seven rows down from the first widget's position in steps of -44. Row 0 keeps y0
    /// and row 3 goes to y0 - 132. ContainersWidgets needs at least seven entries, and the wrappers
    /// are rebuilt on each call.
    /// </summary>
    private void ManagePointSections()
    {
        int HOW_MANY = (8 - 1);
        containerClass = new ContainerPoints[HOW_MANY];
        
        Vector3 newPosition = ContainersWidgets[0].transform.localPosition;
        float axisY = (-44);
        for (int i = 0; i < HOW_MANY; i++)
        {
            Vector3 localPosition = newPosition;
			localPosition.y = localPosition.y + (axisY * (i+0));
			ContainersWidgets[i].transform.localPosition = localPosition;
        }

        for (int i = 0; i < HOW_MANY; i++)
        {
            containerClass[i] = new ContainerPoints(ContainersWidgets[i]);
        }
    }

    /// <summary>
    /// Fills one row. The kill count shows as "x" plus the number only when nKills is above zero.
    /// Points use a three-part format: 1250 shows "1,250", -150 shows "-150" and 0 shows "-". A
    /// null color leaves the icon's tint as it was.
    /// </summary>
    private void SetPointsForRow(int rowNumber, int points, string spriteName, string title, int nKills, System.Nullable<Color> color = null)
    {
        ContainerPoints p = containerClass[rowNumber];

        p.lblKills1.text = title;
        p.sprIconKills1.spriteName = spriteName;
        p.lblKillsNum1.gameObject.SetActive(nKills > 0 );
        p.lblKillsNum1.text = "x" + nKills.ToString();
        p.lblPoints1.text = points.ToString("#,##0;-#,##0;-");

        if (color != null)
        {
            p.sprIconKills1.color = (Color)color;
        }
    }

    /// <summary>
    /// Row layout: 0 is the primary objective, 1 the secondary, 2-5 the four kill types, and 6 the
    /// losses. A Check64 icon marks an objective reached and CANCEL one missed.
    /// </summary>
    private void UpdatePointsTable()
    {
        bool reachedSideObjectives = gs.OwnArmy.ReachedSideObjectives.Count() > 0;
		SetPointsForRow(0, hasReachedPrimaryObjective ? gs.OwnArmy.MainObjectiveWinPoints : 0, hasReachedPrimaryObjective ? "Check64" : "CANCEL", "Primary Objective", 0);
        SetPointsForRow(1, reachedSideObjectives ? gs.OwnArmy.SideObjectiveWinPoints : 0 , reachedSideObjectives ? "Check64" : "CANCEL", "Secondary Objective", 0);

        string[] titles = new string[] { "Infantry Kills", "Vehicle Kills", "Tank Kills", "Hero Kills" };
        string[] sprites = new string[] { "INF_ICON", "LV_ICON", "tankshape 1", "HERO_ICON" };

		for (int i = 0; i < titles.Length; i++)
		{
			// KilledUnitsForType and CampaignManager.PointsForKills are indexed in the same order
			// as titles. For example, 5 kills at 20 points each would show 100.
			int nKills = gs.OwnArmy.KilledUnitsForType[i];
			SetPointsForRow(i + 2, nKills * CampaignManager.PointsForKills[i], sprites[i], titles[i], nKills, (nKills > 0) ? Color.green : Color.red);
		}
		
		// Losses show minus half of the enemy's KillWinPoints, so 300 gives -150. Integer division
		// truncates toward zero, so 301 also gives -150.
		SetPointsForRow(6, (-gs.EnemyArmy.KillWinPoints) /2, "DAMAGE_HIT", "Losses", gs.EnemyArmy.KilledUnits, Color.red);
		// The total uses "#,##0" without a zero section, so a zero total shows "0" rather than
		// "-".
		lblPointsTOT.text = gs.OwnArmy.TotalWinPoints.ToString("#,##0");
    }
}

/// <summary>
/// Finds one points row's child widgets by name. The label and icons start visible, while the kill
/// count and points stay hidden until SetPointsForRow and SpecialEffectsPoints show them.
/// </summary>
public class ContainerPoints
{
    public UILabel lblKills1;
    public UISprite sprIconKills1;
    public UISprite sprIconBG1;
    public UISprite sprIconsBGLabel1;
    public UILabel lblPoints1;
    public UILabel lblKillsNum1;
    public UIWidget container;
    
    public ContainerPoints(UIWidget cont)
    {
        container = cont;

        lblKills1 = container.transform.FindChild("lblKills1").GetComponent<UILabel>();
        sprIconKills1 = container.transform.FindChild("sprIconKills1").GetComponent<UISprite>();
        sprIconBG1 = container.transform.FindChild("sprIconBG1").GetComponent<UISprite>();
        sprIconsBGLabel1 = container.transform.FindChild("sprIconsBGLabel1").GetComponent<UISprite>();
        lblPoints1 = container.transform.FindChild("lblPoints1").GetComponent<UILabel>();
        lblKillsNum1 = container.transform.FindChild("lblKillsNum1").GetComponent<UILabel>();

        lblKills1.gameObject.SetActive(true);
        sprIconKills1.gameObject.SetActive(true);
        sprIconBG1.gameObject.SetActive(true);
        sprIconsBGLabel1.gameObject.SetActive(true);

        lblKillsNum1.gameObject.SetActive(false);
        lblPoints1.gameObject.SetActive(false);
    }
}
