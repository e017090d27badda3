/*
 * Runs an NGUI window that shows one fire or assault exchange between two units and lets the
 * player roll the die. Start caches the cameras and panel and looks up every widget by name.
 * SetupFire or SetupAssault then stores the units and action, sets combatType and calls
 * SetupWindow, which fills the labels and textures and calls DisplayBarra before the window slides
 * in. Button_Click matches the current game FSM state's type name and the clicked object's name,
 * then either starts the RollDice coroutine or tells the state to cancel. RollDice moves the panel
 * off screen and hands the action back to the state. ShowResult_FIRE and ShowResult_ASSAULT fill
 * the result slots, and Close slides the whole window away; every Setup call must come after
 * Start, because it uses the cached widgets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


//For linq

// For LINQ with Lists
using System.Linq;



//PARSE
using Parse;



public class vWinFireBoxBarra : vNguiWindow
{

		public static	string					Name = "vWinFireBoxBarra";
		
		
		
		
		private UnityEngine.Camera				camera3D;
		/// <summary>
		/// All screen-to-world conversions for the slide and bounce tweens go through this camera,
		/// so offsets are given in screen pixels.
		/// </summary>
		private UnityEngine.Camera				camera2D;

		private cGameUnit attacker;
		private cGameUnit defender;
		
		private ShootingAction shootingAction;
		private AssaultAction assaultAction;
		
		/// <summary>
		/// Chooses between the probability bar and the coloured dice faces in DisplayBarra, and
		/// picks which state call RollDice makes.
		/// </summary>
		private eCombatType combatType;
		
		private UILabel						lblBarraTitle;
		private UILabel						lblBarraVS;
		private UILabel 					lblBarraAtt;
		private UILabel				  	 	lblBarraDef;



		private UITexture						TextureBarra;
		private UITexture						TextureBarraAtt;
		private UITexture						TextureBarraAtt_Turret;
		private UITexture						TextureBarraDef;
		private UITexture						TextureBarraDef_Turret;
		
		private UITexture						TextureBarra_UNIT_FIREMODS_ATT;
		private UITexture						TextureBarra_UNIT_FIREMODS_DEF;
		
		private UITexture						TexureBarraDice;

		/// <summary>
		/// One sprite per die face; DisplayBarra names each one by its 1-based face number.
		/// </summary>
		private UISprite[]						SpriteRes;

		/// <summary>
		/// The result arrays share slots: slot 0 holds the fire result or the assault winner, and
		/// slot 1 holds the assault hit or miss.
		/// </summary>
		private UITexture[]						TextureBarraResult;
		private UILabel[]						lblBarraResult;
		private UISprite[]						SpriteDamageMarker;

		private UISprite[]						SpriteDamageMarkerBase;

		private UIPanel							Panel_Result;

		private UISprite						ProgressBar;
		
		private UISprite						btn_Cancel;

		private string							fireUsedDescription;

		private UISprite						btnOK;

		private int						totAttack;

		private int						totDefense;

		
		/// <summary>
		/// When true, SetupWindow hides the cancel button, and in the player fire state a roll
		/// click is ignored.
		/// </summary>
		private bool isAI;

		/// <summary>
		/// Guards RollDice against a second click during its delay; only the Setup methods clear
		/// it.
		/// </summary>
		private bool isRolling;

		/// <summary>
		/// Set to true as the last step of each Setup method.
		/// </summary>
		public bool setupOK;
		
		/// <summary>
		/// htButtons and Panel are inherited from vNguiWindow; Panel_Result is looked up under
		/// Panel, so Panel must be assigned first.
		/// </summary>
		void Start ()
		{
				
				camera3D = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<UnityEngine.Camera> ();
				camera2D = GameObject.FindGameObjectWithTag ("CAMERA2D").GetComponent<UnityEngine.Camera> ();

				htButtons = new Hashtable ();
				
				Panel = transform.GetComponent<UIPanel> ();
				
				Panel_Result = Panel.transform.FindChild ("Panel_Result").GetComponent<UIPanel> ();
				
				SetupAll ();
				
				HideAllButtons ();
		}

		
		/// <summary>
		/// Every widget is found by object name, so renaming one in the scene breaks these lookups;
		/// btnOK is the object named btnRollDice, which Button_Click also matches by name.
		/// </summary>
		void SetupAll ()
		{
				
				lblBarraTitle = this.getLabel ("lblBarraTitle");
		  		
		  		lblBarraVS = this.getLabel ("lblBarraVS");
		  		
				lblBarraAtt = this.getLabel ("lblBarraAtt");
				
				lblBarraDef = this.getLabel ("lblBarraDef");



				TextureBarra = this.getTexture ("TextureBarra");
				
				TextureBarraAtt = this.getTexture ("TextureBarraAtt");

				TextureBarraAtt_Turret = this.getTexture ("TextureBarraAtt_Turret");
				
				TextureBarraDef = this.getTexture ("TextureBarraDef");
				
				TextureBarraDef_Turret = this.getTexture ("TextureBarraDef_Turret");

				
				TextureBarra_UNIT_FIREMODS_ATT = this.getTexture ("TextureBarra_UNIT_FIREMODS_ATT");
				
				TextureBarra_UNIT_FIREMODS_DEF = this.getTexture ("TextureBarra_UNIT_FIREMODS_DEF");
				
				TexureBarraDice = this.getTexture ("TextureBarraDice");
				
				// SpriteRes is indexed over its whole length, while the result arrays are indexed
				// at 0 and 1, so each lookup must return at least those entries.
				SpriteRes = this.getSprites (6, 1, 6, "SpriteRes");
				
				TextureBarraResult = this.getTextures (2, 1, 2, "TextureBarraResult", this.Panel_Result);

				lblBarraResult = this.getLabels (2, 1, 2, "lblBarraResult", this.Panel_Result);
				
				SpriteDamageMarker = this.getSprites (2, 1, 2, "SpriteDamageMarker", this.Panel_Result);

				SpriteDamageMarkerBase = this.getSprites (2, 1, 2, "SpriteDamageMarkerBase", this.Panel_Result);

				ProgressBar = this.getSprite ("ProgressBar");
				
				btnOK = this.getSprite ("btnRollDice");
				
				btn_Cancel = this.getSprite ("btn_Cancel");
		}
		
		public void SetupAssault (cGameUnit _attacker, cGameUnit _defender, AssaultAction aa)
		{
				// Shorthand for a player-driven assault with isAI false.
				SetupAssault (_attacker, _defender, aa, false);
		}
		
		public void SetupAssault (cGameUnit _attacker, cGameUnit _defender, AssaultAction aa, bool _isAI)
		{
				
				// combatType and assaultAction must be set before SetupWindow, because
				// DisplayBarra reads both.
				combatType = eCombatType.ASSAULT;
				
				isAI = _isAI;
				
				HideAllButtons ();
				
				attacker = _attacker;
				
				defender = _defender;
				
				assaultAction = aa;
				
				string nation = "GER";
				
				// Any side other than GERMAN gets the US die sprite; the initial "GER" is always
				// overwritten.
				if (_attacker.unit.PlayerSide == PlayerSide.GERMAN) {
						nation = "GER";	
				} else {
						nation = "US";
				}
				
				string btnName = "DIE_GREEN_" + nation;
				
				btnOK.spriteName = btnName;
				
				btnOK.GetComponent<UIButton> ().normalSprite = btnName;
				
				fireUsedDescription = "Assault";
				
				// Clearing isRolling lets RollDice run again for this new exchange.
				isRolling = false;
				
				totAttack = 0;
				
				totDefense = 0;
				
				SetupWindow ();
				
				// Slide in.
				TweenPosition twPos = this.GetComponent<TweenPosition> ();
				
				// Resetting before PlayForward makes the slide-in replay from its start on every
				// setup, even if the window was shown before.
				twPos.ResetToBeginning ();
				
				twPos.PlayForward ();
				
				Utilities.soundManager.PlaySound ("BASIC", eSoundsBASIC.slide_09.ToString (), 0.0f, this.audioSource);

				setupOK = true;
		}
		
		public void SetupFire (cGameUnit _attacker, cGameUnit _defender, ShootingAction shoot)
		{
				// Shorthand for player fire with isAI false.
				SetupFire (_attacker, _defender, shoot, false);
		}
		
		public void SetupFire (cGameUnit _attacker, cGameUnit _defender, ShootingAction shoot, bool _isAI)
		{
				
				isAI = _isAI;
				
				combatType = eCombatType.FIRE;
				
				HideAllButtons ();
				
				attacker = _attacker;
				
				defender = _defender;
				
				shootingAction = shoot;
				
				string nation = "GER";

				if (_attacker.unit.PlayerSide == PlayerSide.GERMAN) {
						nation = "GER";	
				} else {
						nation = "US";
				}

				string btnName = "DIE_GREEN_" + nation;

				btnOK.spriteName = btnName;

				btnOK.GetComponent<UIButton> ().normalSprite = btnName;

				
				fireUsedDescription = string.Empty;
				
				isRolling = false;
				
				// The title text comes only from the suppressive flag, so any other fire shows
				// "Normal Fire".
				if (shoot.IsSuppressiveFire == true) {
						fireUsedDescription = "Suppressive Fire";
				} else {
						fireUsedDescription = "Normal Fire";
				}
				
				totAttack = 0;
				
				totDefense = 0;
				
				SetupWindow ();
				
				// Slide in.
				TweenPosition twPos = this.GetComponent<TweenPosition> ();
				
				twPos.ResetToBeginning ();
				
				twPos.PlayForward ();
				
				Utilities.soundManager.PlaySound ("BASIC", eSoundsBASIC.slide_09.ToString (), 0.0f, this.audioSource);

				setupOK = true;
		}
		
		/// <summary>
		/// Slot 1 shows whether the assault hit and with which marker; slot 0 shows the winner's
		/// side symbol and a winner line.
		/// </summary>
		public void ShowResult_ASSAULT (eAssaultResult assault_result, eCombatResult combatResult, AssaultAction action)
		{
				
				string fm_type = string.Empty;

				string strDamageMarkerType = string.Empty;
				string strWinner = string.Empty;
				string atSymbol = string.Empty;
				string noWinner = string.Empty;

				// With no damage marker the suffix stays empty, so DAMAGEMARKERS gives the bare
				// name "DAMAGE_MARKER_".
				if (action.Consequence_DamageMarker != null) {
						strDamageMarkerType = action.Consequence_DamageMarker.ToString ();
				}
				
				// The hit/miss choice below reads this copy, taken before the tie branch reassigns
				// combatResult, so it follows the outcome that was passed in.
				eCombatResult result = combatResult;
				
				if (assault_result == eAssaultResult.AttackerWins) {

						if (action.Attacker.PlayerSide == PlayerSide.GERMAN) {
								atSymbol = "SYMBOL_GER";
						} else {
								atSymbol = "SYMBOL_US";
						}
						
						noWinner = "Attacker wins!";
				} else if (assault_result == eAssaultResult.DefenderWins) {

						if (action.defender.PlayerSide == PlayerSide.GERMAN) {
								atSymbol = "SYMBOL_GER";
						} else {
								atSymbol = "SYMBOL_US";
						}
						
						noWinner = "Defender wins!";
				} else {

						// A result other than AttackerWins or DefenderWins leaves atSymbol empty,
						// so slot 0 shows no side symbol, only the "Attack fails!" text.
						assault_result = eAssaultResult.Tie;
						
						combatResult = eCombatResult.FAIL;
						
						noWinner = "Attack fails!";
				}
				
				string hitMiss = string.Empty;
				
				
				// KILL and DAMAGE map to fixed sprite names, and DAMAGEMARKERS adds the marker
				// name as a suffix; every other result counts as a miss.
				if (result == eCombatResult.KILL) {

						hitMiss = "HIT!!";
						
						fm_type = "DAMAGE_HIT";
				} else if (result == eCombatResult.DAMAGE) {

						hitMiss = "HIT!!";
						
						fm_type = "DAMAGE_REDUCED";
				} else if (result == eCombatResult.DAMAGEMARKERS) {

						hitMiss = "HIT!!";
						
						fm_type = "DAMAGE_MARKER_" + strDamageMarkerType;
				} else {

						hitMiss = "Missed!";
						fm_type = "DAMAGE_MISS";
				}
				
				
				int i = 1;

				this.SpriteDamageMarker [i].spriteName = fm_type;

				this.lblBarraResult [i].text = hitMiss;

				this.SpriteDamageMarker [i].gameObject.SetActive (true);

				this.TextureBarraResult [i].gameObject.SetActive (true);

				this.SpriteDamageMarkerBase [i].gameObject.SetActive (true);

				this.lblBarraResult [i].gameObject.SetActive (true);

				this.lblBarraResult [0].text = noWinner;

				this.SpriteDamageMarker [0].spriteName = atSymbol;

				this.SpriteDamageMarker [0].gameObject.SetActive (true);

				this.TextureBarraResult [0].gameObject.SetActive (true);

				this.SpriteDamageMarkerBase [0].gameObject.SetActive (true);

				this.lblBarraResult [0].gameObject.SetActive (true);


				// The panel's current screen point is moved 300 pixels left and converted back to
				// world space; MoveFrom then bounces the panel from there to where it already
				// sits, taking 0.75 seconds.
				Vector3 pd1 = this.camera2D.WorldToScreenPoint (this.Panel_Result.gameObject.transform.position);
				
				Vector3 pd2 = pd1;

				pd2.x -= 300;





				Vector3 scr2 = this.camera2D.ScreenToWorldPoint (pd2);

				iTween.MoveFrom (this.Panel_Result.gameObject, iTween.Hash ("position", scr2, "time", 0.75f, "easetype", iTween.EaseType.easeOutBounce));
		}

		/// <summary>
		/// The fire result uses only slot 0; slot 1 stays as it was.
		/// </summary>
		public void ShowResult_FIRE (eCombatResult result, ShootingAction action)
		{
				
				string strDamageMarkerType = string.Empty;
				
				if (action.Consequence_DamageMarker != null) {
						strDamageMarkerType = action.Consequence_DamageMarker.ToString ();
				}
				
				string hitMiss = string.Empty;
				
				string fm_type = string.Empty;
				
				// The kill-shot test must come before the plain KILL case, because both match
				// KILL; a KILL without the kill-shot flag shows "HIT!!" with the same sprite.
				if (result == eCombatResult.KILL && action.Consequence_KillShot == true) {
						
						hitMiss = "KILL SHOT!!";
						
						fm_type = "DAMAGE_HIT";
						
				} else if (result == eCombatResult.KILL) {
						
						hitMiss = "HIT!!";
						
						fm_type = "DAMAGE_HIT";
						
				} else if (result == eCombatResult.DAMAGE) {
						
						hitMiss = "HIT!!";
						
						fm_type = "DAMAGE_REDUCED";
						
				} else if (result == eCombatResult.DAMAGEMARKERS) {
						
						hitMiss = "HIT!!";
						
						fm_type = "DAMAGE_MARKER_" + strDamageMarkerType;
						
				} else if (result == eCombatResult.SUPPRESSIONMARKERS) {
						
						hitMiss = "HIT!!";
						
						fm_type = "DAMAGE_SUPPRESSED";
						
				} else {
						
						hitMiss = "Missed!";

						fm_type = "DAMAGE_MISS";
				}
				
				
				int i = 0;
				
				this.SpriteDamageMarker [i].spriteName = fm_type;

				this.lblBarraResult [i].text = hitMiss;
				
				this.SpriteDamageMarker [i].gameObject.SetActive (true);
				this.TextureBarraResult [i].gameObject.SetActive (true);

				this.SpriteDamageMarkerBase [i].gameObject.SetActive (true);

				this.lblBarraResult [i].gameObject.SetActive (true);
				

				//Tween Result from left hide screen.

				Vector3 pd1 = this.camera2D.WorldToScreenPoint (this.Panel_Result.gameObject.transform.position);
				
				Vector3 pd2 = pd1;

				pd2.x -= 300;

				Vector3 scr2 = this.camera2D.ScreenToWorldPoint (pd2);
				
				iTween.MoveFrom (this.Panel_Result.gameObject, iTween.Hash ("position", scr2, "time", 0.75f, "easetype", iTween.EaseType.easeOutBounce));
		}
		
		private void SetupWindow ()
		{
				
				this.lblBarraTitle.text = this.fireUsedDescription;
				
				this.lblBarraAtt.text = this.attacker.unit.Descr;
				
				this.lblBarraDef.text = this.defender.unit.Descr;
				
				this.lblBarraVS.text = "VS";
				
				// The portrait reuses the unit's own material texture, so it shows whatever
				// texture that unit is currently rendered with.
				this.TextureBarraAtt.mainTexture = this.attacker.renderer.material.mainTexture;
				
				this.TextureBarraDef.mainTexture = this.defender.renderer.material.mainTexture;
				
				// Infantry gets a square 100x100 portrait plus the texture found at the child path
				// go_firemodsNew/MainTexture, and that child must exist. Every other type gets
				// 100x200 plus the texture from a SpriteRenderer under Tank_Turret.
				if (this.attacker.unit.UnitType == UnitType.INFANTRY) {
						
						this.TextureBarraAtt.width = 100;
						
						this.TextureBarraAtt.height = 100;
						
						this.TextureBarra_UNIT_FIREMODS_ATT.mainTexture = this.attacker.gameObject.transform.FindChild ("go_firemodsNew/MainTexture").GetComponent<SpriteRenderer> ().sprite.texture;
				} else {
						
					this.TextureBarraAtt.width = 100;
						
					this.TextureBarraAtt.height = 200;
						
					Texture t1 = this.attacker.Tank_Turret.GetComponentInChildren<SpriteRenderer> ().sprite.texture;
						
					this.TextureBarraAtt_Turret.mainTexture = t1;
				}
				
				if (this.defender.unit.UnitType == UnitType.INFANTRY) {
						
						this.TextureBarraDef.width = 100;
						
						this.TextureBarraDef.height = 100;
						
						this.TextureBarra_UNIT_FIREMODS_DEF.mainTexture = this.defender.gameObject.transform.FindChild ("go_firemodsNew/MainTexture").GetComponent<SpriteRenderer> ().sprite.texture;

				} else {
						
						this.TextureBarraDef.width = 100;
						
						this.TextureBarraDef.height = 200;
						
						Texture t1 = this.defender.Tank_Turret.GetComponentInChildren<SpriteRenderer> ().sprite.texture;
						
						this.TextureBarraDef_Turret.mainTexture = t1;
				}
				
				DisplayBarra (true);
				
				// This check must follow DisplayBarra, because DisplayBarra ends by turning the
				// cancel button back on.
				if (this.isAI == true) {
						this.btn_Cancel.gameObject.SetActive (false);
				}
				
				
		}
		
		private void DisplayBarra (bool active)
		{
				
				this.lblBarraTitle.gameObject.SetActive (active);
				
				this.lblBarraAtt.gameObject.SetActive (active);
				
				this.lblBarraDef.gameObject.SetActive (active);
				
				this.lblBarraVS.gameObject.SetActive (active);
				
				this.TextureBarra.gameObject.SetActive (active);
				
				this.TextureBarraAtt.gameObject.SetActive (active);
				
				this.TextureBarraDef.gameObject.SetActive (active);
				
				// For infantry the fire-mod texture follows active and the turret is hidden; for
				// other types the turret is switched on and the fire-mod texture off, whatever
				// active is.
				if (this.attacker.unit.UnitType == UnitType.INFANTRY) {
						
						this.TextureBarra_UNIT_FIREMODS_ATT.gameObject.SetActive (active);
						
						this.TextureBarraAtt_Turret.gameObject.SetActive (false);
						
				} else {
						
						this.TextureBarra_UNIT_FIREMODS_ATT.gameObject.SetActive (false);
						
						this.TextureBarraAtt_Turret.gameObject.SetActive (true);
				}
				
				if (this.defender.unit.UnitType == UnitType.INFANTRY) {
						
						this.TextureBarra_UNIT_FIREMODS_DEF.gameObject.SetActive (active);
						
						this.TextureBarraDef_Turret.gameObject.SetActive (false);
						
				} else {
						
						this.TextureBarra_UNIT_FIREMODS_DEF.gameObject.SetActive (false);
						
						this.TextureBarraDef_Turret.gameObject.SetActive (true);
				}
				
				this.TexureBarraDice.gameObject.SetActive (active);
				
				string nation = string.Empty;
				if (this.attacker.unit.PlayerSide == PlayerSide.GERMAN) {
						nation = "GER";	
				} else {
						nation = "US";
				}
				
				// Die face sprites are named as nation, then "_DICE_", then the face number; for
				// example, face 3 for the German side is "GER_DICE_3".
				string spriteName = nation + "_DICE_";
				if (combatType == eCombatType.ASSAULT) {

						this.ProgressBar.gameObject.SetActive (true);
						// Consequence_Probability is read as a percentage; for example, 55 gives a
						// bar value of 0.55.
						this.ProgressBar.GetComponent<UIProgressBar> ().value = (float)assaultAction.Consequence_Probability / 100f;
						Color c = Color.white;
						// The overlay is red up to 40, yellow from above 40 up to 60, and green
						// above 60, so 55 shows yellow.
						if (assaultAction.Consequence_Probability <= 40) {

						c = Color.red;

						} else if (assaultAction.Consequence_Probability <= 60) {

						c = Color.yellow;

						} else {

						c = Color.green;
						}

						this.ProgressBar.transform.FindChild("Overlay").GetComponent<UISprite>().color = c;

						Debug.Log("PROBABILITY " + this.ProgressBar.GetComponent<UIProgressBar>().value.ToString("0.00") + " " + assaultAction.Consequence_Probability.ToString("0.00"));

						foreach (UISprite ds in SpriteRes) {
								ds.gameObject.SetActive (false);
						}
				} else {
						this.ProgressBar.gameObject.SetActive (false);
						
						// For fire, each face at or above MinRollRequired is green and each lower
						// face is red; with MinRollRequired 4, faces 1 to 3 are red and 4 to 6 are
						// green.
						for (int x = 0; x < SpriteRes.Length; x++) {
								SpriteRes [x].spriteName = spriteName + (x + 1).ToString ();
								
								int comparator = x + 1;
								int max = 0;
								
								if (combatType == eCombatType.FIRE) {
										max = shootingAction.MinRollRequired;
								} else {
										// assault.
										max = 1;
								}
								
								if (comparator >= max) {
										SpriteRes [x].color = Color.green;
								} else {
										SpriteRes [x].color = Color.red;
								}
								
								SpriteRes [x].gameObject.SetActive (true);
						}
				}
				
				btnOK.gameObject.SetActive (true);
				
				btn_Cancel.gameObject.SetActive (true);
		}
		
		public override void ShowAllButtons ()
		{
				
				base.ShowAllButtons ();
		}
		
		
		/// <summary>
		/// Dispatch compares the uppercased result of Type.ToString, which includes any namespace,
		/// with fixed class names, so the state classes must keep these names in the global
		/// namespace.
		/// </summary>
		public override void Button_Click ()
		{
				
				FSMState CurrState = game_world.CIM.GameStateBasic.CurrentState;
				
				string fsm_type = CurrState.GetType ().ToString ().ToUpper ();

				GameObject target = (GameObject) UIButton.current.gameObject;

				Debug.Log("BTN! " + target.name);
				
				//FIRE
				if (fsm_type == "BASICGAMESTATEFIREBOX") {
						
						if (target.name == "btnRollDice") {
								
								// In the player fire state, a window set up for the AI ignores
								// roll clicks.
								if (this.isAI == false) {
										StartCoroutine (this.RollDice (CurrState));
								}
								
						} else if (target.name == "btn_Cancel") {
								
								BasicGameStateFireBox s = (BasicGameStateFireBox)CurrState;
								
								// A cancel in the fire state passes a null action and false,
								// telling the state that nothing was fired.
								s.ButtonFireActionClicked (null, false);
						}
				}
				
				//FIRE AI
				if (fsm_type == "BASICGAMESTATEFIREBOXAI") {
						
						if (target.name == "btnRollDice") {
								
								StartCoroutine (this.RollDice (CurrState));
						}
				}
				
				//ASSAULT PLAYER
				else if (fsm_type == "BASICGAMESTATEASSAULT") {
						
						if (target.name == "btnRollDice") {
								StartCoroutine (this.RollDice (CurrState));
						} else if (target.name == "btn_Cancel") {
								
								BasicGameStateAssault s = (BasicGameStateAssault)CurrState;
								s.ButtonFireActionClicked (false);
						}
				}
				
				
				//ASSAULT AI
				else if (fsm_type == "BASICGAMESTATEASSAULTAI") {
						
						// In the AI assault state a cancel click does nothing.
						if (target.name == "btnRollDice") {
								StartCoroutine (this.RollDice (CurrState));
						} else if (target.name == "btn_Cancel") {
								
								
						}
				}
				
				
		}
		
		
		private IEnumerator RollDice (FSMState currentState)
		{
				
				// A second click while a roll is in progress returns at once, so the state is
				// notified only once per setup.
				if (this.isRolling) {
						yield break;
				}
				
				this.isRolling = true;
				
				// The cancel button is hidden as soon as the roll starts, so the exchange cannot
				// be cancelled afterwards.
				this.btn_Cancel.gameObject.SetActive (false);
				
				
				string nation = "GER";
				
				if (this.attacker.unit.PlayerSide == PlayerSide.GERMAN) {
						nation = "GER";	
				} else {
						nation = "US";
				}
				
				string btnName = "DIE_WHITE_" + nation;
				
				this.btnOK.spriteName = btnName;
				
				this.btnOK.GetComponent<UIButton> ().normalSprite = btnName;
				
				
				// The die is switched to its white sprite and punched, and the wait below lets
				// part of the punch play before the panel starts moving.
				iTween.PunchScale (this.btnOK.gameObject, new Vector3 (1.4f, 1.4f, 1.4f), 0.5f);
				
				yield return new WaitForSeconds (0.25f);
				
				
				//OFFSCREEN
				Vector3 p1 = this.camera2D.WorldToScreenPoint (this.Panel.transform.position);

				
				// The left shift is a fixed fraction of Screen.width, so the distance in pixels
				// scales with the screen resolution.
				float ratio = 0.35742188f;
				float xx =  Screen.width * ratio;
				
				Debug.Log("XX " + xx);
				
				p1.x -= xx;
				
				Vector3 p2 = this.camera2D.ScreenToWorldPoint (p1);
				
				Debug.Log (p2);

				// Any iTween still running on the panel is stopped first, so it cannot compete
				// with this move.
				iTween.Stop(this.Panel.gameObject);
				
				iTween.MoveTo (this.Panel.gameObject, p2, 0.4f);
				
				// The state is told in the same frame that the 0.4 second move starts, so it
				// handles the action while the panel is still sliding. Fire passes the stored
				// ShootingAction, and assault passes only true.
				if (combatType == eCombatType.FIRE) {
						
						//FIRE
						string fsm_type = currentState.GetType ().ToString ().ToUpper ();

						if (fsm_type == "BASICGAMESTATEFIREBOX") {
								
								BasicGameStateFireBox s = (BasicGameStateFireBox)currentState;
								
								s.ButtonFireActionClicked (this.shootingAction, true);
						}
								
						//FIRE AI
						if (fsm_type == "BASICGAMESTATEFIREBOXAI") {
								
								BasicGameStateFireBoxAI s = (BasicGameStateFireBoxAI)currentState;
								
								s.ButtonFireActionClicked (this.shootingAction, true);
						}

				} else {
						
						//ASSAULT
						string fsm_type = currentState.GetType ().ToString ().ToUpper ();
						
						if (fsm_type == "BASICGAMESTATEASSAULT") {
								
								BasicGameStateAssault s = (BasicGameStateAssault)currentState;
								
								s.ButtonFireActionClicked (true);
								
						} else if (fsm_type == "BASICGAMESTATEASSAULTAI") {
								
								BasicGameStateAssaultAI s = (BasicGameStateAssaultAI)currentState;
								
								s.ButtonFireActionClicked (true);
								
								
						}
				}
				
				
		}
		
		/// <summary>
		/// Slides the whole panel 1500 screen pixels left with a spring ease over one second,
		/// starting after delay seconds; unlike RollDice, the offset does not scale with screen
		/// width.
		/// </summary>
		public void Close (float delay)
		{
				
				Vector3 p1 = this.camera2D.WorldToScreenPoint (this.Panel.gameObject.transform.position);
				
				p1.x -= 1500;
				
				Vector3 scr2 = this.camera2D.ScreenToWorldPoint (p1);
				
				iTween.MoveTo (this.Panel.gameObject, iTween.Hash ("position", scr2, "time", 1.0f, "easetype", iTween.EaseType.spring, "delay", delay));
		}

		
		
		/// <summary>
		/// Returns the same text as Name. Calls through an object or Component reference still
		/// reach System.Object.GetType and get a Type, not this string.
		/// </summary>
		public override string GetType ()
		{
				return "vWinFireBoxBarra";
		}
		
}
