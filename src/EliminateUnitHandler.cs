/*
 * Edits an ELIMINATE victory condition in the scenario editor. LoadCondition fills the form from
 * an existing condition, the pick panels slide in to choose attacking and defending units, and the
 * sliders set how many targets must fall. OnOkButton writes everything back into a Condition. Set
 * the sides first with SetSide or LoadCondition, because every unit count reads the army at index
 * (int)attackSide or (int)defendSide. If currentCondition is null when OnOkButton runs, a new
 * condition is created and added to the scenario's ConditionSet; otherwise the loaded one is
 * edited in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EliminateUnitHandler : MonoBehaviour
{
    public GameObject UnitAttackListPanel;
    public GameObject UnitDefendListPanel;
    public ConsequencesPanelHandler conseqPanel;
    public UILabel attackLabel;
    public UILabel defendLabel;
    public UISlider attackSlider;
    public UISlider defendSlider;
    public UILabel attackAtLeastLabel;
    public UILabel defendAtLeastLabel;
    public UISprite attackFlag;
    public UISprite defendFlag;
    public UILabel conseqListLabel;
    /// <summary>
    /// Round toggles, one per scenario round. Only the first MenuManager.instance.scenarioRounds
    /// are shown, and their indexes are what Condition.Turns stores.
    /// </summary>
    public UIToggle[] roundCheckboxes;
    /// <summary>
    /// Its value is the inverse of Condition.HappensOnlyAtEndOfTurn, both when loading and when
    /// saving.
    /// </summary>
    public ToggleFix whenToCheck;
    public UILabel numEventLabel;
    public PickPanelHandler attackPickPanel;
    public PickPanelHandler defendPickPanel;
    

    private PlayerSide attackSide;
    private PlayerSide defendSide;
    /// <summary>
    /// Set when a pick panel starts sliding in and cleared by PanelMoveDone, so a second open click
    /// during the tween is ignored.
    /// </summary>
    private bool panelBusy = false;
    /// <summary>
    /// Null means OnOkButton will create a new condition. LoadCondition sets it, and OnOkButton
    /// clears it after saving.
    /// </summary>
    private Condition currentCondition;
    private int iterations=1;
    

    void Awake()
    {
        // Starts hidden. The panel is shown by activating the GameObject, which runs OnEnable.
        gameObject.SetActive(false);
    }

    void OnEnable()
    {

        print("INSEDE ENABLE IIIIIIIIIIIIIIIIIIPOOOOOOOOOOOOOPOOOOOOOOOOOOOOOOOOOOPOOOOOOOOOOOOOOOOOO");
        // Makes sure at least one round is ticked: if none of the visible boxes is set, the last
        // round's box is ticked and turned green.
        bool noCheck = true;
        int x = MenuManager.instance.scenarioRounds;
        for (int i = 0; i < x; i++)
        {
            roundCheckboxes[i].gameObject.SetActive(true);
            if (roundCheckboxes[i].value)
            {
                noCheck = false;
                print("POS " + i + "IS TRUEEEEEEEEEEEEEEEEEEEEEEEEEEEEE");
            }
            if (i == x - 1)
                if (noCheck)
                {
                    roundCheckboxes[i].value = true;
                    UILabel l = roundCheckboxes[i].GetComponentInChildren<UILabel>();
                    l.color = new Color(0.5f, 1f, 0.1f);
                }
        }
        // Hides boxes beyond the scenario's round count so they can't be chosen.
        for (int i = x; i < roundCheckboxes.Length; i++)
        {
            roundCheckboxes[i].gameObject.SetActive(false);
        }
        // Resets to the default of all units with both sliders at full, so every unit must be
        // eliminated.
        attackLabel.text = "All Units";
        defendLabel.text = "All Units";
        attackSlider.value = 1f;
        defendSlider.value = 1f;

        List<Unit> defendUnitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true);
        // One step per possible target count from 0 to n; for example, 4 units give 5 steps.
        defendSlider.numberOfSteps = defendUnitsList.Count + 1;
        attackAtLeastLabel.text = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true).Count + " / " + ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true).Count;
        defendAtLeastLabel.text = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true).Count + " / " + ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true).Count;
    }

    public void LoadCondition(Condition cond)
    {

        currentCondition = cond;

        // Any side other than ALLIES is treated as the German attacker, and the opponent becomes
        // the defender.
        if (cond.PlayerSide == PlayerSide.ALLIES)
        {
            attackSide = PlayerSide.ALLIES;
            defendSide = PlayerSide.GERMAN;
        }
        else
        {
            attackSide = PlayerSide.GERMAN;
            defendSide = PlayerSide.ALLIES;
        }

        PickPanelHandler pHandler = UnitAttackListPanel.GetComponent<PickPanelHandler>();

        // Selection lists are cleared before copying so a previously edited condition's units
        // don't carry over.
        pHandler.unitSelectedList.Clear();
        if (cond.Actors.Length > 0)
        {
            foreach (Unit u in cond.Actors)
            {
                pHandler.unitSelectedList.Add(u);
            }

        }
        print("NUM UNIT " + pHandler.unitSelectedList.Count);
        List<Unit> tempUnitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true);
        attackLabel.text = pHandler.unitSelectedList.Count + " / " + tempUnitsList.Count;
        
        pHandler = UnitDefendListPanel.GetComponent<PickPanelHandler>();
        pHandler.unitSelectedList.Clear();
        foreach (Unit u in cond.Targets)
        {
            pHandler.unitSelectedList.Add(u);
        }
        print("NUM UNIT " + pHandler.unitSelectedList.Count);
        List<Unit> defendUnitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true);
        defendLabel.text = pHandler.unitSelectedList.Count + " / " + defendUnitsList.Count;
        // The slider position encodes TargetQuantity as a fraction of the target list: 2 of 4
        // targets gives 5 steps and value 0.5.
        defendSlider.numberOfSteps = pHandler.unitSelectedList.Count + 1;
        defendSlider.value = (float)cond.TargetQuantity.Value / (float)pHandler.unitSelectedList.Count;
        defendAtLeastLabel.text = Mathf.RoundToInt((float)cond.TargetQuantity.Value) + " / " + pHandler.unitSelectedList.Count;
        print("TARGETS " + cond.TargetQuantity.Value + " TOTO " + pHandler.unitSelectedList.Count);

        int x = MenuManager.instance.scenarioRounds;
        // Unticks and whitens every visible round first, then ticks only the stored Turns.
        for (int r = 0; r < x; r++)
        {
            roundCheckboxes[r].value = false;
            UILabel l = roundCheckboxes[r].GetComponentInChildren<UILabel>();
            l.color = new Color(1f, 1f, 1f);

        }

        foreach (int r in cond.Turns)
        {
            print("CHECK INDEX IS " + r);
            // Turns entries are the boxes' 0-based indexes, as OnOkButton saves them.
            roundCheckboxes[r].value = true;
            UILabel l = roundCheckboxes[r].GetComponentInChildren<UILabel>();
            l.color = new Color(0.5f, 1f, 0.1f);

        }


        // The inverse of the save in OnOkButton: a condition checked only at end of turn leaves
        // the boxes unset.
        whenToCheck.SetBothBoxesValue(!cond.HappensOnlyAtEndOfTurn);

        conseqPanel.LoadConsequences(cond.Consequences);
    }

    public void OnPickAttackButton()
    {
        if (panelBusy == false)
        {
            panelBusy = true;
            // The pick panel is filled with the whole army of the chosen side.
            List<Unit> attackUnitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true);
            PickPanelHandler pHandler = UnitAttackListPanel.GetComponent<PickPanelHandler>();
            pHandler.SetSide(attackSide);
            pHandler.LoadUnitList(attackUnitsList);

            Vector3 temp = UnitAttackListPanel.transform.localPosition;
            // Slides the panel 1100 units left over half a second. PanelMoveDone runs at the end
            // to clear panelBusy.
            iTween.MoveTo(UnitAttackListPanel, iTween.Hash("position", temp + new Vector3(-1100, 0, 0), "islocal", true, "time", .5f, "easetype", "EaseOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "PanelMoveDone"));
        }
    }
    public void OnCloseAttackPanel()
    {
        Vector3 temp = UnitAttackListPanel.transform.localPosition;
        // Moves back by the opposite offset with no completion callback, since panelBusy is only
        // held while opening.
        iTween.MoveTo(UnitAttackListPanel, iTween.Hash("position", temp + new Vector3(1100, 0, 0), "islocal", true, "time", .5f, "easetype", "EaseOutQuad"));
        PickPanelHandler pHandler = UnitAttackListPanel.GetComponent<PickPanelHandler>();
        int totalSelectListUnits = pHandler.unitSelectedList.Count;
        List<Unit> unitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true);
        int numUnitsInEditor = unitsList.Count;
        // The label shows "All Units" only when the selection count equals the army size;
        // otherwise it shows "n / total Units".
        if (totalSelectListUnits == numUnitsInEditor)
        {
           attackLabel.text = "All Units";
        }
        else
        {
            attackLabel.text = totalSelectListUnits.ToString() + " / " + numUnitsInEditor.ToString() + " Units";
        }
        // Recomputes slider steps and the at-least label for the new selection size.
        OnAttackSlider();
        print("IN UPDATE SLIDER");
        pHandler.ClearPanel();

    }

    /// <summary>
    /// The iTween oncomplete target, invoked by name from the open tweens.
    /// </summary>
    void PanelMoveDone()
    {
        panelBusy = false;
    }

    public void OnPickDefendButton()
    {
        if (panelBusy == false)
        {
            panelBusy = true;
            List<Unit> defendUnitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true);
            PickPanelHandler pHandler = UnitDefendListPanel.GetComponent<PickPanelHandler>();
            pHandler.SetSide(defendSide);
            pHandler.LoadUnitList(defendUnitsList);

            Vector3 temp = UnitDefendListPanel.transform.localPosition;
            iTween.MoveTo(UnitDefendListPanel, iTween.Hash("position", temp + new Vector3(-1100, 0, 0), "islocal", true, "time", .5f, "easetype", "EaseOutQuad", "oncompletetarget", this.gameObject, "oncomplete", "PanelMoveDone"));
        }
    }
    public void OnCloseDefendPanel()
    {
        Vector3 temp = UnitDefendListPanel.transform.localPosition;
        iTween.MoveTo(UnitDefendListPanel, iTween.Hash("position", temp + new Vector3(1100, 0, 0), "islocal", true, "time", .5f, "easetype", "EaseOutQuad"));
        // The slider is refreshed before the label is written; the label does not depend on it.
        OnDefendSlider();
        PickPanelHandler pHandler = UnitDefendListPanel.GetComponent<PickPanelHandler>();
        int totalSelectListUnits = pHandler.unitSelectedList.Count;
        List<Unit> unitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true);
        int numUnitsInEditor = unitsList.Count;
        if (totalSelectListUnits == numUnitsInEditor)
        {
            defendLabel.text = "All Units";
        }
        else
        {
            defendLabel.text = totalSelectListUnits.ToString() + " / " + numUnitsInEditor.ToString() + " Units";
        }

        pHandler.ClearPanel();
    }

    public void OnCheckAttackButton()
    {

    }

    public void OnCheckDefendButton()
    {
    }
    public void OnOkButton()
    {
    

        // Remembers whether the condition is new, because only a new one is added to the
        // ConditionSet at the end.
        bool noCond = (currentCondition == null);
        if (noCond)
        {
            currentCondition = new Condition();
           
        }

        currentCondition.Action = ConditionAction.ELIMINATE;
        currentCondition.PlayerSide = attackSide;
        PickPanelHandler pHandler = UnitAttackListPanel.GetComponent<PickPanelHandler>();
        // If no units are picked, all units of the attacking side become actors.
        if (pHandler.unitSelectedList.Count > 0)
        {
            currentCondition.Actors = pHandler.unitSelectedList.ToArray();
            currentCondition.ActorsQuantity = pHandler.unitSelectedList.Count;
        }
        else
        {
            currentCondition.Actors = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true).ToArray();
            currentCondition.ActorsQuantity = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true).Count;
        }

        pHandler = UnitDefendListPanel.GetComponent<PickPanelHandler>();
        if (pHandler.unitSelectedList.Count > 0)
        {
            currentCondition.Targets = pHandler.unitSelectedList.ToArray();
            // Converts the slider back to a count as (steps - 1) × value. Adding 0.1 before
            // truncating keeps a float like 2.9999 at 3; for example, 5 steps at 0.75 gives 3.
            currentCondition.TargetQuantity = (int)((float)(defendSlider.numberOfSteps - 1) * defendSlider.value + 0.1f);
            print("TARGET LABEL IS " + currentCondition.TargetQuantity);
        }
        else
        {
            // With no picked targets, the whole defending army is the target list, and the count
            // comes from the slider as set by OnEnable or OnDefendSlider.
            currentCondition.Targets = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true).ToArray();
            currentCondition.TargetQuantity = (int)((float)(defendSlider.numberOfSteps - 1) * defendSlider.value + 0.1f);
            print("TARGET LABEL IS " + currentCondition.TargetQuantity);
        }


        // Both pick panels are reset so the next open reloads from scratch.
        pHandler = UnitAttackListPanel.GetComponent<PickPanelHandler>();
        pHandler.SetFirstLoad(true);
        pHandler.ClearUnitList();
        pHandler = UnitDefendListPanel.GetComponent<PickPanelHandler>();
        pHandler.SetFirstLoad(true);
        pHandler.ClearUnitList();

        // Collects the checked round indexes, then resets the boxes so only the last round is
        // ticked for the next edit. If nothing was ticked, the last round's index is saved.
        int numRoundbox = MenuManager.instance.scenarioRounds;
        List<int> indexes = new List<int>();
        for (int i = 0; i < numRoundbox; i++)
        {
            roundCheckboxes[i].gameObject.SetActive(true);
            if (roundCheckboxes[i].value)
            {
                indexes.Add(i);
            }
            if (i == numRoundbox - 1)
            {
                roundCheckboxes[i].value = true;
                UILabel l = roundCheckboxes[i].GetComponentInChildren<UILabel>();
                l.color = new Color(0.5f, 1f, 0.1f);
                if (indexes.Count == 0)
                {
                    indexes.Add(i);
                }

            }
            else
            {
                roundCheckboxes[i].value = false;
                UILabel l = roundCheckboxes[i].GetComponentInChildren<UILabel>();
                l.color = new Color(1f, 1f, 1f);
            }
        }
        // For example, 4 rounds with boxes 0 and 2 ticked saves [0, 2]; with none ticked it saves
        // [3].
        currentCondition.Turns = indexes.ToArray();
  
        currentCondition.HappensOnlyAtEndOfTurn = !whenToCheck.value;

        // Existing consequences are detached first so the panel's list replaces them rather than
        // being added alongside them.
        foreach (Consequence c in currentCondition.Consequences)
        {
            c.Detach(false);
        }
        List<Consequence> cList = conseqPanel.GetConsequenceList();
        foreach(Consequence c in cList)
        {
            print("ADD CONSEQUENCE " + c.Action.ToString());
            currentCondition.AddChild(c,false,false);
        }
        // An edited condition is already in the ConditionSet, so only a new one is added.
        if (noCond)
        {
            ScenarioCreator.instance.editorScenario.GameState.ConditionSet.AddChild(currentCondition, false, false);
            
        }
        conseqPanel.ResetPanel();
        ConditionPanelManager.instance.ApproveCondition(currentCondition);
        // Cleared so the next OnOkButton without a LoadCondition creates a fresh condition.
        currentCondition = null;
       
    }
    /// <summary>
    /// Leaves without saving, resetting both pick panels the same way as after OK.
    /// </summary>
    public void OnBackButton()
    {
        PickPanelHandler pHandler = UnitAttackListPanel.GetComponent<PickPanelHandler>();
        pHandler.SetFirstLoad(true);
        pHandler.ClearUnitList();
        pHandler = UnitDefendListPanel.GetComponent<PickPanelHandler>();
        pHandler.SetFirstLoad(true);
        pHandler.ClearUnitList();

        ConditionPanelManager.instance.OnBack();
    }

    

    public void OnAttackSlider()
    {
        // Counts against the picked units, or against the whole side when none are picked.
        if (attackPickPanel.unitSelectedList.Count > 0)
        {
            attackSlider.numberOfSteps = attackPickPanel.unitSelectedList.Count + 1;
            // For example, 3 units at slider value 0.66 give RoundToInt(1.98) = 2, shown as "2 /
            // 3".
            attackAtLeastLabel.text = Mathf.RoundToInt(attackPickPanel.unitSelectedList.Count * attackSlider.value) + " / " + attackPickPanel.unitSelectedList.Count.ToString();
        }
        else
        {
            List<Unit> attackUnitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)attackSide].FindAll<Unit>(null, null, true);
            attackSlider.numberOfSteps = attackUnitsList.Count + 1;
            attackAtLeastLabel.text = Mathf.RoundToInt(attackUnitsList.Count * attackSlider.value) + " / " + attackUnitsList.Count.ToString();
        }
    }

    public void OnDefendSlider()
    {
        if (defendPickPanel.unitSelectedList.Count > 0)
        {
            defendSlider.numberOfSteps = defendPickPanel.unitSelectedList.Count + 1;
            defendAtLeastLabel.text = Mathf.RoundToInt(defendPickPanel.unitSelectedList.Count * defendSlider.value) + " / " + defendPickPanel.unitSelectedList.Count.ToString();
        }
        else
        {
            List<Unit> defendUnitsList = ScenarioCreator.instance.editorScenario.GameState.Armies[(int)defendSide].FindAll<Unit>(null, null, true);
            defendSlider.numberOfSteps = defendUnitsList.Count + 1;
            defendAtLeastLabel.text = Mathf.RoundToInt(defendUnitsList.Count * defendSlider.value) + " / " + defendUnitsList.Count.ToString();
        }
    }

    public void AddConsequencesButton()
    {
        conseqPanel.gameObject.SetActive(true);
        print("CONSEQ SIDE IS " + attackSide.ToString());
        // Consequences added from here are created for the attacking side.
        conseqPanel.currentConditionSide = attackSide;
    }

    public void CloseConsequencesButton()
    {
        conseqPanel.gameObject.SetActive(false);
    }

    public void OnRoundBox()
    {
        // Only visible boxes are recolored: green when ticked, white otherwise.
        foreach (UIToggle t in roundCheckboxes)
        {
            if (t.gameObject.activeSelf)
                if (t.value)
                {
                    UILabel l = t.GetComponentInChildren<UILabel>();
                    l.color = new Color(0.5f, 1f, 0.1f);
                }
                else
                {
                    UILabel l = t.GetComponentInChildren<UILabel>();
                    l.color = new Color(1f, 1f, 1f);
                }
        }
    }

    /// <summary>
    /// Also sets the defender to the other side and swaps the two flag sprites to match.
    /// </summary>
    public void SetSide(PlayerSide atSide)
    {
        attackSide = atSide;
        if (atSide == PlayerSide.GERMAN)
        {
            attackFlag.spriteName = "ico_ge";
            defendFlag.spriteName = "ico_us";
            defendSide = PlayerSide.ALLIES;
        }
        else
        {
            attackFlag.spriteName = "ico_us";
            defendFlag.spriteName = "ico_ge";
            defendSide = PlayerSide.GERMAN;
        }

    }

    public void SetNumEvent(int e)
    {
        // Indexes 0 to 9 map to titles; any other value leaves the label unchanged.
        if (e == 0)
        {
            numEventLabel.text = "Primary Event";
        }
        else if (e == 1)
        {
            numEventLabel.text = "Secondary Event";
        }
        else if (e == 2)
        {
            numEventLabel.text = "Extra Event 1.";
        }
        else if (e == 3)
        {
            numEventLabel.text = "Extra Event 2.";
        }
        else if (e == 4)
        {
            numEventLabel.text = "Extra Event 3.";
        }
        else if (e == 5)
        {
            numEventLabel.text = "Extra Event 4.";
        }
        else if (e == 6)
        {
            numEventLabel.text = "Extra Event 5.";
        }
        else if (e == 7)
        {
            numEventLabel.text = "Extra Event 6.";
        }
        else if (e == 8)
        {
            numEventLabel.text = "Extra Event 7.";
        }
        else if (e == 9)
        {
            numEventLabel.text = "Extra Event 8.";
        }
    }
}
