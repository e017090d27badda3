/*
 * Shows the end-of-mission results screen for a story scenario and then decides which scene to
 * load next. ManageEndScenario is the entry point: it reads the current game state, styles the
 * window for the player's side, sets the victory or defeat texts, lays out and fills seven point
 * rows, and starts the SpecialEffectsPoints coroutine. The coroutine reveals the rows one by one,
 * then the total, and finally slides in the ranking window. Start must already have run, because
 * it caches every widget the later methods use. Button_Click reads the side stored by
 * ManageEndScenario, so that method must have run before the back button is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class vWinEndGameStory : vNguiWindow 
{
	public static string Name = "vWinEndGameStory";
	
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
	
	static Color badColor  = new Color(1.00f, 0.00f, 0.00f);
	static Color goodColor = new Color(1.00f, 1.00f, 1.00f);
	
	/// <summary>
	/// Seven row wrappers, one per point section; ManagePointSections builds them, and both
	/// UpdatePointsTable and the reveal coroutine read them.
	/// </summary>
	ContainerPoints[] containerClass;
	
	GameObject sprHighscore, sprLevelUp;
	
	/// <summary>
	/// Game state captured by ManageEndScenario and read again by UpdatePointsTable and
	/// Button_Click.
	/// </summary>
	GameState gs;
	
	Camera myCamera;
	
	SoundManager soundMan;
	
	// set this in Editor
	public GameObject winRanking;
	/// <summary>
	/// True when the winner is the player's own side; it picks the title texts and the gold shown
	/// in the primary-objective row.
	/// </summary>
	private bool hasReachedPrimaryObjective = false;
	
	void Start()
	{
		// Caches widgets by name and hides the ranking window, the highscore sprite and the
		// level-up sprite until the coroutine reveals results.
		myCamera = GameObject.FindGameObjectWithTag("MainCamera").gameObject.GetComponent<Camera>();
		Panel = transform.GetComponent<UIPanel>();
		sprBack        = getSprites(5,  1,5, "sprBack");
		sprBackOverlay = getSprite("sprBackOverlay");
		
		lblTitle = getLabels(2, 1,2, "lblTitle");
		
		sprCharacter       = getSprite("sprCharacter");
		sprCharacterShadow = getSprite("sprCharacterShadow");
		
		sprStar = getSprite("sprStar");
		
		lblPointsTOT = getLabel("lblPointsTOT");
		
		lblResult = getLabel("lblResult");
		
		btn_BACK  = getSprite("btn_BACK");

		lblKillsTOT = getLabel("lblKillsTOT");
		lblKillsNum 	= getLabels(4, 1,4, "lblKillsNum");

		sprFlag 	    = getSprites(2, 1,2, "sprFlag");
		sprIconsBGLabelTOT = getSprite("sprIconsBGLabelTOT");
			
		ContainersWidgets = getWidgets(7, 1,7, "ContainerPoints");
		
		HideAllButtons();
		winRanking.gameObject.SetActive(false);
		// GameObject.Find only returns active objects, so both sprites must be active in the scene
		// when Start runs or the SetActive calls below fail.
		sprHighscore = GameObject.Find("sprHighscore");
		sprLevelUp 	 = GameObject.Find("sprLevelUp");
		sprHighscore.gameObject.SetActive(false);
		sprLevelUp.gameObject.SetActive(false);
			
	}

	public void ManageEndScenario()
	{
		MenuEndMissionStory myMenuEnd = myCamera.GetComponent<MenuEndMissionStory>();
		soundMan = myMenuEnd.soundman;

		// Enables the panel and replays its slide tween from the beginning, so the window enters
		// fresh each time the screen is shown.
		Panel.enabled = true;
		Panel.Refresh();
		
		sprIconsBGLabelTOT.gameObject.SetActive(true);

		TweenPosition myTween = Panel.GetComponent<TweenPosition>();	
		myTween.enabled = true;
		myTween.ResetToBeginning();
		myTween.PlayForward();
				
		gs = Settings.GAMEWORLD.GAME_Model.gameState;
		
		string resultMsg = string.Empty;
		Debug.Log("END GAME GS: " + gs.ToXmlString());
		sprCharacter.spriteName = (gs.OwnSide == PlayerSide.GERMAN ? "phase_leader_ger" : "phase_leader_us" );
		sprCharacterShadow.spriteName = (gs.OwnSide == PlayerSide.GERMAN ? "phase_leader_ger" : "phase_leader_us" );
		
		sprFlag[0].spriteName = (gs.OwnSide == PlayerSide.GERMAN ? "FLAG_SMALL_GER" : "FLAG_SMALL_US" );
		sprFlag[1].spriteName = (gs.OwnSide == PlayerSide.GERMAN ? "FLAG_SMALL_GER" : "FLAG_SMALL_US" );
		
		string btn_sprName = gs.OwnSide == PlayerSide.GERMAN ? "btn_main_GER" : "btn_main_US";
		btn_BACK.spriteName = btn_sprName;
		btn_BACK.GetComponent<UIButton>().normalSprite  = btn_sprName;
		btn_BACK.GetComponent<UIButton>().pressedSprite = btn_sprName;
		btn_BACK.GetComponent<UIButton>().hoverSprite   = btn_sprName;
		
		// A player wins only when gs.Winner matches OwnSide; any other winner value takes the
		// defeat branch.
		hasReachedPrimaryObjective = gs.Winner == gs.OwnSide;
		
		if (hasReachedPrimaryObjective) // VICTORY
		{
			lblTitle[0].text = "ROGUE MISSION COMPLETE!";
			lblTitle[0].color = new Color( 0f/255f, 244f/255f, 42f/255f);
			
			lblTitle[1].text = "You successfully completed this mission";
			// The same ReasonForVictory value gets wording from the player's side in each branch,
			// so NO_MORE_UNITS reads as an enemy loss on victory and as the player's loss on
			// defeat. A reason not listed here leaves the result label empty.
			if (gs.ReasonForVictory == ReasonForVictory.NO_MORE_ORDERS)
			{
				resultMsg = "Your enemy has no more orders!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.NO_MORE_UNITS)
			{
				resultMsg = "Your enemy has no more units!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.NO_VICTORY)
			{
				resultMsg = "NO_VICTORY";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.VICTORY_CONDITION_REACHED)
			{
				resultMsg = "Primary objective reached!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.VICTORY_CONDITION_NOT_REACHED)
			{
				resultMsg = "The enemy could not reach his goal!";
			}
			sprBack[1].color = new Color(124f/255f, 255f/255f, 125f/255f);
		}
		else // DEFEAT
		{
			lblTitle[0].text = "DEFEAT!";
			lblTitle[0].color = Color.red;
			
			lblTitle[1].text = "You failed to complete the mission";
			if (gs.ReasonForVictory == ReasonForVictory.NO_MORE_ORDERS)
			{
				resultMsg = "Your army has no more orders!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.NO_MORE_UNITS)
			{
				resultMsg = "You have lost all your units!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.NO_VICTORY)
			{
				resultMsg = "NO_VICTORY";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.VICTORY_CONDITION_REACHED)
			{
				resultMsg = "Primary objective reached!";
			}
			else if (gs.ReasonForVictory == ReasonForVictory.VICTORY_CONDITION_NOT_REACHED)
			{
				resultMsg = "Time's up, and you didn't reach your goal";
			}
			sprBack[1].color = new Color (255f/255f, 118f/255f, 118f/255f);
		}
		
		lblResult.text = resultMsg;		
		
		Scenario s = (gs.Parent as Scenario);

		// The rows must be built before UpdatePointsTable fills them and before the coroutine
		// iterates them.
		ManagePointSections();
		
		UpdatePointsTable();
		// do this whenever we want to display a point set
		
		ShowPanel(true, Panel);

		StartCoroutine(SpecialEffectsPoints());

	}
	
	/// <summary>
	/// Reveals the points in timed steps. With three nonzero rows and four zero rows, the total
	/// appears after 2 + 3×0.45 + 4×0.2 + 0.2 = 4.35 seconds.
	/// </summary>
	IEnumerator SpecialEffectsPoints()
	{
		// just Hide the label
		lblPointsTOT.gameObject.SetActive(false);
		yield return new WaitForSeconds(2f);
		
		foreach( ContainerPoints cp in containerClass )
		{
			cp.lblPoints1.gameObject.SetActive(true);
			TweenRotation script = cp.lblPoints1.GetComponent<TweenRotation>();
			script.ResetToBeginning();
			script.PlayForward();	

			// A zero amount is formatted as "-" by SetPointsForRow, so this test separates earned
			// rows from empty ones.
			if(cp.lblPoints1.text != "-")
			{
				for(int i = 0; i < cp.lblPoints1.transform.childCount; i++)
				{
					GameObject fx = cp.lblPoints1.transform.GetChild(i).gameObject; 
					if(fx.name == "FX_NGUI_Psys_sparks_FAST")
					{
						// Switching the spark effect off and on again makes it start over on each
						// reveal.
						fx.gameObject.SetActive(false);
						fx.gameObject.SetActive(true);
						break;
					}
				}
				AudioSource asource = cp.lblPoints1.GetComponent<AudioSource>();
				soundMan.PlaySound("VARIOUS", eSoundsVARIOUS.S041778610_coins_falling_ceramic_03.ToString(), 0f, asource);
				yield return new WaitForSeconds(0.45f);
			}
			else //DISPLAY GOLD IN 0
			{
				AudioSource asource = cp.lblPoints1.GetComponent<AudioSource>();
				soundMan.PlaySound("VARIOUS", eSoundsVARIOUS.S036789979_coin_keep_change.ToString(), 0f, asource);
				yield return new WaitForSeconds(0.2f);	
			}
		}
		
		yield return new WaitForSeconds(0.2f);

		lblPointsTOT.gameObject.SetActive(true);
		for(int i = 0; i < lblPointsTOT.transform.childCount; i++)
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
		soundMan.PlaySound("VARIOUS", eSoundsVARIOUS.S041778610_coins_falling_ceramic_03.ToString(), 0f, totalSource);
			 		
		FSMState state = Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState;
		BasicGameStateEndScenario currentstate = null;
		if(state is BasicGameStateEndScenario)
		{
			currentstate = (BasicGameStateEndScenario)state;
			// A new high score or a level-up each add a 0.85 second pause before the ranking
			// window appears.
			if(currentstate.IsNewHighScore)
			{
				Vector3 end = sprHighscore.transform.localPosition;
				Vector3 start = end;
				start.x += 200f;
				 
				yield return new WaitForSeconds(.85f);
			}
		}
		
		// Check for Level Up
		bool levelUp = ( CampaignManager.Instance.PlayerRanking.Rank > Settings.PLAYER_CURRENT_RANKING );
		if( levelUp )
		{
			Vector3 end = sprLevelUp.transform.localPosition;
			Vector3 start = end;
			start.x += 200f;

			yield return new WaitForSeconds(.85f);
			
		}

		yield return new WaitForSeconds(1);

		// get to the correct final position (destination)
		Vector3 correctPos = winRanking.gameObject.transform.localPosition;
		
		// create a position outside the screen (starting position)
		Vector3 animationStartPos = correctPos;
		// The window starts 200 units to the right of its layout position and slides back to that
		// position.
		animationStartPos.x += 200f;

		vWinRanking win = winRanking.GetComponent<vWinRanking>();
		if(win != null)
		{
			yield return new WaitForEndOfFrame();

			win.LaunchAnimation_EnterFromPosition(animationStartPos, correctPos);

			yield return new WaitForEndOfFrame();

			// On a level-up, the avatar flips 0.75 seconds after the slide starts, with an
			// achievement sound if the window has an AudioSource.
			if (levelUp)
			{
				yield return new WaitForSeconds(.75f);

				win.LaunchAnimation_FlipAvatar();
				AudioSource asource = win.GetComponent<AudioSource>();
				if (asource != null)
				{
					soundMan.PlaySound("VARIOUS", eSoundsVARIOUS.S033781376_shiny_achievement_unlocked.ToString(), 0f, asource);
				}
			}			
		}
		
	}
	
	/// <summary>
	/// Activates the object, places it at start, plays its own clip once if it has one, and then
	/// moves it in local space to dest over 1.4 seconds with an elastic ease.
	/// </summary>
	public void LaunchAnimation_EnterFromPosition(GameObject go, Vector3 start, Vector3 dest)
	{
		go.gameObject.SetActive(true);
		go.transform.localPosition = start;

		AudioSource asource = go.GetComponent<AudioSource>();
		if(asource != null && asource.clip != null)
		{
			asource.PlayOneShot(asource.clip);
		}
		
		iTween.MoveTo(go, iTween.Hash("position", dest, "time", 1.4f, "easetype", iTween.EaseType.easeOutElastic, "islocal", true));
	}
	
	public override void Button_Click() 
	{ 
		// Loads EndCampaign only when a campaign and a state exist, the player won, and this
		// scenario's name equals the campaign's last ScenarioSrcs entry; every other case returns
		// to CampaignStory.
		SMSceneManager sm = GameEnvironment.Instance.SceneManager;

		GameState gs = Settings.GAMEWORLD.GAME_Model.gameState; 
		Campaign c = CampaignManager.Instance.PlayingCampaign; 
		if (c == null || gs == null || 
			(gs.Winner != this.gs.OwnSide || c.ScenarioSrcs[c.ScenarioSrcs.Length - 1] != gs.FindAncestor<Scenario>().Name) 
			) 
		{ 
			sm.LoadLevel("CampaignStory","Transitions/SMFadeTransitionNormal");	
		} 
		else
		{
			sm.LoadLevel("EndCampaign","Transitions/SMFadeTransitionNormal");
		}
	} 
	
	
	public override string GetType() 
	{ 
		return Name; 
	} 

	/// <summary>
	/// Manages the point sections.
	/// </summary>
	void ManagePointSections()
	{	
		// Stacks the seven row widgets 44 units apart, starting from the first widget's position;
		// row 3, for example, sits 132 units below row 0.
		int totalContainers = 7; // Main Objective, Unit Destroyed Types...
		containerClass = new ContainerPoints[totalContainers];
		
		Vector3 pos    = ContainersWidgets[0].transform.localPosition;
		float  distY = -44f;
		
		for( int i = 0; i < totalContainers; i++ )
		{
			Vector3 newpos = pos;
			newpos.y += ( distY * (float)i );
			ContainersWidgets[i].transform.localPosition = newpos;
		}
		
		for( int i = 0; i < totalContainers; i++ )
		{
			containerClass[i] = new ContainerPoints( ContainersWidgets[i] );
		}															   
	}
	
	private void DisplayGold(UILabel lbl, bool show)
	{
		if (lbl == null) return;
		
		// Expects each points label to have a child named sprGold.
		UISprite goldSprite = lbl.transform.FindChild("sprGold").gameObject.GetComponent<UISprite>();
		goldSprite.gameObject.SetActive(show);
	}
	
	void SetPointsForRow(int rowNumber, int points, string spriteName, string title, int nKills)
	{
		ContainerPoints container = containerClass[rowNumber];
		container.lblKills1.text = title;
		container.sprIconKills1.spriteName = spriteName;
		// The kill count label is hidden when nKills is zero or less, even though its text is
		// still set.
		container.lblKillsNum1.gameObject.SetActive(nKills > 0);
		container.lblKillsNum1.text = "x" + nKills;
		// Positive amounts get thousands separators and zero becomes "-"; for example, 1500 gives
		// "1,500" and 0 gives "-".
		container.lblPoints1.text = points.ToString("#,##0;-#,##0;-");
		
		DisplayGold(container.lblPoints1, points > 0); 
	}
	
	/// <summary>
	/// Updates the points table.
	/// </summary>
	void UpdatePointsTable()
	{			
		bool hasReachedSideObjectives = gs.OwnArmy.ReachedSideObjectives.Count() > 0;

		// Primary Objective
		SetPointsForRow(0, hasReachedPrimaryObjective ? gs.OwnArmy.MainObjectiveGoldEarned : 0, 
			hasReachedPrimaryObjective ? "Check64" : "CANCEL", 
			"Primary Objective",
			0);

		// Secondary Objective
		SetPointsForRow(1, hasReachedSideObjectives  ? gs.OwnArmy.SideObjectiveGoldEarned : 0, 
			hasReachedSideObjectives ? "Check64" : "CANCEL", 
			"Secondary Objective",
			0);

		// Units Destroyed per unit type
		string[] titles = { "Infantry Kills", "Vehicle Kills", "Tank Kills", "Hero Kills" };
		string[] spriteNames = { "INF_ICON", "LV_ICON", "tankshape 1", "HERO_ICON" };
		for (int i = 0; i < titles.Length; i++)
		{
			// Index i picks the same unit type in KilledUnitsForType and GoldForKills. For
			// example, four vehicle kills at 50 gold each would show "200" in row 3.
			int killsOfThisType = gs.OwnArmy.KilledUnitsForType[i]; 
			SetPointsForRow(i+2, killsOfThisType * CampaignManager.GoldForKills[i], spriteNames[i], titles[i], killsOfThisType);
			
			// also set color based on points
			containerClass[i+2].sprIconKills1.color = killsOfThisType > 0 ? Color.green : Color.red;
		}
		
		// Lost units
		int total = 0;
		// Losses count the enemy army's kills of every type, and the row shows no gold.
		foreach (int val in gs.EnemyArmy.KilledUnitsForType) total+= val;

		SetPointsForRow(6, 0, "DAMAGE_HIT", "Losses", total);
		
		// Set color
		containerClass[6].sprIconKills1.color = Color.red;
		DisplayGold(containerClass[6].lblPoints1, false);
		

		// Total
		lblPointsTOT.text = gs.OwnArmy.TotalGoldEarned.ToString("#,##0");
		DisplayGold(lblPointsTOT, true);
	}
}
