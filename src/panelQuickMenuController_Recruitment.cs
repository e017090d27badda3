/*
 * Handles the army choice in the skirmish menu's purchase steps. CurrentSide gives the own side in
 * state 0 and the enemy side otherwise, and 0 while the scenario has no side. InitArmies lists
 * that side's armies for the chosen points group, SelectArmy wraps an index into that list, and
 * SwitchArmy puts the chosen army into the game state and refreshes the purchase panel. InitArmies
 * must run before SelectArmy for the current side, because both read the shared armies array.
 */
using System;
using System.Linq;
using UnityEngine;



public partial class PanelQuickMenu : MonoBehaviour
{
    public int CurrentSide
    {
        get
        {
            if (Scenario == null || Scenario.GameState == null || Scenario.GameState.OwnSide == null) return 0;
            return (int)(selectionState == 0 ? Scenario.GameState.OwnSide.Value : Scenario.GameState.OwnSide.Value.Enemy());
        }
    }

    private void InitArmies()
    {        
        // PointsGroup is the width index set by SelectMapButton, so only armies for that map size
        // appear. Taking the stored index modulo the count keeps it in range: 29 with 4 armies
        // gives 1.
        var theArmies = XmlGameEntity.GetAllFromRepository<Army>().Where(x => x.PlayerSide == (PlayerSide)CurrentSide && x.PointsGroup == PointsGroup);
        armies = theArmies.ToArray();
        currentArmyIndex[CurrentSide] = currentArmyIndex[CurrentSide] % armies.Length;
    }

    int selectionState = -1;

    Army[] armies;

    public GameObject panelQuickMenu;

    public GameObject panelTitleBar;

    public GameObject recruitmentName;

    public PanelPurchase panelPurchase;

    public bool[] IsLocked;

    int newArmyIndex;

    int direction;

    int oldArmyIndex;

    private void UpdateButtons()
    {
        var playButton = GameObject.Find("sprBtnPlay").GetComponent<UIButton>();
        var backButton = GameObject.Find("sprBtnBack").GetComponent<UIButton>();
        var helpButton = backButton.transform.parent.Find("sprBtnHelp").GetComponent<UIButton>();
        helpButton.gameObject.SetActive(selectionState == -1);
        var str = "btn_main_" + (CurrentSide == 0 ? "GER" : "US");
        backButton.normalSprite = str;
        playButton.normalSprite = str;
        playButton.GetComponentInChildren<UILabel>().text = selectionState == 0 ? "NEXT" : "PLAY";
    }

    private void SelectArmy(int theNewArmyIndex)
    {
        newArmyIndex = theNewArmyIndex;
        // Out-of-range indices wrap: -1 becomes the last army, and Length becomes 0.
        direction = newArmyIndex < currentArmyIndex[CurrentSide] ? -1 : 1;
        if (newArmyIndex < 0)
        {
            newArmyIndex = armies.Length - 1;
        }
        if (newArmyIndex >= armies.Length)
        {
            newArmyIndex = 0;
        }

        SwitchArmy();
    }

    private void SwitchArmy()
    {
        // Update the Army title

        var label = GameObject.Find("RecruitmentName").GetComponentInChildren<UILabel>();
        label.text =
            (newArmyIndex + 1).ToString() + ". " +
            LabelTranslator.Translate(armies[newArmyIndex].Name)
                .Replace("(USA)", string.Empty)
                .Replace("(GER)", string.Empty);

        // See if we're switching armies

        if (Scenario.GameState.Armies[CurrentSide].Name == null || newArmyIndex != currentArmyIndex[CurrentSide])
        {
            // The army is replaced only when the slot has no name yet or the index changed. The
            // old army is detached but kept in the repository, and the new one refers to the
            // chosen army by name.
            var newArmy = new Army
            {
                Src = armies[newArmyIndex].Name,
            };
            
            
            Scenario.GameState.Armies[CurrentSide].Detach(removeFromRepository: false);
            Scenario.GameState.AddChild(newArmy, addToGlobalRepository:false, updateId:false);
        }
        panelPurchase.playerSide = (PlayerSide)CurrentSide;
        // The gold left is the width's budget minus the points the side's army already uses.
        panelPurchase.campaign = new Campaign() { Gold = ArmyPointsForMapWidth[WidthIndex] - Scenario.GameState.Armies[CurrentSide].UsedPoints };
        // Orders can be edited only in the own-side step.
        panelPurchase.allowEditing = selectionState == 0;
        panelPurchase.Init();
        currentArmyIndex[CurrentSide] = newArmyIndex;
        
    }
}
