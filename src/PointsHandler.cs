/*
 * Runs an editor panel that sets up a pair of points-based victory conditions, one per side. The
 * pick buttons fill a PickPanelHandler with one side's units and slide it in; the close buttons
 * slide it back, write the selection count into a label and clear the panel's sprites.
 * LoadCondition stores either one condition or a list, and OnOkButton rewrites two conditions
 * (German at index 0, Allies at index 1) and hands them to ConditionPanelManager. SetSide must run
 * before the pick buttons, because both the attack and defend sides come from it.
 */
using UnityEngine;
using System.Collections.Generic;

public class PointsHandler : MonoBehaviour
{
	
	public GameObject UnitAttackListPanel;
	public GameObject UnitDefendListPanel;
	public ConsequencesPanelHandler conseqPanel;

	public UILabel attackLabel;
	public UILabel defendLabel;
	

	public UISlider pointSlider;
	public UILabel pointsLabel;

	
	public UILabel conseqListLabel; // list of consequences

	public UIToggle[] roundCheckboxes; // list of toggle checkbox
	public ToggleFix whenToCheck;


	public UILabel numEventLabel;
	
	
	public PickPanelHandler attackPickPanel;
	public PickPanelHandler defendPickPanel;
	

	
	private int iterations = 1;
	
	/// <summary>
	/// Set when a pick panel starts opening and cleared only by PanelMoveDone at the end of that
	/// opening tween, so a second pick click during the slide is ignored.
	/// </summary>
	private bool panelBusy;
	
	private Condition currentCondition;
	private List<Condition> currentConditions = new List<Condition>();
	private PlayerSide attackSide;
	private PlayerSide defendSide;
	
	
	/// <summary>
	/// The object starts hidden; OnEnable then runs each time the panel is shown.
	/// </summary>
	void Awake(){
		
		gameObject.SetActive(false);
		
	}
	
	void OnEnable()
	{
		print("INSEDE ENABLE IIIIIIIIIIIIIIIIIIPOOOOOOOOOOOOOPOOOOOOOOOOOOOOOOOOOOPOOOOOOOOOOOOOOOOOO");
		bool flag = true;
		
		
		
		// Disable checkbox greater than scenario rounds
		
		int scenarioRounds = MenuManager.instance.scenarioRounds;
		
		// Hides round checkboxes whose index is at or above the scenario's round count; with 3
		// rounds and 5 boxes, indices 3 and 4 are hidden. Lower boxes are not re-activated here.
		for(int ss = scenarioRounds; ss < roundCheckboxes.Length; ss++)
		{
			roundCheckboxes[ss].gameObject.SetActive(false);
		}
		
		// reset lables
		attackLabel.text = "All Units";
		defendLabel.text = "All Units";
		
		// Reset Slider
		pointSlider.value = 1;
	}
	
	public void LoadCondition(Condition cond)
	{
		currentCondition = cond;
	}
	
	
	/// <summary>
	/// Copies the elements into this handler's own list, so later clearing here does not empty the
	/// caller's list; the Condition objects themselves are shared.
	/// </summary>
	public void LoadCondition(List<Condition> cond)
	{
		currentConditions.Clear();
		foreach(Condition c in cond)
		{
			currentConditions.Add(c);
		}
	}
	
	public void OnPickAttackButton()
	{
		if(!panelBusy)
		{
			panelBusy = true;
			
			// Armies is indexed by the integer value of the attacking side's enum.
			List<Unit> unitsArmy = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true);
			
			
			// FORCE SELECTION; USED WHEN IS FIRST LOAD AND NO CODITION EXISTED WERE SIDE IS DISABLED;
			PickPanelHandler pp = UnitAttackListPanel.GetComponent<PickPanelHandler>();
			pp.SetSide(attackSide);
			pp.LoadUnitList(unitsArmy);
			

			Vector3 tempPos = UnitAttackListPanel.transform.localPosition;

			// Slides the panel 1100 local units left of where it is now, over 0.5 s; the
			// completion callback on this object releases panelBusy.
			iTween.MoveTo(UnitAttackListPanel, iTween.Hash("position", tempPos + new Vector3(-1100,0,0), "islocal", true,  "time", 0.5f, "easetype", "EaseOutQuad", "oncompletetarget", gameObject, "oncomplete", "PanelMoveDone"));
		}
	}
	
	public void OnCloseAttackPanel()
	{
		Vector3 tempPos = UnitAttackListPanel.transform.localPosition;
		// Slides back by the same 1100 units; no callback is set, so panelBusy is not changed
		// here.
		iTween.MoveTo(UnitAttackListPanel, iTween.Hash("position", tempPos + new Vector3(1100,0,0), "islocal", true,  "time", 0.5f, "easetype", "EaseOutQuad"));
		
		
		PickPanelHandler p = UnitAttackListPanel.GetComponent<PickPanelHandler>();
		
		// Only counts are compared: with all 7 units selected the label reads "All Units", with 3
		// of 7 it reads "3 / 7 Units".
		int number = p.unitSelectedList.Count;
		int army = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true).Count;
		
		
		if(number == army){
			attackLabel.text = "All Units";
		} else {
			attackLabel.text = number.ToString() + " / " + army.ToString() + " Units";
		}
		
		print("IN UPDATE SLIDER");
		// ClearPanel removes the sprites but keeps unitSelectedList, so the next LoadUnitList is
		// not a first load and re-checks only the kept units.
		p.ClearPanel();
	}
	
	private void PanelMoveDone()
	{
		panelBusy = false;
	}
	
	public void OnPickDefendButton()
	{
		if(!panelBusy)
		{
			panelBusy = true;
			List<Unit> unitsArmy = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true);
			
			PickPanelHandler pp = UnitDefendListPanel.GetComponent<PickPanelHandler>();
			pp.SetSide(defendSide);
			pp.LoadUnitList(unitsArmy);

			Vector3 tempPos = UnitDefendListPanel.transform.localPosition;
			iTween.MoveTo(UnitDefendListPanel, iTween.Hash("position", tempPos + new Vector3(-1100,0,0), "islocal", true,  "time", 0.5f, "easetype", "EaseOutQuad", "oncompletetarget", gameObject, "oncomplete", "PanelMoveDone"));
		}
	}
	
	public void OnCloseDefendPanel()
	{
		Vector3 tempPos = UnitDefendListPanel.transform.localPosition;
		iTween.MoveTo(UnitDefendListPanel, iTween.Hash("position", tempPos + new Vector3(1100,0,0), "islocal", true,  "time", 0.5f, "easetype", "EaseOutQuad"));
		
		
		PickPanelHandler p = UnitDefendListPanel.GetComponent<PickPanelHandler>();
		
		int number = p.unitSelectedList.Count;
		int army = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true).Count;
		
		
		if(number == army){
			defendLabel.text = "All Units";
		} else {
			defendLabel.text = number.ToString() + " / " + army.ToString() + " Units";
		}
		
		p.ClearPanel();
	}
	
	public void OnCheckAttackButton()
	{
	}
	
	public void OnCheckDefendButton()
	{
		
	}
	
	
	public void OnOkButton()
	{
		
		// campFlag stays true only when neither a single condition nor a list was loaded, which
		// means a new pair must be created.
		bool campFlag = currentCondition == null;
		print("IS NEW " + campFlag);
		
		if(campFlag)
		{
			campFlag = currentConditions.Count == 0;
		}
		
		print("IS NEW " + campFlag + "  " + currentConditions.Count);
		
		if(campFlag)
		{ // first time entering data, create 2 codition
			
			Condition condGer = new Condition();
			condGer.PlayerSide = PlayerSide.GERMAN;
			currentConditions.Add(condGer);
			Condition condUsa = new Condition();
			condUsa.PlayerSide = PlayerSide.ALLIES;
			currentConditions.Add(condUsa);
			
		}
		
		// Whatever was loaded, both conditions are forced to POINTS, and index 0 is set to German
		// and index 1 to Allies.
		currentConditions[0].Action = ConditionAction.POINTS;
		currentConditions[1].Action = ConditionAction.POINTS;
		
		currentConditions[0].PlayerSide = PlayerSide.GERMAN;
		currentConditions[1].PlayerSide = PlayerSide.ALLIES;
		
		
		List<int> cond = new List<int>();
		// Turns holds one entry, the last round index: 5 rounds gives [4]. Calling ToArray twice
		// gives each condition its own array.
		cond.Add(MenuManager.instance.scenarioRounds - 1);
		currentConditions[0].Turns = cond.ToArray();
		currentConditions[1].Turns = cond.ToArray();
		
		// this is THE END OF THE TURN
		currentConditions[0].HappensOnlyAtEndOfTurn = true;
		currentConditions[1].HappensOnlyAtEndOfTurn = true;
		
		// Existing consequences are detached before each condition gets a new VICTORY consequence
		// for its own side.
		foreach(Consequence cq in currentConditions[0].Consequences)
		{
			cq.Detach(false);
		}
		foreach(Consequence cq in currentConditions[1].Consequences)
		{
			cq.Detach(false);
		}
		
		// after detach, create a victory consequence per condition
		Consequence conseqGer = new Consequence();
		conseqGer.Action = ConsequenceAction.VICTORY;
		conseqGer.PlayerSide = PlayerSide.GERMAN;
		currentConditions[0].AddChild(conseqGer, false, false);
		print("ADD VICTORY CONSEQ " +conseqGer.Action );
		
		Consequence conseqUsa = new Consequence();
		conseqUsa.Action = ConsequenceAction.VICTORY;
		conseqUsa.PlayerSide = PlayerSide.ALLIES;
		currentConditions[1].AddChild(conseqUsa, false, false);
		
		
		// apply conditions to the game state if first time
		if(campFlag)
		{
				ScenarioCreator.instance.editorScenario.GameState.ConditionSet.AddChild(currentConditions[0], false, false);
				ScenarioCreator.instance.editorScenario.GameState.ConditionSet.AddChild(currentConditions[1], false, false);
		}
		
		
		// Approval passes the single condition if one was loaded, otherwise the list.
		if(currentCondition != null)
		{
			print("CURRENT NOT NULL");
			ConditionPanelManager.instance.ApproveCondition(currentCondition);
		}else
		{
			print("CURRENT MULTI ");
			ConditionPanelManager.instance.ApproveCondition(currentConditions);
		}
		
		// Both are reset so the next OK starts from whatever LoadCondition supplies next.
		currentCondition = null;
		currentConditions.Clear();
	
	}
	
	public void OnBackButton()
	{
		// Both pick panels return to first-load state with an empty selection, so the next open
		// selects every unit again.
		PickPanelHandler p = UnitAttackListPanel.GetComponent<PickPanelHandler>();
		p.SetFirstLoad(true);
		p.ClearUnitList();
		
		 p = UnitDefendListPanel.GetComponent<PickPanelHandler>();
		p.SetFirstLoad(true);
		p.ClearUnitList();

		
		ConditionPanelManager.instance.OnBack();
	}
	
	// THIS MAKE POINTS BY 100, REMEMBER THAT GG POINTS ARE 100 MULTIPLE AS MAX ((ATTENTION IN SLIDER))
	public void OnPointSlider()
	{
		// this is for steps value
		pointSlider.numberOfSteps = 100;
		// Maps the 0..1 slider to 0..500 points in 100 steps and rounds; a value of 0.5 shows
		// "250".
		pointsLabel.text = Mathf.RoundToInt(500*pointSlider.value).ToString();
		
		
	}
	
	public void AddConsequencesButton()
	{
		conseqPanel.gameObject.SetActive(true);
		print("CONSEQ SIDE IS " + attackSide.ToString());
		// The consequence panel is given the attacking side.
		conseqPanel.currentConditionSide = attackSide;
	}
	
	public void CloseConsequencesButton()
	{
		conseqPanel.gameObject.SetActive(false);
	}
	
	public void OnRoundBox()
	{
		
		// Hidden toggles, those beyond the scenario's rounds, are skipped; active ones get a green
		// label when checked and a white one when not.
		foreach(UIToggle toggle in roundCheckboxes)
		{
			if(toggle.gameObject.activeSelf)
			{
				if(toggle.value)
				{
					UILabel lab = toggle.GetComponentInChildren<UILabel>();
					lab.color = new Color(0.5f, 1f, 0.1f);
				}else
				{
					UILabel lab = toggle.GetComponentInChildren<UILabel>();
					lab.color = new Color(1f, 1f, 1f);
				}
			}
		}
		
	}
	
	public void SetSide(PlayerSide atSide)
	{
		attackSide = atSide;
		// Any side other than GERMAN makes GERMAN the defender.
		defendSide = atSide == PlayerSide.GERMAN ? PlayerSide.ALLIES : PlayerSide.GERMAN;
	}
	
	public void SetNumEvent(int e)
	{
		// Event numbers 0 to 9 get labels; any other value leaves the label unchanged.
		if(e == 0)
		{
			numEventLabel.text = "Primary Event";
		}else if(e == 1)
		{
			numEventLabel.text = "Secondary Event";
		}else if(e == 2)
		{
			numEventLabel.text = "Extra Event 1.";
		}else if(e == 3)
		{
			numEventLabel.text = "Extra Event 2.";
		}else if(e == 4)
		{
			numEventLabel.text = "Extra Event 3.";
		}else if(e == 5)
		{
			numEventLabel.text = "Extra Event 4.";
		}else if(e == 6)
		{
			numEventLabel.text = "Extra Event 5.";
		}else if(e == 7)
		{
			numEventLabel.text = "Extra Event 6.";
		}else if(e == 8)
		{
			numEventLabel.text = "Extra Event 7.";
		}else if(e == 9)
		{
			numEventLabel.text = "Extra Event 8.";
		}
		
		
	}
		
	
}
