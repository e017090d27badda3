using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the condition panel with the "Survive" action.
/// </summary>
public class SurvivePanelHandler : MonoBehaviour {
    /// <summary>
    /// The panel for the unit choice.
    /// </summary>
    public GameObject surviveListPanel;
    
    /// <summary>
    /// The panel for the consequence choice.
    /// </summary>
    public ConsequencesPanelHandler conseqPanel;
    
    /// <summary>
    /// The label to show the units that are commanded by this condition.
    /// </summary>
    public UILabel attackLabel;

    /// <summary>
    /// The flag for the side that survives.
    /// </summary>
    public UISprite attackFlag;
    
    /// <summary>
    /// The consequence label to show the consequences that are triggered by the successful outcome of this condition.
    /// </summary>
    public UILabel conseqListLabel;

    /// <summary>
    /// The list of toggles for the game turn choice.
    /// </summary>
    public UIToggle[] roundCheckboxes;
    
    /// <summary>
    /// Label for the game turn.
    /// </summary>
    public UILabel numEventLabel;
    
    /// <summary>
    /// The slider to control the number of commanded units.
    /// </summary>
    public UISlider unitSlider;

    /// <summary>
    /// The label that shows the condition units in respect to all units.
    /// </summary>
    public UILabel atLeastLabel;

    /// <summary>
    /// The unit panel handler, to choose the units to render this condition true.
    /// </summary>
    public PickPanelHandler unitPickPanel;

    /// <summary>
    /// Whether the condition needs to be true for at least one game turn only or all of the selected ones.
    /// </summary>
    private bool checkAnytime;

    /// <summary>
    /// The player side that needs to survive to render this condition true.
    /// </summary>
    private PlayerSide surviveSide;

    /// <summary>
    /// Whether the panel is busy with a panel opening/closing animation or not.
    /// </summary>
    private bool panelBusy;

    /// <summary>
    /// The tallied condition if the condition set has already been defined.
    /// </summary>
    private Condition currentCondition;

    /// <summary>
    /// How many times an event for this condition can happen.
    /// </summary>
    private int iterations = 1;

    /// <summary>
    /// Deactivates the panel if active at the beginning.
    /// </summary>
    void Awake() {
        // The panel starts hidden and shows only when a caller activates it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Handles the game turn list of checkboxes.
    /// </summary>
    void OnEnable() {
        print("INSEDE ENABLE IIIIIIIIIIIIIIIIIIPOOOOOOOOOOOOOPOOOOOOOOOOOOOOOOOOOOPOOOOOOOOOOOOOOOOOO");
        // roundCheckboxes needs at least scenarioRounds entries. If no visible turn box is ticked,
        // the last turn is ticked and its label turned green.
        bool first = true;
        int numRounds = MenuManager.instance.scenarioRounds;
        for(int i = 0; i < numRounds; i++) {
            roundCheckboxes[i].gameObject.SetActive(true);
            if(roundCheckboxes[i].value) {
                first = false;
                print("POS " + i + "IS TRUEEEEEEEEEEEEEEEEEEEEEEEEEEEEE");
            }
            if(i==(numRounds -1) && first) {
                roundCheckboxes[i].value = true;
                UILabel l = roundCheckboxes[i].GetComponentInChildren<UILabel>();
                l.color = new Color(0.5f, 1f, 0.1f);
            }
            
        }
        // Boxes past the scenario's turn count are hidden.
        for(int i = numRounds; i < roundCheckboxes.Length; i++) {
            roundCheckboxes[i].gameObject.SetActive(false);
        }
        
        attackLabel.text = "All Units";
        unitSlider.value = 1f;
        // A fresh panel means the whole army with the slider at 1, so the label shows the army
        // size over itself, for example "6 / 6".
        atLeastLabel.text = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)surviveSide].FindAll<Unit>().Count + " / " + ScenarioCreator.instance.editorScenario.GameState.Armies[(int)surviveSide].FindAll<Unit>().Count;
    }

    /// <summary>
    /// Loads the condition variables if the condition is already defined and adds it to the condition set with the approval signal.
    /// </summary>
    /// <param name="cond">The tallied condition.</param>
    public void LoadCondition(Condition cond) {
        currentCondition = cond;
        // The side must be set before the army lookups below, which index Armies by it.
        surviveSide = cond.PlayerSide;
        PickPanelHandler pLHandler = surviveListPanel.GetComponent<PickPanelHandler>();
        pLHandler.unitSelectedList.Clear();
        foreach(Unit u in cond.Actors) {
            pLHandler.unitSelectedList.Add(u);
        }
        List<Unit> temp = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)surviveSide].FindAll<Unit>();
        attackLabel.text = pLHandler.unitSelectedList.Count + " / " + temp.Count;
        unitSlider.numberOfSteps = pLHandler.unitSelectedList.Count + 1;
        // The slider has count+1 steps so it can land on every value from 0 to count, and its
        // value is the stored quantity as a fraction. For example, 2 of 4 units gives 5 steps and
        // a value of 0.5.
        unitSlider.value = (float)cond.ActorsQuantity.Value / (float)pLHandler.unitSelectedList.Count;
        atLeastLabel.text = (float)(cond.ActorsQuantity.Value) + " / " + pLHandler.unitSelectedList.Count;
        
        int numRounds = MenuManager.instance.scenarioRounds;
        for(int i = 0; i < numRounds; i++) {
            roundCheckboxes[i].value = false;
            UILabel la = roundCheckboxes[i].GetComponentInChildren<UILabel>();
            la.color = new Color(1f, 1f, 1f);
        }
        // Stored turns are the boxes' 0-based indexes, as OnOkButton saves them.
        foreach(int i in cond.Turns) {
            print("CHECK INDEX IS " + i);
            roundCheckboxes[i].value = true;
            UILabel la = roundCheckboxes[i].GetComponentInChildren<UILabel>();
            la.color = new Color(0.5f, 1f, 0.1f);
        }

        // The consequences panel is filled from the loaded condition.
        conseqPanel.LoadConsequences(cond.Consequences);
    } 

    /// <summary>
    /// Handles the opening animation for the unit list panel.
    /// </summary>
    public void OnPickAttackButton() {
        // panelBusy blocks a second open while the slide tween runs. PanelMoveDone clears it
        // through the tween's oncomplete callback.
        if(!panelBusy) {
            panelBusy = true;
            List<Unit> uList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)surviveSide].FindAll<Unit>();

            PickPanelHandler pLHandler = surviveListPanel.GetComponent<PickPanelHandler>();
            pLHandler.SetSide(surviveSide);
            pLHandler.LoadUnitList(uList);
            Vector3 initPos = surviveListPanel.transform.localPosition;
            // Slides the list 1100 local units left over 0.5 s. OnCloseAttackPanel moves it back
            // by the same amount.
            iTween.MoveTo(surviveListPanel, iTween.Hash("position", initPos + new Vector3(-1100f, 0f, 0f), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad", "oncompletetarget", gameObject, "oncomplete", "PanelMoveDone"));
        }
    }

    /// <summary>
    /// Toggles off the procedure for the unit list panel.
    /// </summary>
    public void OnCloseAttackPanel() {
        Vector3 initPos = surviveListPanel.transform.localPosition;
        iTween.MoveTo(surviveListPanel, iTween.Hash("position", initPos + new Vector3(1100f, 0f, 0f), "islocal", true, "time", 0.5f, "easetype", "EaseOutQuad"));
        PickPanelHandler pLHandler = surviveListPanel.GetComponent<PickPanelHandler>();
        // A selection equal to the whole army is shown as "All Units".
        int count1 = pLHandler.unitSelectedList.Count;
        int count2 = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)surviveSide].FindAll<Unit>().Count;
        if(count1 == count2) {
            attackLabel.text = "All Units";
        } else {
            attackLabel.text = count1.ToString() + " / " + count2.ToString() + " Units";
        }
        pLHandler.ClearPanel();
        pLHandler.ClearPanel();
        // The step count and the label are refreshed for the new selection size.
        OnUnitSlider();
    }

    /// <summary>
    /// Completes the process of opening/closing the unit list panel.
    /// </summary>
    private void PanelMoveDone() {
        panelBusy = false;
    }
    
    public void OnCheckAttackButton() {
    }

    /// <summary>
    /// Handles the number of units that are commanded by this condition.
    /// </summary>
    public void OnUnitSlider() {
        // An empty selection stands for the whole army. The shown count is the slider fraction
        // times the unit count, rounded by Mathf.RoundToInt, which rounds halves to even. For
        // example, 5 units at 0.6 gives "3 / 5", and 3 units at 0.5 gives 1.5, shown as 2.
        if(unitPickPanel.unitSelectedList.Count > 0) {
            unitSlider.numberOfSteps = unitPickPanel.unitSelectedList.Count + 1;
            atLeastLabel.text = (Mathf.RoundToInt(unitPickPanel.unitSelectedList.Count * unitSlider.value)).ToString() + " / " + unitPickPanel.unitSelectedList.Count;
        } else {
            List<Unit> uList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)surviveSide].FindAll<Unit>();
            unitSlider.numberOfSteps = uList.Count + 1;
            atLeastLabel.text = (Mathf.RoundToInt(uList.Count * unitSlider.value)).ToString() + " / " + uList.Count;
        }
    }

    public void OnOkButton() {
        // A loaded condition is edited in place. Only a new one is added to the condition set
        // further down.
        bool bNew = currentCondition == null;
        if(bNew){
            currentCondition = new Condition();
        }

        currentCondition.Action = ConditionAction.SURVIVE;
        currentCondition.PlayerSide = surviveSide;
        PickPanelHandler pLHandler = surviveListPanel.GetComponent<PickPanelHandler>();
        if(pLHandler.unitSelectedList.Count > 0) {
            currentCondition.Actors = pLHandler.unitSelectedList.ToArray();
            // Uses the same rounding as the slider label, so the saved quantity matches what was
            // shown.
            currentCondition.ActorsQuantity = Mathf.RoundToInt(pLHandler.unitSelectedList.Count * unitSlider.value);
        } else {
            currentCondition.Actors = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)surviveSide].FindAll<Unit>().ToArray();
            currentCondition.ActorsQuantity = Mathf.RoundToInt(ScenarioCreator.instance.editorScenario.GameState.Armies[(int)surviveSide].FindAll<Unit>().Count * unitSlider.value);
        }
        // Resets the picker so its next opening starts from a fresh list.
        pLHandler.SetFirstLoad(true);
        pLHandler.ClearUnitList();

        int numRounds = MenuManager.instance.scenarioRounds;
        List<int> actualTurns = new List<int>();
        // Ticked boxes are stored by their 0-based index, and the boxes are then reset so only the
        // last turn stays ticked. If nothing was ticked, the last turn is stored.
        for(int i = 0; i < numRounds; i++) {
            roundCheckboxes[i].gameObject.SetActive(true);
            if(roundCheckboxes[i].value) {
                actualTurns.Add(i);
            }
            if(i==(numRounds-1)) {
                roundCheckboxes[i].value = true;
                UILabel l = roundCheckboxes[i].GetComponentInChildren<UILabel>();
                l.color = new Color(0.5f, 1f, 0.1f);
                if (actualTurns.Count == 0) {
                    actualTurns.Add(i);
                }
            } else {
                roundCheckboxes[i].value = false;
                UILabel l = roundCheckboxes[i].GetComponentInChildren<UILabel>();
                l.color = new Color(1f, 1f, 1f);
            }
        }
        
        currentCondition.Turns = actualTurns.ToArray();
        // Survival is evaluated only at the end of a turn.
        currentCondition.HappensOnlyAtEndOfTurn = true;

        // The old consequences are detached before the panel's list is attached, so an edited
        // condition holds only the panel's current set.
        foreach(Consequence c in currentCondition.Consequences) {
            c.Detach(false);
        }

        List<Consequence> conseqList = conseqPanel.GetConsequenceList();
        foreach (Consequence c in conseqList) {
            print("ADD CONSEQUENCE " + c.Action); 
            currentCondition.AddChild(c, false, false);
        }
        
        if(bNew) {
            ScenarioCreator.instance.editorScenario.GameState.ConditionSet.AddChild(currentCondition, false, false); 
        }
        // The consequences panel is reset only after its list has been read.
        conseqPanel.ResetPanel();
        ConditionPanelManager.instance.ApproveCondition(currentCondition);
    }

    /// <summary>
    /// Closes the survive condition panel without tallying the condition.
    /// </summary>
    public void OnBackButton() {
        PickPanelHandler pLHandler = surviveListPanel.GetComponent<PickPanelHandler>();
        pLHandler.SetFirstLoad(true);
        pLHandler.ClearUnitList();
        ConditionPanelManager.instance.OnBack();
    }

    /// <summary>
    /// Opens the consequence panel.
    /// </summary>
    public void AddConsequencesButton() {
        conseqPanel.gameObject.SetActive(true); 
        conseqPanel.currentConditionSide = surviveSide; 
    }
    
    /// <summary>
    /// Closes the consequence panel.
    /// </summary>
    public void CloseConsequencesButton() {
        conseqPanel.gameObject.SetActive(false); 
    }

    /// <summary>
    /// Updates the game turn checkboxes.
    /// </summary>
    public void OnRoundBox() {
        foreach (UIToggle toggle in roundCheckboxes) {
            if (toggle.gameObject.activeSelf) {
                if (toggle.value) {
                    UILabel l = toggle.GetComponentInChildren<UILabel>();
                    l.color = new Color(0.5f, 1f, 0.1f);
                } else {
                    UILabel l = toggle.GetComponentInChildren<UILabel>();
                    l.color = new Color(1f, 1f, 1f);
                }
            }
            
        }
    }

    /// <summary>
    /// Sets the flag according to the player side that needs to win.
    /// </summary>
    /// <param name="sSide">The player side that needs to survive.</param>
    public void SetSide(PlayerSide sSide) {
        surviveSide = sSide;
        // Every side other than GERMAN shows the US flag.
        if(sSide==PlayerSide.GERMAN) {
            attackFlag.spriteName = "ico_ge";
        } else {
            attackFlag.spriteName = "ico_us";
        }
    }
    
    /// <summary>
    /// Updates the game turn choice.
    /// </summary>
    /// <param name="e">The game turn.</param>
    public void SetNumEvent(int e) {
        // Values outside 0–9 leave the label unchanged.
        if(e==0) {
            numEventLabel.text = "Primary Event";
        } else if(e == 1) {
            numEventLabel.text = "Secondary Event";
        } else if(e == 2) {
            numEventLabel.text = "Extra Event 1.";
        } else if(e == 3) {
            numEventLabel.text = "Extra Event 2.";
        } else if(e == 4) {
            numEventLabel.text = "Extra Event 3.";
        } else if(e == 5) {
            numEventLabel.text = "Extra Event 4.";
        } else if(e == 6) {
            numEventLabel.text = "Extra Event 5.";
        } else if(e == 7) {
            numEventLabel.text = "Extra Event 6.";
        } else if(e == 8) {
            numEventLabel.text = "Extra Event 7.";
        } else if(e == 9) {
            numEventLabel.text = "Extra Event 8.";
        }
    }
}
