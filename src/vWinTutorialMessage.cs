/*
 * Runs the tutorial speech-bubble window and its on-screen guidance. Show copies the game state's
 * current tutorial item, writes its current message with a typewriter reveal, and moves the camera
 * to the item's focus; Show2 instead shows any given text with a side's leader face, and the next
 * click closes it. A click on the message background either finishes the reveal or calls
 * HandleNextMessage, which advances the message index, runs Show again, takes the item's GUI
 * action and calls ShowGUIHelp. ShowGUIHelp draws line-of-sight aids and starts delayed coroutines
 * that place a finger icon, which Update then animates every frame. guiStep is a shared counter
 * that CleanGUI increments so that pending coroutines give up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class vWinTutorialMessage : vNguiWindow
{
	/// <summary>
	/// Cached game state, fetched again from Settings.GAMEWORLD on every Show and Show2 call before
	/// it is read.
	/// </summary>
	private GameState gs;
	
	/// <summary>
	/// Found by tag in Start; used together to turn world positions into screen points and back
	/// into positions in the 2D UI space.
	/// </summary>
	private Camera camera3D;
	private Camera camera2D;
	
	private UILabel lblMessage;
	private UITexture sprBackMessage;
	private UISprite sprLeader;
	private UISprite sprSpeech;
	private UILabel lblContinue;
	private UISprite sprIconTouch;
	private UISprite sprArrow;
	
	/// <summary>
	/// Show and Show2 switch elements 0 and 1 on and off together with the speech bubble.
	/// </summary>
	private UISprite[] sprSpeechBack;
	
	private UISprite sprBackContinue;
	
	/// <summary>
	/// Holds the game state's item as of the last Show call; ShowGUIHelp compares it with
	/// lastTutorialItem to tell a new item from a repeat of the same one.
	/// </summary>
	public TutorialItem currentTutorialItem;
	public TutorialItem lastTutorialItem;
	
	/// <summary>
	/// currentTutorialAction is set only when Show sees a new item; currentTutorialActionGUI is set
	/// by HandleNextMessage and drives the guidance; lastcurrentTutorialActionGUI records the
	/// action whose guidance was last drawn.
	/// </summary>
	public PlayerAction currentTutorialAction;
	public PlayerAction currentTutorialActionGUI;
	public PlayerAction lastcurrentTutorialActionGUI;
	
	private vWinFireButtons winFireButtons;
	private vWinOrders winOrders;
	
	/// <summary>
	/// Gates the finger animation in Update; the coroutine sets it, and CleanGUI and Update clear
	/// it.
	/// </summary>
	private bool UpdateFingerPosition;
	
	/// <summary>
	/// Generation counter incremented by CleanGUI; each coroutine captures it before its one-second
	/// wait and stops if it has changed since.
	/// </summary>
	private int guiStep;
	
	/// <summary>
	/// Endpoints of the finger lerp; some Update branches overwrite them every frame.
	/// </summary>
	private Vector3 fingerPosStart = Vector3.zero;
	private Vector3 fingerPosEnd = Vector3.zero;
	/// <summary>
	/// World position that Update projects each frame to get the finger's end point on the shooting
	/// and order paths.
	/// </summary>
	private Vector3 fingerTargetPos = Vector3.zero;
	
	/// <summary>
	/// Seconds into the current finger cycle; reset to 0 once it passes the cycle length, so the
	/// motion loops.
	/// </summary>
	private float fingerTime;
	private cGameUnit unitTarget;
	
	/// <summary>
	/// Target marker effect placed by the coroutine and hidden again by CleanGUI.
	/// </summary>
	private GameObject goTargetGeneric;
	
	private TutorialActionInfo actionInfo;
	
	/// <summary>
	/// Set back to 0 whenever ShowGUIHelp sees a new ORDERACTION item.
	/// </summary>
	private int currentOrderNumber;
	
	/// <summary>
	/// Fire button found on the FIREBLAST path; for AREASHOOTINGACTION items Update reads its
	/// position again every frame, so it must be set before the finger starts.
	/// </summary>
	private UISprite tempWidget;
	
	/// <summary>
	/// Button_Click closes the window only when this is Rage, which is set by Show2 and reset to
	/// Tutorial by Show.
	/// </summary>
	private eMessageType messageType = eMessageType.Tutorial;
	
	/// <summary>
	/// Same text as the GetType override returns.
	/// </summary>
	public static string Name = "vWinTutorialMessage";
	
	void Start()
	{
		// Both tags must exist in the scene, or GetComponent is called on null and Start throws.
		this.camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		this.camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
		
		// The button table and panel are created before SetupButtons resolves the widget
		// references; HideAllButtons runs only after that.
		base.htButtons = new Hashtable();
		base.Panel = this.transform.GetComponent<UIPanel>();
		this.SetupButtons();
		this.HideAllButtons();
	}
	
	private void SetupButtons()
	{
		this.sprSpeech = this.getSprite("sprSpeech");
		// Takes the first UILabel found on sprSpeech or its children as the message text.
		this.lblMessage = this.sprSpeech.GetComponentInChildren<UILabel>();
		this.sprLeader = this.getSprite("sprLeader");
		this.lblContinue = this.getLabel("lblContinue");
		this.sprBackMessage = this.getTexture("sprBackMessage");
		this.sprIconTouch = this.getSprite("sprIconTouch");
		this.sprArrow = this.getSprite("sprArrow");
		// Fetches the speech-back sprites as an array; the code below uses only indices 0 and 1.
		this.sprSpeechBack = this.getSprites(2, 1, 2, "sprSpeechBack");
		
		this.sprBackContinue = this.getSprite("sprBackContinue");
	}
	
	/// <summary>
	/// Shows a free-text message with a leader face chosen by side: ALLIES gets the allied face and
	/// any other side the other one. With show false the bubble parts are hidden and Close runs,
	/// but sprBackContinue is still switched on.
	/// </summary>
	public void Show2(bool show, PlayerSide side, string message = "")
	{
		this.gs = Settings.GAMEWORLD.GAME_Model.gameState;
		
		// Marks this as a Rage message, so the next Button_Click call closes it through
		// Show2(false, ...).
		this.messageType = eMessageType.Rage;
		
		this.sprBackMessage.gameObject.SetActive(show);
		this.sprSpeech.gameObject.SetActive(show);
		this.lblMessage.gameObject.SetActive(show);
		this.sprLeader.gameObject.SetActive(show);
		
		if (show)
		{
			string face = string.Empty;
			if (side == PlayerSide.ALLIES)
			{
				face = "phase_leader_us";
			}
			else
			{
				face = "phase_leader_ger";
			}
			this.sprLeader.spriteName = face;
			
			// FindChild returns null when there is no child of that name, and the .gameObject call
			// would then throw, so the leader sprite needs a sprLeaderShadow child.
			GameObject goLeaderShadow = this.sprLeader.transform.FindChild("sprLeaderShadow").gameObject;
			UISprite shadow = goLeaderShadow.GetComponent<UISprite>();
			shadow.spriteName = face;
			
			this.sprLeader.spriteName = face;
			
			this.sprLeader.GetComponentInChildren<UISprite>().spriteName = face;
		}
		
		if (show)
		{
			this.lblMessage.color = Color.black;
			
			this.lblContinue.gameObject.SetActive(true);
			this.lblContinue.text = "Click here to continue";
			this.lblContinue.color = Color.yellow;
			
			Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S006199143_typewriter_type_02.ToString(), 0);
		}
		
		this.sprSpeechBack[0].gameObject.SetActive(show);
		this.sprSpeechBack[1].gameObject.SetActive(show);
		
		this.sprBackContinue.gameObject.SetActive(true);
		
		if (show)
		{
			this.lblMessage.text = message;
			
			// Stops any running tween and resets the scale to 1 before the punch, so repeated
			// shows do not stack scale changes.
			iTween.Stop(this.sprSpeech.gameObject);
			this.sprSpeech.transform.localScale = new Vector3(1f, 1f, 1f);
			iTween.PunchScale(this.sprSpeech.gameObject, new Vector3(0.6f, 0.6f, 0.6f), 0.55f);
			
			// Turning the component off and on, then calling ResetToBeginning, restarts the reveal
			// from the first character of the new text.
			TypewriterEffect typewriterscript = this.lblMessage.GetComponent<TypewriterEffect>();
			typewriterscript.enabled = false;
			typewriterscript.enabled = true;
			typewriterscript.ResetToBeginning();
		}
		else
		{
			this.Close();
		}
	}
	
	public void Show()
	{
		if (!this.sprSpeech.gameObject.activeSelf)
		{
			
		}
		
		// Returns to tutorial mode, so a click no longer closes the window the way it does after
		// Show2.
		this.messageType = eMessageType.Tutorial;
		
		string spriteName = "julie_small";
		this.sprLeader.spriteName = spriteName;
		
		GameObject goLeaderShadow = this.sprLeader.transform.FindChild("sprLeaderShadow").gameObject;
		UISprite shadow = goLeaderShadow.GetComponent<UISprite>();
		shadow.spriteName = spriteName;
		
		gs = Settings.GAMEWORLD.GAME_Model.gameState;
		
		// The action is read again only when the game state's item reference has changed; if
		// Action is empty, currentTutorialAction keeps its earlier value.
		if (this.currentTutorialItem != this.gs.CurrentTutorialItem)
		{
			this.currentTutorialItem = this.gs.CurrentTutorialItem;
			
			if (this.currentTutorialItem != null)
			{
				if (!string.IsNullOrEmpty(this.currentTutorialItem.Action))
				{
					this.currentTutorialAction = this.currentTutorialItem.GetAction(null);
				}
			}
		}
		
		bool flag = this.currentTutorialItem != null;
		
		this.sprBackMessage.gameObject.SetActive(flag);
		this.sprSpeech.gameObject.SetActive(flag);
		this.lblMessage.gameObject.SetActive(flag);
		this.sprLeader.gameObject.SetActive(flag);
		
		// Only MESSAGE items get black text and "Click here to continue". Every other case gets
		// dark red text (195/255, about 0.76 red) with "Execute action", and that includes no item
		// at all, where the sound still plays before Close.
		bool flag2 = flag && this.currentTutorialItem.Type == TutorialItemType.MESSAGE;
		
		if (flag2)
		{
			this.lblMessage.color = Color.black;
			
			this.lblContinue.gameObject.SetActive(true);
			this.lblContinue.text = "Click here to continue";
			this.lblContinue.color = Color.yellow;
			
			Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S006199143_typewriter_type_02.ToString(), 0);
		}
		else
		{
			this.lblMessage.color = new Color(195f / 255f, 0f / 255f, 0f / 255f);
			
			this.lblContinue.gameObject.SetActive(true);
			this.lblContinue.text = "Execute action";
			this.lblContinue.color = Color.red;
			
			Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.S038898707_typewriter_classic_end_line_be.ToString(), 0);
		}
		
		this.sprSpeechBack[0].gameObject.SetActive(flag);
		this.sprSpeechBack[1].gameObject.SetActive(flag);
		
		this.sprBackContinue.gameObject.SetActive(true);
		
		if (flag)
		{
			// The index must be below Messages.Length here. HandleNextMessage can raise it to
			// Length, so this read stays in range only if the game state then reports another item
			// or null.
			this.lblMessage.text = this.currentTutorialItem.Messages[this.currentTutorialItem.CurrentMessageIndex];
			
			iTween.Stop(this.sprSpeech.gameObject);
			this.sprSpeech.transform.localScale = new Vector3(1f, 1f, 1f);
			iTween.PunchScale(this.sprSpeech.gameObject, new Vector3(0.6f, 0.6f, 0.6f), 0.55f);
			
			TypewriterEffect typewriterscript = this.lblMessage.GetComponent<TypewriterEffect>();
			typewriterscript.enabled = false;
			typewriterscript.enabled = true;
			typewriterscript.ResetToBeginning();
			
			// Camera focus is chosen in order: FocusSquare, then FocusUnit's square, then
			// FocusUnitAndRaiseIt. The last case also uses 0.5 instead of 1.0 as the second
			// argument and starts the raise-and-shake animation when the scenario finds the unit.
			if (this.currentTutorialItem.FocusSquare != null)
			{
				game_world.CIM.cameraScript.scriptCamTest.GotoTarget(this.currentTutorialItem.FocusSquare, 1.0f);
			}
			else if (this.currentTutorialItem.FocusUnit != null)
			{
				game_world.CIM.cameraScript.scriptCamTest.GotoTarget(this.currentTutorialItem.FocusUnit.Square.Position, 1.0f);
			}
			else if (this.currentTutorialItem.FocusUnitAndRaiseIt != null)
			{
				game_world.CIM.cameraScript.scriptCamTest.GotoTarget(this.currentTutorialItem.FocusUnitAndRaiseIt.Square.Position, 0.5f);
				cGameUnit guRaise = Settings.GAMEWORLD.CIM.game_world.GAME_Scenario.GetUnitByUnitInBothArmies(this.currentTutorialItem.FocusUnitAndRaiseIt);
				if (guRaise != null) guRaise.AnimateRaiseAndShakeLongerForTutorial();
			}
		}
		else
		{
			this.Close();
		}
	}
	
	
	// Override.
    public override void ShowAllButtons()
    {
		base.ShowAllButtons();
    }
    
    //Override.
	public override void Button_Click()
	{
		// Reacts only to the UIButton on the message background. A MESSAGE item whose reveal has
		// finished moves on to the next message; any other case, including every non-MESSAGE item,
		// only completes the reveal.
		if (this.currentTutorialItem != null)
		{
			if (UIButton.current == this.sprBackMessage.GetComponent<UIButton>())
			{
				if (this.currentTutorialItem.Type == TutorialItemType.MESSAGE && !this.lblMessage.GetComponent<TypewriterEffect>().isActive)
				{
					this.HandleNextMessage();
				} 
				else
				{
					this.lblMessage.GetComponent<TypewriterEffect>().Finish();
				}
			}
		}
		
		// In Rage mode any click closes the window, whichever button was pressed.
		if (this.messageType == eMessageType.Rage)
			this.Show2(false, PlayerSide.ALLIES, string.Empty);
	}
	

	public void HandleNextMessage()
	{
		if (this.currentTutorialItem == null)
		{
			return;
		}
		// Example: with three messages and index 2, the index becomes 3, which equals Length, so
		// the item is marked IsReached.
		this.currentTutorialItem.CurrentMessageIndex++;
				
		if (this.currentTutorialItem.CurrentMessageIndex >= this.currentTutorialItem.Messages.Length)
		{
			this.currentTutorialItem.IsReached = true;
		}
		
		// Show reads the game state again and may replace currentTutorialItem, so the GUI action
		// below comes from the item that is current after that call.
		this.Show();
		
		if (currentTutorialItem != null && !string.IsNullOrEmpty(this.currentTutorialItem.Action))
		{
			currentTutorialActionGUI = this.currentTutorialItem.GetAction(null);
		} 
		else
		{
			currentTutorialActionGUI = null;
		}
		
		ShowGUIHelp();
		
	}
	
	/// <summary>
	/// Works out whether the current guidance is finished, clears stale guidance, then draws the
	/// line-of-sight helper and the finger or arrow hint for the current GUI action or final
	/// button, and ends with ManageProceedButton.
	/// </summary>
	public void ShowGUIHelp()
	{
		bool numberIncreased=false;
		bool completeAction=false;
		
		
		if (currentTutorialItem==null)
		{
			completeAction = true;
		}
		else
		{
			// When the item is the same as last time, guidance counts as complete once the last
			// message is showing: with three messages, index 2 makes completeAction true. A
			// different item sets numberIncreased instead.
			if (this.lastTutorialItem == currentTutorialItem)
			{
				completeAction = (this.currentTutorialItem.CurrentMessageIndex == this.currentTutorialItem.Messages.Length-1);
			}
			else
			{
				numberIncreased = true;
			}
			
			lastTutorialItem = currentTutorialItem;

				if (currentTutorialItem.Type == TutorialItemType.ORDERACTION)
				{
					
					if (numberIncreased)
					{
						currentOrderNumber = 0;
					}
				}
			
		}
		
		// The GUI is cleaned when guidance is complete, when there is any GUI action (its guidance
		// is redrawn below), or when the action became null after a non-null one. It is kept only
		// when both actions are null and guidance is not complete.
		if (completeAction)
		{
			CleanGUI();
		}
		else if (currentTutorialActionGUI!=null)
		{
			CleanGUI();
		}
		else if (currentTutorialActionGUI != lastcurrentTutorialActionGUI)
		{
			CleanGUI();
		}
		
		if (currentTutorialItem != null)
		{
			if (currentTutorialItem.FocusPoint != null)
			{
				MapSquare sq = Settings.GAMEWORLD.GAME_Model.gameState.GetMapSquareAt(currentTutorialItem.FocusPoint);
				Settings.GAMEWORLD.CIM.cameraScript.scriptCamTest.GotoTarget(sq.GetPosition(),0.4f);
			}
		}
		
		// Runs only when the item names both a shooting unit and a target unit.
		if ((currentTutorialItem!=null)&&(currentTutorialItem.Mirino_Unit1!=null)&&(currentTutorialItem.Mirino_Unit2!=null))
		{
			// Line of sight from Mirino_Unit1 to Mirino_Unit2, with a limited range of 7 and a
			// penalty distance of 7.
			LOSChecker los_checker = new LOSChecker()
						{
							Target = currentTutorialItem.Mirino_Unit2,
							TargetSquare = currentTutorialItem.Mirino_Unit2.Square,
							Watcher = currentTutorialItem.Mirino_Unit1,
							LimitedRange = 7,
							DistanceForPenalty = 7
						};
			bool hasLOS = los_checker.CheckLOS();
							
			MapSquare ms = null;
			Vector3 posclosestSmoke;
            GameObject aol = Settings.GAMEWORLD.CIM.EffectsManager.GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_BLOCKLOS)[0];
			
			// With no line of sight, the blocking effect is placed at the last square the checker
			// examined, raised to y 2.5; otherwise it is hidden.
			if (!hasLOS && (los_checker.LastCheckedSquare!=null))
			{
				ms = los_checker.LastCheckedSquare;
									
				posclosestSmoke = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(ms.Position.Micro_y,ms.Position.Micro_x); 
				posclosestSmoke.y = 2.5f; 
            	aol.transform.position = posclosestSmoke;
            	aol.gameObject.SetActive(true);
			}
			else
			{
				aol.gameObject.SetActive(false);
			}
			
			Vector3 posTarget;
			Vector3 posshootingUnit; 
			MapSquare msCurrent = null;
			
			// The checker is never null at this point; the watcher square falls back to the
			// shooting unit's own square when the checker did not set one.
			if ((los_checker!=null)&&(los_checker.WatcherSquare!=null)) 
				msCurrent = los_checker.WatcherSquare;
			else
				msCurrent = currentTutorialItem.Mirino_Unit1.Square;
			
			posTarget = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(currentTutorialItem.Mirino_Unit2.Square.Position.Micro_y, currentTutorialItem.Mirino_Unit2.Square.Position.Micro_x); 
			posshootingUnit = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(msCurrent.Position.Micro_y, msCurrent.Position.Micro_x); 
			Vector3 posOrigin = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(msCurrent.Position.Micro_y, msCurrent.Position.Micro_x); 
            // The drawn line stops at the last checked square when there is one, and otherwise
            // reaches the target.
            Vector3 posstopLOS = (los_checker.LastCheckedSquare != null) ? Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(los_checker.LastCheckedSquare.Position.Micro_y, los_checker.LastCheckedSquare.Position.Micro_x) : posTarget; 
			Vector3 targetDir = posTarget - posOrigin;
            // Vector3.Angle gives an unsigned 0–180 angle from +z. Negating it when the target is
            // on the +x side, then adding 90, turns it into a direction in the x-z plane. Example:
            // target along +x gives 90, then -90, then 0, so the direction is (cos 0, 0, sin 0) =
            // (1, 0, 0). Target along -x gives 90, then 180, so the direction is (-1, 0, 0).
            float angle = Vector3.Angle(targetDir, new Vector3(0,0,1));
			
			cGameUnit gu = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(currentTutorialItem.Mirino_Unit1);
			Vector3 relTg = gu.gameObject.transform.InverseTransformPoint(posOrigin);
			
			if (posTarget.x >= posOrigin.x) angle = -angle;
			
			float distance = Vector3.Distance(posOrigin, posstopLOS);
			
			angle += 90.0f;
			
			// The sight end point lies along the target direction but only as far as where line of
			// sight stops, drawn at height 2.0.
			Vector3 newTarget = posOrigin + new Vector3(Mathf.Cos((Mathf.PI/180.0f) * angle), 0.0f, Mathf.Sin((Mathf.PI/180.0f) * angle)) * distance;
			newTarget.y = 2.0f;
			
            eFireTargetResult result = eFireTargetResult.NO_LOS;
			
            if (hasLOS)
            {
				result = eFireTargetResult.VALID;
            }
            else
            {
            	result = eFireTargetResult.NO_LOS;
            }
            
            //draw Mirino
        	Settings.GAMEWORLD.CIM.EffectsManager.DrawMirino(posshootingUnit, newTarget, posshootingUnit, posTarget, result, true, 0, eArrowType.Arrow, true);
		}
		else
		{
        	// Without both units, the arrows and the blocking effect are hidden.
        	Settings.GAMEWORLD.CIM.EffectsManager.HideArrows();
			Settings.GAMEWORLD.CIM.EffectsManager.HideAll(eEffectTypes.MAP_AREAOUTSIDE_BLOCKLOS);
		}
		
		// Finger guidance runs only while an action exists and the item's messages are not done.
		// Both windows are fetched on every call because the branches below and the coroutine use
		// them.
		if (currentTutorialActionGUI != null && !completeAction)
		{
			Unit unit=null;
			cGameUnit gu=null;
			MapSquare target=null;
			
			
			winFireButtons = (vWinFireButtons)game_world.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
			winOrders = (vWinOrders)game_world.CIM.NguiWindowsManager.GetWindow(vWinOrders.Name);
			
			if (currentTutorialActionGUI is OrderAction)
			{
				OrderAction oa = (OrderAction)currentTutorialActionGUI;
				Vector3 posWidget;

				// The position fetched here is ignored: the coroutine's ORDER branch computes its
				// own position from the message index.
				posWidget = winOrders.GetPositionForOrderButton(0,1);
				
				unit = oa.Orders[0];
				
				gu = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(unit);
				
				StartCoroutine(routine_setSpritePosition_Late(eTutorialActionType.ORDER, posWidget, posWidget, gu, null));
				
				actionInfo = new TutorialActionInfo(eTutorialActionType.ORDER, currentTutorialActionGUI.Id, "ORDER");
			}
			else if (currentTutorialActionGUI is MovementAction)
			{
				MovementAction ai = (MovementAction)currentTutorialActionGUI;

				unit = ai.MovingUnit;
				gu = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(unit);
				target = ai.Destination;
				
				Vector3 posEnd = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(target.Position.Micro_y, target.Position.Micro_x);
				
				// On the item's direction-choosing message, infantry and any other non-vehicle
				// unit get a tap on the square one step back from the destination along
				// DirectionAfter. Example: destination (5,5) with delta (0,1) gives (5,4). Every
				// other case gets a drag from the unit to the destination.
				if (this.currentTutorialItem.idxChooseDirection>0)
				{
					if ((gu.unit.UnitType != UnitType.VEHICLE)&&(this.currentTutorialItem.CurrentMessageIndex == this.currentTutorialItem.idxChooseDirection))
					{
						MapPoint mp = ai.Destination.Position - ai.DirectionAfter.Delta;
						target = this.gs.GetMapSquareAt(mp);
						posEnd = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(target.Position.Micro_y, target.Position.Micro_x);
						
						StartCoroutine(routine_setSpritePosition_Late(eTutorialActionType.TOUCHHERE, posEnd, posEnd, gu, null));
					}
					else
					{
						StartCoroutine(routine_setSpritePosition_Late(eTutorialActionType.MOVE, gu.transform.position, posEnd, gu, null));
					}
				}
				else
				{
					StartCoroutine(routine_setSpritePosition_Late(eTutorialActionType.MOVE, gu.transform.position, posEnd, gu, null));
				}
				
				actionInfo = new TutorialActionInfo(eTutorialActionType.MOVE, currentTutorialActionGUI.Id, "MOVEMENT");
			}
			else if (currentTutorialActionGUI is AreaShootingAction)
			{
				AreaShootingAction asai = (AreaShootingAction)currentTutorialActionGUI;
				unit = asai.Shooter;
				gu = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(unit);
				Vector3 posEnd= Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Intersection(asai.ActualBlastArea.LeftCorner.Micro_y,asai.ActualBlastArea.LeftCorner.Micro_x);

				// Only on the first message, and only when the active state's runtime type name
				// matches BASICGAMESTATEACTIVE, the tutorial preselects the shooter and weapon and
				// sets the fire buttons to match.
				if (this.currentTutorialItem.CurrentMessageIndex==0) 
				{
					if (Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState.GetType().ToString().ToUpper() == "BASICGAMESTATEACTIVE")
					{
						BasicGameStateActive gsa = Settings.GAMEWORLD.CIM.GameStateBasic.S_BasicGameStateActive;
						eAbilities abilityCur = eAbilities.normalfire;
						
						gsa.SelectUnit(gu.gameObject,false);
						gsa.SelectWeapon(asai.Weapon,abilityCur);
						
						//change buttons
						cGameUnit shooter = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(asai.Shooter);
						winFireButtons.Setup_HUMAN(shooter,null,eWinFireStatus.UnitSelected,null,asai.Weapon, abilityCur);
					}
				}
				
				eAbilities ability = eAbilities.normalfire;
				
				// The finger drags from the fire button toward the blast area, aimed at the world
				// position of its left corner intersection.
				StartCoroutine(routine_setSpritePosition_Late(eTutorialActionType.FIREBLAST, gu.transform.position, posEnd, gu, asai.Weapon, ability));
			}
			else if (currentTutorialActionGUI is ShootingAction)
			{
				ShootingAction sai = (ShootingAction)currentTutorialActionGUI;
				// Here gu is the target unit, so the FIRE branch of the coroutine points the
				// finger and marker at the target and moves the camera there.
				unit = sai.Target;
				gu = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(unit);
				target = sai.target.Square;
				Vector3 posEnd = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(target.Position.Micro_y,target.Position.Micro_x); 
				
				
				if (this.currentTutorialItem.CurrentMessageIndex==0) 
				{
					if (Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState.GetType().ToString().ToUpper() == "BASICGAMESTATEACTIVE")
					{
						// Unlike the area-shooting branch, this uses the current state object and
						// does not select the unit first.
						BasicGameStateActive gsa = (BasicGameStateActive)Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState;
						eAbilities abilityCur = eAbilities.normalfire;
						
						// Suppressive fire changes which fire button is shown here and which one
						// the finger starts from below.
						if (sai.IsSuppressiveFire)
						{
							abilityCur = eAbilities.suppressfire;
						}
						
						gsa.SelectWeapon(sai.Weapon,abilityCur);
						
						//change buttons
						cGameUnit shooter = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(sai.Shooter);
						winFireButtons.Setup_HUMAN(shooter,null,eWinFireStatus.UnitSelected,null,sai.Weapon, abilityCur);
					}
				}
				
				eAbilities ability = eAbilities.normalfire;

				if (sai.IsSuppressiveFire)
				{
					ability = eAbilities.suppressfire;
				}
				
				// Zero positions are passed because the FIRE branch computes the start from the
				// fire button and the end from gu.
				StartCoroutine(routine_setSpritePosition_Late(eTutorialActionType.FIRE, Vector3.zero, Vector3.zero, gu, sai.Weapon, ability));
			}
			else if (currentTutorialActionGUI is EndTurnAction)
			{
				actionInfo = new TutorialActionInfo(eTutorialActionType.ENDOFTURN, currentTutorialActionGUI.Id, "ENDOFTURN");
				
				// End of turn is guided with the bouncing arrow over the right box's back button
				// instead of the finger.
				vBoxRight boxRight = (vBoxRight)game_world.CIM.NguiWindowsManager.WinBoxRight;
				UISprite handsSprite = boxRight.btn_BACK;
				
				ShowButtonArrow(handsSprite);
			}

			// Recorded so that the next call can tell whether the action changed and needs
			// cleaning.
			lastcurrentTutorialActionGUI = currentTutorialActionGUI;
		}
		else if ((currentTutorialItem!=null)&&(currentTutorialItem.FinalButton!=null)&&(currentTutorialItem.FinalButton.Length>0))
		{
			bool found = false;
			UISprite b = null;
			// Only ORDER_PROCEED and ACTIVATION_PROCEED get an arrow; any other FinalButton value
			// leaves b null and shows nothing.
			if (currentTutorialItem.FinalButton == "ORDER_PROCEED")
			{
				winOrders = (vWinOrders)game_world.CIM.NguiWindowsManager.GetWindow(vWinOrders.Name);
				UIButton btnProceed = winOrders.btnProceed;
				b = btnProceed.gameObject.GetComponent<UISprite>();
				found = true;
			}
			else if (currentTutorialItem.FinalButton == "ACTIVATION_PROCEED")
			{
				vBoxRight boxRight = (vBoxRight)game_world.CIM.NguiWindowsManager.WinBoxRight;
				b = boxRight.btn_BACK;
				found = true;
			}
			
			if (b != null)
			{
				ShowButtonArrow(b);
			}
		}
		
		ManageProceedButton();
	}
	
	/// <summary>
	/// Puts the arrow at the widget's local position and bounces it down onto a point 20 units
	/// above it. The start point is a further 80 units above, scaled by screen height against 768.
	/// Example: a height of 1536 gives 160, so the tween runs from y+180 to y+20.
	/// </summary>
	private void ShowButtonArrow(UISprite w)
	{
		Vector3 posirot = w.transform.localPosition;
		
		this.sprArrow.gameObject.SetActive(true);
		this.sprArrow.transform.localPosition = posirot;
		float neg = 30f * Screen.height / 768f;
		
		posirot.y += 20f;
		
		Vector3 posOrigen = posirot;
		neg = 80f * Screen.height / 768f;
		posOrigen.y += neg;
		
		TweenPosition tp = this.sprArrow.GetComponent<TweenPosition>();
		tp.from = posOrigen;
		tp.to = posirot;
		
		tp.ResetToBeginning();
		tp.Play();
	}
	
	/// <summary>
	/// Hides the marker, finger and arrow and stops the finger animation. Incrementing guiStep also
	/// cancels any coroutine that is still in its one-second wait.
	/// </summary>
	private void CleanGUI()
	{
		if (goTargetGeneric!=null)
		{
			goTargetGeneric.gameObject.SetActive(false);
		}
		
		this.guiStep++;
		this.UpdateFingerPosition = false;
		this.sprIconTouch.gameObject.SetActive(false);
		this.sprArrow.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Waits one second and then, if no CleanGUI call happened in between, sets the finger
	/// endpoints, target position, marker and scale-tween speed for the given action type. Update
	/// then does the per-frame movement.
	/// </summary>
	IEnumerator routine_setSpritePosition_Late(eTutorialActionType at, Vector3 startPos, Vector3 endPos, cGameUnit gu, UnitWeapon w, eAbilities fireAbility=eAbilities.normalfire)
	{
		int step = this.guiStep;
		//Loose the first time due to  LoopClamped.
		yield return new WaitForSeconds (1.0f);
		
		if (step != this.guiStep)
		{
			yield break;
		}

		if (at == eTutorialActionType.ORDER)
		{
			{
				
				// Order guidance starts from the second message: message 1 maps to order 0, and so
				// on.
				if (currentTutorialItem.CurrentMessageIndex > 0)
				{
					
					
					Vector3 posUnit = camera2D.WorldToScreenPoint(gu.transform.position);
					Vector3 posFinger = camera3D.WorldToScreenPoint(gu.transform.position);
					Vector3 v = camera2D.ScreenToWorldPoint(posFinger);
					
					v.z = 0;
					
					this.UpdateFingerPosition = true;
					this.sprIconTouch.gameObject.SetActive(true);
					
					Unit unitOrder=null;
					gu = null;
					
					OrderAction oa = (OrderAction)currentTutorialActionGUI;
					
					int orderNum = currentTutorialItem.CurrentMessageIndex-1;
					int totOrders = oa.Orders.Length;
					
					Debug.Log("ORDERS: " + orderNum + "/" + totOrders);
					
					// Clamps to the last order. Example: three orders at message index 5 give 4,
					// which becomes 2.
					if (orderNum >= totOrders)
					{
						orderNum = totOrders-1;
					}
						
					unitOrder = oa.Orders[orderNum];
						
					gu = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(unitOrder);
						
					Vector3 posWidget = this.winOrders.GetPositionForOrderButton(orderNum,totOrders);
					fingerPosStart = posWidget;
					// This end point comes from the unit passed in, but Update recomputes
					// fingerPosEnd every frame from fingerTargetPos for ORDERACTION items.
					fingerPosEnd = v;
					this.fingerTargetPos = gu.transform.position;
					this.fingerTime = 0f;
					this.unitTarget = gu;
					this.goTargetGeneric = game_world.CIM.EffectsManager.GetEffects(1, eEffectTypes.Panel_TARGET_GENERIC)[0];
					this.goTargetGeneric.gameObject.SetActive(true);
					this.goTargetGeneric.gameObject.transform.position = gu.transform.position;
					TweenScale ts = this.sprIconTouch.gameObject.GetComponent<TweenScale>();
					ts.duration = 1.0f;
				}
			}
		}
		else if (at == eTutorialActionType.MOVE)
		{
			this.UpdateFingerPosition = true;
			this.sprIconTouch.gameObject.SetActive(true);
			
			// Start and end are world map positions; Update's last branch projects both into UI
			// space every frame.
			fingerPosStart = startPos;
			fingerPosEnd = endPos;
			
			this.fingerTargetPos = gu.transform.position;
			this.fingerTime = 0f;
			this.unitTarget = gu;
			this.goTargetGeneric = game_world.CIM.EffectsManager.GetEffects(1, eEffectTypes.Panel_TARGET_GENERIC)[0];
			this.goTargetGeneric.gameObject.SetActive(true);
			
			this.goTargetGeneric.gameObject.transform.position = endPos;
			TweenScale ts = this.sprIconTouch.gameObject.GetComponent<TweenScale>();
			ts.duration = 1.0f;
		}
		else if (at == eTutorialActionType.TOUCHHERE)
		{
			this.UpdateFingerPosition = true;
			this.sprIconTouch.gameObject.SetActive(true);
			
			// Start and end are the same point, so the finger stays still and taps; the shorter
			// 0.25 s scale tween makes the tap quicker.
			fingerPosStart = endPos;
			fingerPosEnd = endPos;
			
			this.fingerTargetPos = gu.transform.position;
			this.fingerTime = 0f;
			this.unitTarget = gu;
			this.goTargetGeneric = game_world.CIM.EffectsManager.GetEffects(1, eEffectTypes.Panel_TARGET_GENERIC)[0];
			this.goTargetGeneric.gameObject.SetActive(true);
			
			this.goTargetGeneric.gameObject.transform.position = endPos;
			TweenScale ts = this.sprIconTouch.gameObject.GetComponent<TweenScale>();
			ts.duration = 0.25f;
		}
		else if (at == eTutorialActionType.FIRE)
		{
			Vector3 posUnit = camera2D.WorldToScreenPoint(gu.transform.position);
			Vector3 posFinger = camera3D.WorldToScreenPoint(posUnit);
			Vector3 v = camera2D.ScreenToWorldPoint(posFinger);
			v.z = 0;
			
			this.UpdateFingerPosition = true;
			this.sprIconTouch.gameObject.SetActive(true);
			
			UISprite s;
      
			// The finger starts from the fire button for this weapon and ability, converted into
			// the 2D camera's world space.
			s = winFireButtons.GetFireButton(w,fireAbility);
			Vector3 posWidget = camera2D.WorldToScreenPoint(s.transform.position);
			posWidget = camera2D.ScreenToWorldPoint(posWidget);
			
			fingerPosStart = posWidget;
			fingerPosEnd = v;
			this.fingerTargetPos = gu.transform.position;
			this.fingerTime = 0f;
			this.unitTarget = gu;
			this.goTargetGeneric = game_world.CIM.EffectsManager.GetEffects(1, eEffectTypes.Panel_TARGET_GENERIC)[0];
			this.goTargetGeneric.gameObject.SetActive(true);
			this.goTargetGeneric.gameObject.transform.position = gu.transform.position;
			TweenScale ts = this.sprIconTouch.gameObject.GetComponent<TweenScale>();
			ts.duration = 1.0f;
			
			gu.MoveCameraHere();
		}
		else if (at == eTutorialActionType.FIREBLAST)
		{
			// The finger end is the shooter's position projected into UI space with z cleared;
			// Update then aims at the blast corner through fingerTargetPos.
			Vector3 posFinger = camera3D.WorldToScreenPoint(startPos);
			Vector3 v = camera2D.ScreenToWorldPoint(posFinger);
			v.z = 0;
			
			this.UpdateFingerPosition = true;
			this.sprIconTouch.gameObject.SetActive(true);
			
			// Stored so that Update can follow the button if it moves while the animation runs.
			tempWidget = winFireButtons.GetFireButton(w,fireAbility);
			Vector3 pos = tempWidget.gameObject.transform.position;
			Vector3 posWidget = camera2D.WorldToScreenPoint(pos);
			posWidget = camera2D.ScreenToWorldPoint(posWidget);
			
			fingerPosStart = posWidget;
			fingerPosEnd = v;
			this.fingerTargetPos = endPos;
			this.fingerTime = 0f;
			this.unitTarget = gu;
			this.goTargetGeneric = game_world.CIM.EffectsManager.GetEffects(1, eEffectTypes.Panel_TARGET_GENERIC)[0];
			this.goTargetGeneric.gameObject.SetActive(true);
			
			this.goTargetGeneric.gameObject.transform.position = endPos;
			TweenScale ts = this.sprIconTouch.gameObject.GetComponent<TweenScale>();
			ts.duration = 1.0f;
			
			gu.MoveCameraHere();
		}
	}

	/// <summary>
	/// Closes the fire buttons, fire box and dice camera windows unless the item is one of the
	/// shooting types or the GUI action is an assault. The back button is shown only for ENDTURN
	/// items or an ACTIVATION_PROCEED final button.
	/// </summary>
	private void ManageProceedButton()
	{
		if (currentTutorialItem!=null)
		{
			bool isAssault = currentTutorialActionGUI is AssaultAction;
			if (currentTutorialItem.Type != TutorialItemType.AREASHOOTINGACTION && currentTutorialItem.Type != TutorialItemType.SHOOTINGACTION && !isAssault)
			{
				winFireButtons = (vWinFireButtons)game_world.CIM.NguiWindowsManager.GetWindow(vWinFireButtons.Name);
				winFireButtons.Close();
				vWinFireBox wfb = (vWinFireBox)game_world.CIM.NguiWindowsManager.GetWindow(vWinFireBox.Name);
				wfb.Close();
				vWinDiceCamera dc = (vWinDiceCamera)game_world.CIM.NguiWindowsManager.GetWindow(vWinDiceCamera.Name);
				dc.Close();
			}
		}
		
		if ((currentTutorialItem!=null)&&((currentTutorialItem.Type == TutorialItemType.ENDTURN)||(currentTutorialItem.FinalButton == "ACTIVATION_PROCEED")))
		{
			Settings.GAMEWORLD.CIM.NguiWindowsManager.WinBoxRight.btn_BACK.gameObject.SetActive(true);
		}
		else
		{
			Settings.GAMEWORLD.CIM.NguiWindowsManager.WinBoxRight.btn_BACK.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Gives the same result as SetActive(show): the label is activated only if it is inactive and
	/// is always deactivated on false.
	/// </summary>
	public void ShowLabelContinue(bool show)
	{
		if ((show) && (this.lblContinue.gameObject.activeSelf == false))
		{
			this.lblContinue.gameObject.SetActive(show);
		}
		else if (show == false)
		{
			this.lblContinue.gameObject.SetActive(show);
		}
	}
	public void Close()
	{
		this.HideAllButtons();
	}

	void Update()
	{
		// Moves the finger icon once per frame along a looping lerp; Vector3.Lerp clamps t to 1,
		// so the finger waits at the end until fingerTime resets.
		if (this.UpdateFingerPosition)
		{
			// For shooting items the animation stops from message 1 on; the current frame still
			// finishes moving the finger.
			if (this.currentTutorialItem.Type == TutorialItemType.AREASHOOTINGACTION ||this.currentTutorialItem.Type == TutorialItemType.SHOOTINGACTION)
			{
				if (this.currentTutorialItem.CurrentMessageIndex==1)
				{
					UpdateFingerPosition = false;
				}
			}
			
			this.fingerTime += Time.deltaTime;
			
			if (currentTutorialItem.Type == TutorialItemType.AREASHOOTINGACTION)
			{
				Vector3 posWidget = tempWidget.gameObject.transform.position;
				
				posWidget = camera2D.WorldToScreenPoint(posWidget);
				posWidget = camera2D.ScreenToWorldPoint(posWidget);
				
				fingerPosStart = posWidget;
				float dist = Vector3.Distance(this.fingerPosStart, this.fingerPosEnd);
				
				// The cycle length is 1.5 seconds per unit of 2D distance, measured before the end
				// is updated. Example: a distance of 0.4 gives a 0.6 s cycle.
				float msp = dist * 1.5f;
			
				// The end point follows the target's current screen position, so the finger keeps
				// aiming correctly while the camera moves.
				Vector3 posc = camera3D.WorldToScreenPoint(this.fingerTargetPos);
				Vector3 posFinger = camera2D.ScreenToWorldPoint(posc);
				posFinger.z = 0;
				
				fingerPosEnd = posFinger;
				
				Vector3 vp = Vector3.Lerp(this.fingerPosStart, this.fingerPosEnd, this.fingerTime / msp);
				this.sprIconTouch.transform.position = vp;

				
				if (this.fingerTime > msp)
				{
					Debug.Log("PDIST " + dist);
					this.fingerTime = 0f;
				}
			}
			else if (this.currentTutorialItem.Type == TutorialItemType.SHOOTINGACTION||this.currentTutorialItem.Type == TutorialItemType.ORDERACTION)
			{
				float dist = Vector3.Distance(this.fingerPosStart, this.fingerPosEnd);
				
				float msp = dist * 1.5f;
			
				Vector3 posc = camera3D.WorldToScreenPoint(this.fingerTargetPos);
				Vector3 posFinger = camera2D.ScreenToWorldPoint(posc);
				posFinger.z = 0;
				
				fingerPosEnd = posFinger;
				
				Vector3 vp = Vector3.Lerp(this.fingerPosStart, this.fingerPosEnd, this.fingerTime / msp);
				this.sprIconTouch.transform.position = vp;
				if (this.fingerTime > msp)
				{
					Debug.Log("PDIST " + dist);
					this.fingerTime = 0f;
				}
			}
			else
			{
				// Endpoints here are world positions, projected every frame, and the cycle lasts
				// the world distance divided by 40: a distance of 20 gives 0.5 s. For TOUCHHERE
				// the distance is 0, so fingerTime/f is infinite, Lerp clamps to the end point and
				// fingerTime resets every frame.
				float dist = Vector3.Distance(this.fingerPosStart, this.fingerPosEnd);
				float f = dist / 40.0f;
				
				Vector3 fingerPosStart2 = camera3D.WorldToScreenPoint(this.fingerPosStart);
				
				Vector3 v1 = camera2D.ScreenToWorldPoint(fingerPosStart2);
				v1.z = 0;
				
				Vector3 fingerPosEnd2 = camera3D.WorldToScreenPoint(this.fingerPosEnd);
				Vector3 v2 = camera2D.ScreenToWorldPoint(fingerPosEnd2);
				v2.z = 0;
				
				Vector3 vp = Vector3.Lerp(v1, v2, this.fingerTime / f);
				this.sprIconTouch.transform.position = vp;
				if (this.fingerTime > f)
				{
					Debug.Log("PDIST " + dist);
					
					this.fingerTime = 0f;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the window's name as a string, the same text as Name.
	/// </summary>
	public override string GetType()
	{
		return "vWinTutorialMessage";
	}
}
