using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The box at the right of the battle screen: the selected unit's picture and name, and the main
/// buttons — btn_BACK (proceed / end of turn, lit when the phase's work is done), btnMenu (in-game
/// options) and btnChat (online games). Ending the supply phase with units still able to act asks
/// for confirmation first. goPivotIn/goPivotOut mark where the fire box slides in from.
/// </summary>
public class vBoxRight : vNguiWindow
{
	public static string Name = "vBoxRight";

	public UISprite btn_BACK;
	public GameObject goPivotIn;
	public GameObject goPivotOut;

	private UISprite btnMenu;
	private UISprite btnChat;
	private UISprite sprUnit;
	private UILabel lblUnitName;
	private UISprite sprJobDone;
	private bool jobDone;

	void Start()
	{
		Panel = transform.GetComponent<UIPanel>();
		btn_BACK = getSprite("btn_BACK");
		btnMenu = getSprite("btnMenu");
		btnChat = getSprite("btnChat");
		sprUnit = getSprite("sprUnit");
		sprJobDone = getSprite("sprJobDone");
		lblUnitName = getLabel("lblUnitName");
		goPivotIn = Panel.transform.Find("goPivotIn").gameObject;
		goPivotOut = Panel.transform.Find("goPivotOut").gameObject;
		HideAllButtons();
	}

	public void Show()
	{
		Panel.enabled = true;
		Panel.gameObject.SetActive(true);
	}

	public void ShowMainButtons(bool show)
	{
		if (btn_BACK != null)
			btn_BACK.gameObject.SetActive(show);
		if (btnMenu != null)
			btnMenu.gameObject.SetActive(show);
		if (btnChat != null)
			btnChat.gameObject.SetActive(show && MultiplayerManager.Instance.PlayingScenario != null);
		if (sprJobDone != null)
			sprJobDone.gameObject.SetActive(show && jobDone);
	}

	/// <summary>Null clears the picture and the name.</summary>
	public void DisplayUnitInfo(cGameUnit unit)
	{
		if (sprUnit == null || lblUnitName == null)
			return;
		if (unit == null)
		{
			sprUnit.gameObject.SetActive(false);
			lblUnitName.gameObject.SetActive(false);
			return;
		}
		sprUnit.atlas = unit.GetEditorAtlas(eUnitSideAtlas.front);
		sprUnit.spriteName = unit.GetEditorSpriteName(eUnitSideAtlas.front);
		sprUnit.gameObject.SetActive(true);
		lblUnitName.text = unit.unit.Descr;
		lblUnitName.gameObject.SetActive(true);
	}

	/// <summary>Lights the proceed button when nothing is left to do in the phase.</summary>
	public void DisplayJobDone(bool done)
	{
		jobDone = done;
		if (sprJobDone != null)
			sprJobDone.gameObject.SetActive(done && btn_BACK != null && btn_BACK.gameObject.activeSelf);
		if (done && btn_BACK != null && btn_BACK.gameObject.activeSelf)
			iTween.PunchScale(btn_BACK.gameObject, new Vector3(0.3f, 0.3f, 0.3f), 0.75f);
	}

	/// <summary>Shows the current points at once, without the counter's roll.</summary>
	public void ForcePoints()
	{
		game_world.CIM.NguiWindowsManager.POINTS_scriptCounterExample.ForcePoints();
	}

	public override void Button_Click()
	{
		GameObject go = UIButton.current.gameObject;
		vNguiWindowsManager wm = game_world.CIM.NguiWindowsManager;
		if (go.name == "btn_BACK")
		{
			int unitsLeft = UnitsLeftForSupply();
			if (gs.Phase == Phase.SUPPLY && !jobDone && unitsLeft > 0)
			{
				vWinEndSupplyCheck check = (vWinEndSupplyCheck)wm.GetWindow(vWinEndSupplyCheck.Name);
				check.Show(unitsLeft);
			}
			else
			{
				EndTurn();
			}
		}
		else if (go.name == "btnMenu")
		{
			wm.Menu_Click();
		}
		else if (go.name == "btnChat")
		{
			wm.ViewChat_Click();
		}
	}

	int UnitsLeftForSupply()
	{
		int n = 0;
		foreach (cGameUnit u in game_world.OwnArmy.Units)
			if (u != null && u.isInPlay && !u.unit.IsActivated)
				n++;
		return n;
	}

	public void callback_ConfirmEndSupply()
	{
		EndTurn();
	}

	// Against the computer EndTurn_Click goes on to the agent itself; online the agent is entered
	// here, and it hands the ended turn to the wait state, which uploads it.
	void EndTurn()
	{
		game_world.CIM.NguiWindowsManager.EndTurn_Click();
		fsmGameStateBasic_GameArea fsm = game_world.CIM.GameStateBasic;
		if (!Settings.PlayAgaistAI)
			fsm.GoToState(fsm.S_BasicGameStateSpottedEvent, fsm.S_BasicGameStateAgent);
	}

	public void callback_CancelEndSupply()
	{
		ShowMainButtons(true);
	}

	public override string GetType()
	{
		return Name;
	}
}
