/*
 * Drives an editor panel that sets the consequences of a scenario condition. Each checkbox in
 * checkboxList is paired by index with a group in optionSet and with one ConsequenceAction.
 * GetConsequenceList builds Consequence objects from the ticked boxes, the sliders, the side
 * toggles and the stored selections, and LoadConsequences does the reverse. Two selection panels
 * slide in and out with iTween, and panelBusy stops a new slide from starting until the tween's
 * completion callback clears it. The selection lists are filled by the panel close handlers or by
 * LoadConsequences, and GetConsequenceList empties them once it has read them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsequencesPanelHandler : MonoBehaviour 
{		
	public GameObject[] optionSet;		
	public UIToggle[] checkboxList;
	
	public UIToggle[] sideCard;
	public UIToggle[] sideDialog;
	
	public ToggleFix sidePoints;
	public ToggleFix sideVictory;
	
	public SelectOptionPanelHandler selectOptionPanel;
	public SelectOptionPanelHandler selectOptionSideObjectivePanel;
		
	public UISlider sliderPoints;
	public UILabel labelPoints;
	
	public UISlider sliderAggress;
	public UILabel labelAggress;
	
	
	public List<RecruitmentOption> optionList = new List<RecruitmentOption>(); //Set by select option panel	
	public List<RecruitmentOption> optionSideObjectiveList = new List<RecruitmentOption>(); //Set by side objective select panel
	
	/// <summary>
	/// Filled by LoadConsequences and turned into the actors of an UNITS_UNFREEZE consequence by
	/// GetConsequenceList, which then empties it.
	/// </summary>
	public List<Unit> frozenUnitList = new List<Unit>();
	
	
	/// <summary>
	/// Cast to int to pick the army in GameState.Armies whose options are listed, and stored as the
	/// side of a SIDE_OBJECTIVE consequence.
	/// </summary>
	public PlayerSide currentConditionSide;
	
	/// <summary>
	/// Set when a slide tween starts and cleared only by the iTween oncomplete callbacks; while it
	/// is true, open and close calls still update selections but skip the movement.
	/// </summary>
	bool panelBusy = false;
		
	void OnEnable()
	{
	}
	
	
	#region toggles
	public void OnToggleConseq()
	{
		print("IN CLICK CONSEQ");
		// Index i pairs checkboxList[i] with optionSet[i], so optionSet needs at least as many
		// entries as checkboxList. SetActive is called only when the state actually changes.
		for(int i=0;i<checkboxList.Length;i++)
		{
			if(checkboxList[i].value)
			{
				if(!optionSet[i].activeSelf)
				{
					optionSet[i].SetActive(true);					
				}
			}
			else
			{
				if(optionSet[i].activeSelf)
				{
                    optionSet[i].SetActive(false);
					
				}
			}
		}
		
	}
	#endregion	
	
	#region SelectCondition
	
	//When unlock options is selected
	public void OnSelectOptionPanel()
	{
		// isPanelOpen is set here, so a second click does not load the options into the panel
		// again.
		if(!selectOptionPanel.isPanelOpen)		
		{		
			selectOptionPanel.isPanelOpen=true;
			if(optionList.Count>0)
			{
				// Preselects the option already chosen, if any, so the panel opens showing it.
				selectOptionPanel.currentOption = optionList[0];
			}
			if(!panelBusy)
			{
				panelBusy = true;			
				// Slides the panel down 798 local units over 0.5 s, and the close handler moves it
				// up by the same amount. Open and close must therefore alternate, or the panel
				// drifts from its resting place.
				iTween.MoveTo(selectOptionPanel.gameObject, iTween.Hash( "position", selectOptionPanel.transform.localPosition + new Vector3(0,-798,0),"islocal",true, "time",0.5f,  "easetype", "EaseOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "SelectOptionDone"));			
			}
			
			// In multiplayer the army is searched for RecruitmentTile entries. Otherwise it is
			// searched for RecruitmentOption entries. Both use the army at index
			// currentConditionSide.
			if(ScenarioCreator.instance.editorScenario.GameState.IsMultiplayer)
			{
				List<RecruitmentTile> con = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)currentConditionSide].FindAll<RecruitmentTile>(null,null,true);
				
				print("REC LIST "+con.Count);
				foreach(RecruitmentTile op in con)
				{
                    print("LOAD TILE " + op.Name);
					selectOptionPanel.LoadRecruitTile(op);
				}
				
			}
			else
			{
				List<RecruitmentOption> con = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)currentConditionSide].FindAll<RecruitmentOption>(null,null,true);
				
				print("REC LIST "+con.Count);
				foreach(RecruitmentOption op in con)
				{
                    print("LOAD TILE " + op.Name);
					selectOptionPanel.LoadOption(op);
				}
			}
		}
	}
	
	public void OnCloseSelectOptionPanel()
	{
		if(!panelBusy)
		{
			panelBusy = true;				
			iTween.MoveTo(selectOptionPanel.gameObject, iTween.Hash( "position", selectOptionPanel.transform.localPosition + new Vector3(0,798,0),"islocal",true, "time",0.5f,  "easetype", "EaseOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "SelectOptionDone"));			
		}
    
		//Set option
		
		if(ScenarioCreator.instance.editorScenario.GameState.IsMultiplayer)
		{
			// Only one option is kept. If nothing was selected, the earlier choice in optionList
			// stays as it was.
			if(selectOptionPanel.currentAreaSelected!=null)
			{
				optionList.Clear();
				optionList.Add(selectOptionPanel.currentAreaSelected.optionReference);
			}
		}
		else
		{
			if(selectOptionPanel.currentOptionSelected!=null)
			{
				optionList.Clear();
				optionList.Add(selectOptionPanel.currentOptionSelected.optionReference);
			}
		}
		
		// Runs after the selection has been read, because ResetPanel may discard it.
		selectOptionPanel.ResetPanel();
		selectOptionPanel.currentOption = null;
	}
		
	/// <summary>
	/// Called by name through iTween's "oncomplete" string, so renaming it breaks the unlock of
	/// panelBusy.
	/// </summary>
	public void SelectOptionDone()
	{
		panelBusy = false;
	}
	
	public void SelectOptionSideObjectiveDone()
	{
		panelBusy = false;
	}
	
	public void OnSelectFreezeButton()
	{
		print("GO TO FREEZE "+currentConditionSide.ToString());
        // This panel is registered before the state change so that the freeze-selection state can
        // find the panel it works for.
        MenuManager.instance.currentConsequencePanel = this;
        GameState_Manager.instance.GoToState(GameState_Manager.instance.S_GameStateSelectFreeze);
	}
	
	public void OnSelectOptionSideObjectivePanel()
	{		
		if(!selectOptionSideObjectivePanel.isPanelOpen)		
		{					
			selectOptionSideObjectivePanel.isPanelOpen=true;
			if(optionSideObjectiveList.Count>0)
			{
				print("THERE IS AN OPT ALREADY ");
				selectOptionSideObjectivePanel.currentOption = optionSideObjectiveList[0];
			}
			if(!panelBusy)
			{
				panelBusy = true;			
				iTween.MoveTo(selectOptionSideObjectivePanel.gameObject, iTween.Hash( "position", selectOptionSideObjectivePanel.transform.localPosition + new Vector3(0,-798,0),"islocal",true, "time",0.5f,  "easetype", "EaseOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "SelectOptionDone"));			
			}
			
			// Lists every repository option of currentConditionSide that holds no Unit children.
			// Each one is loaded as a new RecruitmentOption that carries only its name in Src.
			List<RecruitmentOption> con = XmlGameEntity.GetAllFromRepository<RecruitmentOption>(true,false);
			List<RecruitmentOption> con2 = con.FindAll(x=>x.PlayerSide == currentConditionSide);
			con2 = con2.FindAll(x=>x.FindAll<Unit>(null,null,true).Count==0);
			
			foreach(RecruitmentOption op in con2)
			{
                print("LOAD OPTION " + op.Name);
                selectOptionSideObjectivePanel.LoadOption(new RecruitmentOption { Src = op.Name });
			}
		}
	}
	
	public void OnCloseSelectOptionSideObjectivePanel()
	{
		if(!panelBusy)
		{
			panelBusy = true;				
			iTween.MoveTo(selectOptionSideObjectivePanel.gameObject, iTween.Hash( "position", selectOptionSideObjectivePanel.transform.localPosition + new Vector3(0,798,0),"islocal",true, "time",0.5f,  "easetype", "EaseOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "SelectOptionSideObjectiveDone"));			
		}
        
		
		//Set option
		if(selectOptionSideObjectivePanel.currentOptionSelected!=null)
		{
			// Keeps a single side-objective option, replacing any earlier one.
			optionSideObjectiveList.Clear();
			optionSideObjectiveList.Add(selectOptionSideObjectivePanel.currentOptionSelected.optionReference);
		}		
		selectOptionSideObjectivePanel.ResetPanel();
		selectOptionSideObjectivePanel.currentOption = null;
	}
	#endregion
	
	
	#region other
		
	public void OnSliderPoints()
	{
		print("IN SLIDER CHANGE "+sliderPoints.value);
		// Turns the slider's 0–1 value into a 0–100 whole number; for example, 0.456 becomes 45.6,
		// which shows as "46".
		labelPoints.text = Mathf.RoundToInt(sliderPoints.value*100).ToString(); 
	}
	public void OnSliderAggressivity()
	{
		labelAggress.text = Mathf.RoundToInt(sliderAggress.value*100).ToString(); 
	}
	#endregion	
	
	/// <summary>
	/// Fixed mapping: boxes 0–9 give CARD, DIALOG, ITEMS_APPEAR, UNITS_APPEAR, OPTIONS_UNLOCK,
	/// UNITS_UNFREEZE, POINTS, AGGRESSIVITY, VICTORY and SIDE_OBJECTIVE, in that order.
	/// LoadConsequences relies on the same mapping. Reading a list also clears it, so a second call
	/// returns empty actors.
	/// </summary>
	public List<Consequence> GetConsequenceList()
	{
		List<Consequence> consequences = new List<Consequence>();
		
		Consequence tempConse = new Consequence();
		
		if(checkboxList[0].value)
		{			            
			tempConse = new Consequence();
			tempConse.Action = ConsequenceAction.CARD;
			consequences.Add(tempConse);
		}
		if(checkboxList[1].value)
		{			
			tempConse = new Consequence();
			tempConse.Action = ConsequenceAction.DIALOG;
			consequences.Add(tempConse);
		}
		if(checkboxList[2].value)
		{			
			tempConse = new Consequence();
			tempConse.Action = ConsequenceAction.ITEMS_APPEAR;
			consequences.Add(tempConse);
		}
		if(checkboxList[3].value)
		{
			tempConse = new Consequence();
			tempConse.Action = ConsequenceAction.UNITS_APPEAR;
			consequences.Add(tempConse);
		}
		if(checkboxList[4].value)
		{
			tempConse = new Consequence();			
			tempConse.Action = ConsequenceAction.OPTIONS_UNLOCK;
			// ToArray copies the entries first, so clearing the list does not empty the
			// consequence's actors.
			tempConse.Actors = optionList.ToArray();	
			optionList.Clear(); //Hack to not have to redo everything...
			consequences.Add(tempConse);
		}
		if(checkboxList[5].value)
		{
			tempConse = new Consequence();			
			tempConse.Action = ConsequenceAction.UNITS_UNFREEZE;
			tempConse.Actors = frozenUnitList.ToArray();
			foreach(Unit un in frozenUnitList)
			{
				print("UNIT IN LIST "+ un.Name);			
			}
			consequences.Add(tempConse);
			frozenUnitList.Clear(); //Hack to not have to redo everything...
		}
		if(checkboxList[6].value)
		{			
			tempConse = new Consequence();
			tempConse.Action = ConsequenceAction.POINTS;
			// Quantity is parsed from the label text, so the label must hold an integer, as
			// OnSliderPoints, LoadConsequences and ResetPanel write it.
			tempConse.Quantity = int.Parse(labelPoints.text);
			
			// A true toggle means GERMAN and a false one means ALLIES. The VICTORY block below
			// uses the same rule.
			if(sidePoints.value)
			{
				tempConse.PlayerSide = PlayerSide.GERMAN;					
			}
			else
			{
				tempConse.PlayerSide = PlayerSide.ALLIES;					
			}
			consequences.Add(tempConse);
		}
		if(checkboxList[7].value)
		{
			tempConse = new Consequence();
			tempConse.Action = ConsequenceAction.AGGRESSIVITY;
			// Reads the slider directly rather than the label, using the same ×100 rounding as
			// OnSliderAggressivity.
			tempConse.Quantity = Mathf.RoundToInt(sliderAggress.value*100);
			consequences.Add(tempConse);
		}
		if(checkboxList[8].value)
		{
			tempConse = new Consequence();
			tempConse.Action = ConsequenceAction.VICTORY;			
			if(sideVictory.value)
			{
				tempConse.PlayerSide = PlayerSide.GERMAN;					
			}
			else
			{
				tempConse.PlayerSide = PlayerSide.ALLIES;					
			}			
			consequences.Add(tempConse);
		}
		if(checkboxList[9].value)
		{
			tempConse = new Consequence();
			tempConse.Action = ConsequenceAction.SIDE_OBJECTIVE;	
			tempConse.PlayerSide = currentConditionSide;			
			// A child is added only when a side-objective option was chosen, but the list is
			// cleared either way.
			if(optionSideObjectiveList.Count>0)
			{
				tempConse.AddChild(optionSideObjectiveList[0],false,false);
			}
			optionSideObjectiveList.Clear();
			consequences.Add(tempConse);
		}
		return consequences;
	}
	
	/// <summary>
	/// Only ticks boxes and never clears them, so ResetPanel is needed first for a clean state. The
	/// final OnToggleConseq shows the groups for the ticked boxes.
	/// </summary>
	public void LoadConsequences(List<Consequence> conseqList)
	{
		print("IN LOAD CONSEQU");
		foreach(Consequence cond in conseqList)
		{
			if(cond.Action==ConsequenceAction.CARD)
			{
				checkboxList[0].value = true;	
			}
			else if(cond.Action==ConsequenceAction.DIALOG)
			{
				checkboxList[1].value = true;	
			}
			else if(cond.Action==ConsequenceAction.ITEMS_APPEAR)
			{
				checkboxList[2].value = true;	
			}
			else if(cond.Action==ConsequenceAction.UNITS_APPEAR)
			{
				checkboxList[3].value = true;	
			}
			else if(cond.Action==ConsequenceAction.OPTIONS_UNLOCK)
			{
				checkboxList[4].value = true;
				optionList.Clear();
				// Only the first actor is kept. The "as" cast gives null if that actor is not a
				// RecruitmentOption.
				if(cond.Actors.Length>0)
				{
					optionList.Add(cond.Actors[0] as RecruitmentOption);
				}
			}
			else if(cond.Action==ConsequenceAction.UNITS_UNFREEZE)
			{
				checkboxList[5].value = true;
				frozenUnitList.Clear();
				// The foreach casts each actor to Unit, so every actor must be a Unit or the loop
				// throws.
				foreach(Unit unit in cond.Actors)
				{
					print("ADD FROZEN UNIT "+unit.Name);
					frozenUnitList.Add(unit);
				}
			}
			else if(cond.Action==ConsequenceAction.POINTS)
			{
				checkboxList[6].value = true;
				// Reverses the ×100 scaling; for example, a Quantity of 75 gives slider 0.75 and
				// label "75".
				sliderPoints.value = (float)cond.Quantity / 100f;
				labelPoints.text = cond.Quantity.ToString();
				if(cond.PlayerSide==PlayerSide.GERMAN)
				{
					print("IN SIDE GERMAN");
					sidePoints.SetBothBoxesValue(true);
				}
				else
				{
					print("IN SIDE ALLIES");
					sidePoints.SetBothBoxesValue(false);
				}
			}
			else if(cond.Action==ConsequenceAction.AGGRESSIVITY)
			{
				checkboxList[7].value = true;
				sliderAggress.value = (float)cond.Quantity / 100f;
				labelAggress.text = cond.Quantity.ToString();
			}
			else if(cond.Action==ConsequenceAction.VICTORY)
			{
				checkboxList[8].value = true;
				if(cond.PlayerSide==PlayerSide.GERMAN)
				{
					print("IN SIDE GERMAN");
					sideVictory.SetBothBoxesValue(true);
				}
				else
				{
					print("IN SIDE ALLIES");
					sideVictory.SetBothBoxesValue(false);
				}
			}
			else if(cond.Action==ConsequenceAction.SIDE_OBJECTIVE)
			{
				checkboxList[9].value = true;	
				// Reads the nullable PlayerSide with Value, so a SIDE_OBJECTIVE consequence must
				// carry a side.
				currentConditionSide = cond.PlayerSide.Value;
				optionSideObjectiveList.Clear();
				List<RecruitmentOption> opts = (cond as Consequence).FindAll<RecruitmentOption>(null,null,true);
				foreach(RecruitmentOption op in opts)
				{
					optionSideObjectiveList.Add(op);
				}
			}
		}
		
		OnToggleConseq();
	}
	
	/// <summary>
	/// Both sliders go to 1, so both labels read "100". Every box is unticked and every group
	/// hidden, while the stored selection lists are left as they are.
	/// </summary>
	public void ResetPanel()
	{
		print("RESET CONSEQ");
		sliderPoints.value = 1;
		labelPoints.text = Mathf.RoundToInt(sliderPoints.value*100).ToString();
		
		sliderAggress.value = 1;
		labelAggress.text = Mathf.RoundToInt(sliderAggress.value*100).ToString();
		
		foreach(UIToggle toggle in checkboxList)
		{
			toggle.value = false; 	
		}
		foreach(GameObject go in optionSet)
		{
			go.SetActive(false);
		}
	}
}
