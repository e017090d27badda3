/*
 * Drives the orders-phase window. SetupWindow is called with the active BasicGameStateOrders; it
 * reads the game state and builds an OrderAction to learn how many normal and bluff orders the own
 * side has. It then fills that many order slots, lays them out in a centred row and clears them.
 * assignOrderToButton binds a unit to a slot and writes the slot's zero-based order index, or -1
 * for a bluff, onto the unit, and DropOrderFromButton undoes this. Button_Click handles slot,
 * proceed, auto-assign and objectives clicks while the orders state is current, and
 * UpdateProceedButton revalidates after changes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;



public class vWinOrders : vNguiWindow {
	
	GameObject pivot;
	Camera camera3D;
	Camera camera2D;
	GameState gs;
	OrderAction orderAction;

	/// <summary>
	/// Order slots in display order: normal orders take indices 0 to iNormalOrders-1 and show order
	/// numbers one higher, bluff slots follow them, and slots from iTotOrders on are hidden by
	/// ShowOrdersAgain.
	/// </summary>
	UIWidget[] containers;
	
	[HideInInspector]
    public UIButton btnProceed;
	UIButton btnObjectives;
	UIButton btnAuto;

	UILabel lblMessageFade;
	UILabel lblFondo;

	UISprite sprFondo;

	UISprite sprInit;
	UILabel lblInit;

	/// <summary>
	/// Set from the OrderAction in SetupBaseOrders; iTotOrders is normal plus bluff orders and
	/// bounds most loops over containers.
	/// </summary>
	int iTotOrders, iNormalOrders, iBluffOrders;

	static public string Name = "vWinOrders";

	BasicGameStateOrders stateOrders;

	/// <summary>
	/// Caches both cameras and the panel, then resolves the child widgets by name; the buttons stay
	/// hidden until SetupWindow activates them.
	/// </summary>
	void Start() {

		camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();

        htButtons = new Hashtable();
	    Panel = transform.GetComponent<UIPanel>();

		SetupButtons();
		
        HideAllButtons();
	}

    private void SetupButtons()
    {
		containers = getWidgets(11, 1, 11, "Container");
		btnProceed = getButton("btnProceed");
		btnObjectives = getButton("btnObjectives");
		btnAuto = getButton("btnAuto");
		lblMessageFade = getLabel("lblMessageFade");
		lblFondo = getLabel("lblFondo");
		sprFondo = getSprite("sprFondo");
		sprInit = getSprite("sprInit");
		lblInit = getLabel("lblInit");
	}	

	/// <summary>
	/// Must run after Start, because it uses the widgets that SetupButtons looked up. The
	/// objectives button is shown only in a campaign scenario that is not a tutorial, and the
	/// background sprite is stretched to the screen width.
	/// </summary>
	public void SetupWindow(BasicGameStateOrders _stateOrders)
	{
		stateOrders = _stateOrders;
		btnProceed.gameObject.SetActive(true);
		btnAuto.gameObject.SetActive(true);
		if (CampaignManager.Instance != null && CampaignManager.Instance.PlayingScenario != null && !CampaignManager.Instance.PlayingScenario.IsTutorial)
			btnObjectives.gameObject.SetActive(true);
		lblMessageFade.gameObject.SetActive(true);
		sprFondo.gameObject.SetActive(true);
		sprFondo.width = Screen.width;
		lblFondo.gameObject.SetActive(true);
		lblInit.gameObject.SetActive(true);
		sprInit.gameObject.SetActive(true);

		gs = Settings.GAMEWORLD.GAME_Model.gameState;
		
		// Slots are built before UpdateProceedButton, so the first validation message reflects the
		// freshly cleared slots.
		SetupBaseOrders();
		UpdateProceedButton();
	}

	/// <summary>
	/// Shows the panel again and deactivates every slot past iTotOrders. The btnAuto loop stops at
	/// the first inactive slot, so the active slots must stay contiguous from index 0.
	/// </summary>
	public void ShowOrdersAgain() {
		ShowPanel(true, Panel);
		for (int i = iTotOrders; i < containers.Length; i++) {
			UIWidget w = containers[i];
			w.gameObject.SetActive(false);
		}
	}

	private void SetupBaseOrders()
	{
		if (gs.TurnInitiative == PlayerSide.ALLIES)
			sprInit.spriteName = "init_us";
		else
			sprInit.spriteName = "init_ger";

		
		// The lengths of Orders and BluffOrders fix how many slots this turn uses, so containers
		// must hold at least their sum.
		orderAction = new OrderAction(gs, (PlayerSide)gs.OwnSide);
		iNormalOrders = orderAction.Orders.Length;
		iBluffOrders = orderAction.BluffOrders.Length;

		iTotOrders = orderAction.Orders.Length + orderAction.BluffOrders.Length;
		lblFondo.text = LabelTranslator.Translate("ORDERS_1", iNormalOrders.ToString());

		// Normal slots get 1-based order numbers: slot 0 shows order 1.
		for (int i = 0; i < orderAction.Orders.Length; i++)
		{
			UIWidget w = containers[i];
			setupOrderButton(w, i+1);
		}

		int idx = orderAction.Orders.Length;

		int totalBluff = iBluffOrders + idx;

		// Bluff slots continue right after the normal ones; with 3 orders and 2 bluffs they fill
		// indices 3 and 4.
		for (int i = idx; i < totalBluff; i ++)
		{
			UIWidget w = containers[i];
			setupBluffOrderButton(w, i+1);
		}

		#region LAYOUT
		float screenWidthForButtons = 0;
		float screenCenter = 0;
		float w_button = 90;
		float w_space = 4;

		float h_button = 90;
		float h_space = 4;

		// Centring uses only the normal order count, so any bluff slots extend to the right of the
		// centred span.
		screenWidthForButtons = orderAction.Orders.Length * (w_button + w_space);
		screenCenter = (Screen.width - screenWidthForButtons) / 2;

		//WIDTH setup
		for (int i = 0; i < iTotOrders; i++)
		{
			UIWidget w = containers[i];
			Vector3 v = camera2D.WorldToScreenPoint(w.transform.position);
			float w_s = w_space;
			if (i == 0) w_s = 0;

			// Each slot after the first sits 94 units from the previous one. Example at
			// Screen.width 1024 with 3 orders: the span is 282 and screenCenter is 371, so the
			// slots land at screen x 371, 465 and 559, which become local x -141, -47 and 47 after
			// subtracting the integer half-width 512.
			float px_s = i * w_button + w_s * i;

			px_s = i * w_button + w_s * i;

			v.x = screenCenter + px_s;

			float localx = v.x - Screen.width / 2;

			w.transform.localPosition = new Vector3(localx, w.transform.localPosition.y, w.transform.localPosition.z);
		}
		#endregion

		// Every slot starts empty, and DropOrderFromButton also nulls the Order of any unit a slot
		// still held.
		for (int i = 0; i < iTotOrders; i++) {
			UIWidget w = containers[i];
			var orderBtn = w.GetComponent<scriptButtonOrderType>();
			DropOrderFromButton(orderBtn);
		}
	}

	/// <summary>
	/// Returns the world position of the slot whose iOrderNumber matches. If several match, as all
	/// bluff slots do for -1, the last one wins, and with no match the first slot is used. The
	/// camera2D round trip gives back about the same point, and totalOrders does not affect the
	/// result.
	/// </summary>
	public Vector3 GetPositionForOrderButton(int orderNumber, int totalOrders)
	{
		float w_button = 90;
		float w_space = 4;

		float screenWidthForButtons = totalOrders * (w_button + w_space);
		float screenCenter = (Screen.width - screenWidthForButtons) / 2;

		UIWidget widget = containers[0];

		foreach (var w in containers)
		{
			var orderBtn = w.GetComponent<scriptButtonOrderType>();
			if (orderBtn.iOrderNumber == orderNumber)
				widget = w;
		}

		Vector3 v = camera2D.WorldToScreenPoint(widget.transform.position);
		Vector3 world = camera2D.ScreenToWorldPoint(v);

		return world;
		}

	/// <summary>
	/// Computes x from orderNumber with the same 94-unit step as SetupBaseOrders, centred for
	/// totalOrders, and keeps y and depth from the first slot's screen position. Example:
	/// orderNumber 2, totalOrders 3 and width 1024 give screen x 371 + 188 = 559.
	/// </summary>
	public Vector3 GetPositionForOrderButtonOLD(int orderNumber, int totalOrders)
	{
		float w_button = 90;
		float w_space = 4;

		float screenWidthForButtons = totalOrders*(w_button + w_space);
		float screenCenter = (Screen.width - screenWidthForButtons)/2;
		
		UIWidget widget = containers[0];
		Vector3 v = camera2D.WorldToScreenPoint(widget.transform.position);
		
		float w_s = w_space;
		if (orderNumber == 0) w_s = 0;
		float px_s = orderNumber * w_button + w_s * orderNumber;

		px_s = orderNumber * w_button + w_s * orderNumber;
		
		v.x = screenCenter + px_s;
		
		Vector3 world = camera2D.ScreenToWorldPoint(v);

		return world;
	}

	/// <summary>
	/// Binds the slot's child sprites to its scriptButtonOrderType and shows the numbered token;
	/// the unit picture stays hidden until a unit is assigned.
	/// </summary>
	private void setupOrderButton(UIWidget w, int orderNumber)
	{
		scriptButtonOrderType script = w.transform.GetComponent<scriptButtonOrderType>();
		script.iOrderNumber = orderNumber;

		script.spriteNumber = w.transform.FindChild("SpriteNumber").gameObject.GetComponent<UISprite>();
		script.spriteOrderMain = w.transform.FindChild("SpriteOrderMain").gameObject.GetComponent<UISprite>();
		script.textureUnit = w.transform.FindChild("TextureUnit").gameObject.GetComponent<UISprite>();

		script.unit = null;

		//Atlas and sprite setup
		string spriteName = null;
		string side = null;

		if(gs.OwnSide == PlayerSide.ALLIES){
			side = "US";
		}else if(gs.OwnSide == PlayerSide.GERMAN){
			side = "GE";
		}
		

		// Order 3 for the allied side gives US-ORDER-TOKEN-FRONT-03. If OwnSide is neither side,
		// side stays null and concatenation leaves the prefix empty.
		string number = orderNumber.ToString("00");

		spriteName = side + "-ORDER-TOKEN-FRONT-" + number;

		script.spriteNumber.spriteName = spriteName;

		w.gameObject.SetActive(true);
		script.spriteNumber.gameObject.SetActive(true);
		script.spriteOrderMain.gameObject.SetActive(true);
		script.textureUnit.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns the first slot whatever orderNumber is passed.
	/// </summary>
	public UIWidget Help_GetFirstWidgetForOrder(int orderNumber){

		return containers[0];
	}


	void setupBluffOrderButton(UIWidget w, int orderNumber)
	{
		scriptButtonOrderType script = w.transform.GetComponent<scriptButtonOrderType>();
		
		// -1 marks a bluff slot: assignOrderToButton writes -1 onto the unit instead of an order
		// index, and the autonomous warning skips such slots.
		script.iOrderNumber = -1;
		
		script.spriteNumber = w.transform.FindChild("SpriteNumber").gameObject.GetComponent<UISprite>();
		script.spriteOrderMain = w.transform.FindChild("SpriteOrderMain").gameObject.GetComponent<UISprite>();
		script.textureUnit = w.transform.FindChild("TextureUnit").gameObject.GetComponent<UISprite>();
		
		script.unit = null;
		
		//Atlas and sprite setup
		string spriteName = null;
		string side = null;
		
		if(gs.OwnSide == PlayerSide.ALLIES){
			side = "US";
		}else if(gs.OwnSide == PlayerSide.GERMAN){
			side = "GE";
		}
		
		
		
		spriteName = side + "-ORDER-BLUFF";
		
		script.spriteNumber.spriteName = spriteName;
		
		w.gameObject.SetActive(true);
		script.spriteNumber.gameObject.SetActive(true);
		script.spriteOrderMain.gameObject.SetActive(true);
		script.textureUnit.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets a fire-type button to Enabled and shows its highlight. Because the status was just set
	/// to Enabled, the _DISABLED suffix is never added here. normalSprite is synced to the chosen
	/// sprite before the punch animation.
	/// </summary>
	void enableButton(GameObject button){

		scriptButtonFireType script = button.GetComponent<scriptButtonFireType>();
		script.ButtonLogicalStatus = eButtonLogicalStatus.Enabled;
		script.sprHighlight.gameObject.SetActive(true);
		
		UISprite myButtonSprite = button.GetComponent<UISprite>();
		if (script.FireAbility == eAbilities.normalfire) {
			myButtonSprite.spriteName = "BTN_FIRE_NORMAL" + (script.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		} else if (script.FireAbility == eAbilities.suppressfire) {
			myButtonSprite.spriteName = "BTN_SUPPRESSIVE" +  (script.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		} else if (script.FireAbility == eAbilities.spreadfire) {
			myButtonSprite.spriteName = "BTN_SPREAD" + (script.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		}
		UIButton myButton = button.gameObject.GetComponent<UIButton>();
		myButton.normalSprite = myButtonSprite.spriteName;

		iTween.PunchScale(button, new Vector3(0.5f, 0.5f, 0.5f), 0.75f);
	}

	/// <summary>
	/// Mirror of enableButton: the Disabled status always yields the _DISABLED sprite variant, with
	/// the highlight hidden and no punch animation.
	/// </summary>
	void disableButton(GameObject button){

		scriptButtonFireType script = button.GetComponent<scriptButtonFireType>();
		script.ButtonLogicalStatus = eButtonLogicalStatus.Disabled;
		script.sprHighlight.gameObject.SetActive(false);
		
		UISprite myButtonSprite = button.GetComponent<UISprite>();
		if (script.FireAbility == eAbilities.normalfire) {
			myButtonSprite.spriteName = "BTN_FIRE_NORMAL" + (script.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		} else if (script.FireAbility == eAbilities.suppressfire) {
			myButtonSprite.spriteName = "BTN_SUPPRESSIVE" +  (script.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		} else if (script.FireAbility == eAbilities.spreadfire) {
			myButtonSprite.spriteName = "BTN_SPREAD" + (script.ButtonLogicalStatus == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		}
		UIButton myButton = button.gameObject.GetComponent<UIButton>();
		myButton.normalSprite = myButtonSprite.spriteName;
	}

	/// <summary>
	/// First clears any other slot already holding the unit, so a unit occupies at most one slot,
	/// and then the target slot's previous unit loses its Order. Example: moving a unit from order
	/// 2 to order 4 first nulls its Order, then sets it to 3. With update false, validation is left
	/// to the caller, as btnAuto does while assigning many units.
	/// </summary>
	public void assignOrderToButton(scriptButtonOrderType script, cGameUnit unit, bool update = true)
	{
		for (int i = 0; i < iTotOrders; i++)
		{
			UIWidget w = containers[i];
			scriptButtonOrderType script1 = w.GetComponent<scriptButtonOrderType>();
			if (script1.unit == unit) { 
				DropOrderFromButton(script1);
			}
		}

		if (script.unit != null)
			script.unit.unit.Order = null;
		script.unit = unit;
		// Order numbers are 1-based on the button but stored 0-based on the unit; bluffs store -1.
		script.unit.unit.Order = script.iOrderNumber == -1 ? -1: script.iOrderNumber - 1;
		script.spriteNumber.color = new Color(0, 1, 0);

		script.textureUnit.atlas = unit.GetEditorAtlas(eUnitSideAtlas.front);
		script.textureUnit.spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.front);

		script.textureUnit.gameObject.SetActive(true);

		// Infantry pictures are 80 by 80 at y 31; other units are 80 by 160 and shifted down 40,
		// to y -9.
		if(script.unit.unit.UnitType == UnitType.INFANTRY){
			script.textureUnit.width = 80;
			script.textureUnit.height = 80;
			Vector3 pos = new Vector3(0, 31, 0);

			script.textureUnit.transform.localPosition = pos;
		}else{
			script.textureUnit.width = 80;
			script.textureUnit.height = 160;
			Vector3 pos = new Vector3(0, 31, 0);
			pos.y -= 40;
			script.textureUnit.transform.localPosition = pos;
		}
		script.textureUnit.SetDirty();

		// Stopping any running tween before punching keeps repeated assignments from stacking
		// scale animations.
		iTween.Stop(script.spriteNumber.gameObject);
		iTween.PunchScale(script.spriteNumber.gameObject, new Vector3(2,2,2), 1);

        script.unit.AssignOrder(script.unit.unit.Order, true);

		if (update)
			UpdateProceedButton();

		// Warns only when a real order, not a bluff, goes to a unit whose side is autonomous, and
		// only while there are fewer normal orders than live own units.
		if (script.iOrderNumber >= 0 && unit.unit.CurrentSide.Autonomous && CanConsiderAnonymous())
		{
			string message = LabelTranslator.Translate("ORDERS_2", unit.unit.Descr);
			WinMessage.Show(message, true, false, title: "Autonomous unit");
		}
	}

	/// <summary>
	/// Counts own units that are not destroyed and compares the count with the normal orders.
	/// Example: 5 live units and 3 orders give true; 3 live units and 3 orders give false.
	/// </summary>
	private bool CanConsiderAnonymous()
	{
		int unitCount = 0;
		foreach (Unit unit in gs.Units)
			if (!unit.IsDestroyed && unit.PlayerSide == gs.OwnSide)
				unitCount++;

		int orderCount = iTotOrders - iBluffOrders;

		if (orderCount >= unitCount)
			return false;
		else
			return true;
	}

	/// <summary>
	/// The unit's Order is nulled before the reference is dropped, so the unit does not keep an
	/// order that no slot shows. The slot then returns to a white number with no unit picture.
	/// </summary>
	public void DropOrderFromButton(scriptButtonOrderType script) {
		if (script.unit != null) 
            script.unit.unit.Order = null;
		script.unit = null;

		script.textureUnit.atlas = null;
		script.textureUnit.spriteName = string.Empty;

		script.textureUnit.gameObject.SetActive(false);

		script.spriteNumber.color = Color.white;
		iTween.Stop(script.spriteNumber.gameObject);
		iTween.PunchScale(script.spriteNumber.gameObject, new Vector3(2,2,2), 1);
	}

	/// <summary>
	/// Configures a fire-type button from weapon data. For abilities other than the three named
	/// ones, the suffix is appended to whatever sprite name is already set, and the highlight is
	/// shown only for Enabled.
	/// </summary>
	void assignButton(GameObject btn, eAbilities a, int weaponIdx, eButtonLogicalStatus bls, UISprite spriteHighlight, eWeaponStatus weaponStatus)
	{
		scriptButtonFireType script = btn.GetComponent<scriptButtonFireType>();
		
		script.FireAbility = a;
		script.weaponIndex = weaponIdx;
		script.sprHighlight = spriteHighlight;
		script.ButtonLogicalStatus = bls;
		script.weaponStatus = weaponStatus;
		
		UISprite myButtonSprite = btn.GetComponent<UISprite>();
		
		if(a == eAbilities.normalfire){
            myButtonSprite.spriteName = "BTN_FIRE_NORMAL" + (bls == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		}else if(a == eAbilities.suppressfire){
            myButtonSprite.spriteName = "BTN_SUPPRESSIVE" + (bls == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		}else if(a == eAbilities.spreadfire){
            myButtonSprite.spriteName = "BTN_SPREAD" + (bls == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		} else
            myButtonSprite.spriteName += (bls == eButtonLogicalStatus.Disabled ? "_DISABLED" : string.Empty);
		
		UIButton myButton = myButtonSprite.gameObject.GetComponent<UIButton>();
		myButton.normalSprite = myButtonSprite.spriteName;
		
		spriteHighlight.gameObject.SetActive(false);
		
		if(bls == eButtonLogicalStatus.Enabled)
		{
			spriteHighlight.gameObject.SetActive(true);
		}else{
			spriteHighlight.gameObject.SetActive(false);
		}
	}

	public override void ShowAllButtons()
	{
		base.ShowAllButtons();
	}
	
	/// <summary>
	/// Clicks are ignored unless the current FSM state's type name, uppercased, is
	/// BASICGAMESTATEORDERS.
	/// </summary>
	public override void Button_Click()
	{
		FSMState state = game_world.CIM.GameStateBasic.CurrentState;
		string gameState = state.GetType().ToString().ToUpper();

		if(gameState == "BASICGAMESTATEORDERS")
		{
			GameObject gameObjectButton = UIButton.current.gameObject;

			// A click on a slot's main sprite acts on its parent container; an empty slot does
			// nothing.
			if(gameObjectButton.name == "SpriteOrderMain"){
				GameObject objectSelected = gameObjectButton.transform.parent.gameObject;

				scriptButtonOrderType script = objectSelected.GetComponent<scriptButtonOrderType>();

				if(script.unit != null){
					script.unit.MoveCameraHere();
					script.unit.HighlightOrderTexture();
				}
				return;
			}

			if(gameObjectButton.name == "btnProceed"){
				// Revalidation rebuilds orderAction, so DoAction runs on the assignments as they
				// stand at the click, and the orders state is left only when they are valid.
				UpdateProceedButton();
				if (orderAction.IsValid == OrderActionValidation.OK){
					orderAction.DoAction(true);

					stateOrders.Exit(true);
				}
				return;
			}

			if(gameObjectButton.name == "btnAuto")
			{
				// Walks the slots in order, stops at the first inactive one and fills each empty
				// slot, bluff slots included, with one unit. The unit comes from three passes of
				// falling priority: units with personal order stars, then units whose side is not
				// autonomous, then any unit. Every pass skips destroyed, NPC and already ordered
				// units.
				System.Collections.ArrayList units = game_world.GAME_Scenario.OwnArmy.Units;
				bool found = false;
				for (int i = 0; i < containers.Length; i++) {
					found = false;
					UIWidget container = containers[i];
					if (!container.gameObject.activeSelf)
						break;

					scriptButtonOrderType orderType = container.GetComponent<scriptButtonOrderType>();
					if (orderType.unit == null) {

						// First assign units with personal orders possible
						foreach (cGameUnit unit in units)
						{
							if (!unit.unit.IsDestroyed && unit.unit.Order == null && !unit.unit.IsNpc && unit.unit.CurrentSide.PersonalOrderStars > 0) {

								assignOrderToButton(orderType, unit, false);
								found = true;
								break;
							}
						}

						if (!found)
						{
							// One leader per battalion
							foreach (cGameUnit unit in units)
							{
								if (!unit.unit.IsDestroyed && unit.unit.Order == null && !unit.unit.IsNpc && !unit.unit.CurrentSide.Autonomous) {
									
									assignOrderToButton(orderType, unit, false);
									found = true;
									break;
								}
							}
						}

						if (!found)
						{
							// Other units
							foreach (cGameUnit unit in units)
							{
								if (!unit.unit.IsDestroyed && unit.unit.Order == null && !unit.unit.IsNpc) {
									
									assignOrderToButton(orderType, unit, false);
									found = true;
									break;
								}
							}
						}
					}
				}
				UpdateProceedButton();				
			
			} else if (gameObjectButton.name == "btnObjectives") {
				// Clears doEndTurnAction on the orders state, then switches the FSM to the
				// start-mission state, passing it the current state.
				if (game_world.CIM.GameStateBasic.CurrentState is BasicGameStateOrders) {
					BasicGameStateOrders orders = (BasicGameStateOrders)game_world.CIM.GameStateBasic.CurrentState;
					if (orders != null)
						orders.doEndTurnAction = false;
				}
				Settings.GAMEWORLD.CIM.GameStateBasic.GoToState(
					game_world.CIM.GameStateBasic.S_BasicGameStateStartMission,
					game_world.CIM.GameStateBasic.CurrentState);
			}
		}
	}

	/// <summary>
	/// Auto-assign is offered only outside tutorial steps. orderAction is rebuilt from gs on each
	/// call, so this check and btnProceed both see the current assignments. The label turns green
	/// when valid, and grey with a message chosen by validation code otherwise.
	/// </summary>
	private void UpdateProceedButton()
	{
		btnAuto.gameObject.SetActive(gs.CurrentTutorialItem == null);

		string message = string.Empty;
		
		orderAction = new OrderAction(gs, (PlayerSide)gs.OwnSide);
		
		if(orderAction.IsValid == OrderActionValidation.OK){
			btnProceed.gameObject.GetComponentInChildren<UILabel>().color = Color.green;
			message = LabelTranslator.Translate("ORDERS_MSG1");
		}else{
			
			btnProceed.gameObject.GetComponentInChildren<UILabel>().color = Color.grey;
			
			if(orderAction.IsValid == OrderActionValidation.MISSING_BLUFF_ORDER){
				message = LabelTranslator.Translate("ORDERS_MSG2");
			}else if(orderAction.IsValid == OrderActionValidation.MISSING_ORDER){
				message = LabelTranslator.Translate("ORDERS_MSG3");
			}else if(orderAction.IsValid == OrderActionValidation.MISSING_PERSONAL_ORDER){
				message = LabelTranslator.Translate("ORDERS_MSG4");
				
				Unit needsOrderUnit = null;
				
				// Looks for own live units with personal order stars whose Order is null or
				// negative, as a bluff is; when several qualify, the last one in gs.Units is
				// named.
				foreach(Unit u in Settings.GAMEWORLD.GAME_Model.gameState.Units){
					
					if(u != null && u.PlayerSide == Settings.GAMEWORLD.GAME_Model.gameState.OwnSide && !u.IsDestroyed  && u.CurrentSide.PersonalOrderStars > 0){
						
						if(u.Order != null && u.Order >= 0)
							continue;
						
						needsOrderUnit = u;
					}
				}

                if (needsOrderUnit != null)
                    message += " " + LabelTranslator.Translate("ORDERS_MSG5", needsOrderUnit.Descr);

			}else if(orderAction.IsValid == OrderActionValidation.MISSING_SPECIAL_ORDER){
				message = LabelTranslator.Translate("ORDERS_MSG6");
			}else{
				message = LabelTranslator.Translate("ORDERS_MSG7");
			}
		}
		
		ShowLabelFadeMessage(message);
	}
	
	/// <summary>
	/// Resetting the TweenAlpha before playing restarts the fade, so each new message plays from
	/// the start of the animation.
	/// </summary>
	private void ShowLabelFadeMessage(string msg)
	{
		lblMessageFade.text = msg;
		TweenAlpha ta = lblMessageFade.GetComponent<TweenAlpha>();
		ta.ResetToBeginning();
		ta.PlayForward();
	}

	public void Close()
	{
		HideAllButtons();
	}

	/// <summary>
	/// Returns the fixed window name, the same string as Name.
	/// </summary>
	public override string GetType()
	{
		return "vWinOrders";
	}
}
