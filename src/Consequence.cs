/*
 * Applies one scripted game effect, chosen by Action, to the enclosing GameState and can reverse
 * it. DoConsequence first saves the values it is about to overwrite into the Before properties.
 * UndoConsequence writes those values back, so an Undo must follow a matching Do on the same
 * instance while Actors is unchanged. VICTORY sets the winner fields, unlock and unfreeze clear a
 * flag on each entry of Actors, and award moves child recruitment options into new tiles in the
 * matching army.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Consequence : XmlGameEntity
{
    public Consequence ()
    {
    }

    /// <summary>
    /// Shared by every instance and returned through the XmlChildTags override.
    /// </summary>
    private static HashSet<string> xmlChildTags = new HashSet<string> (new [] {
        "RECRUITMENT_OPTION", "UNIT", "UNITSIDE", "UNITWEAPON", "TUTORIAL",
    });

    public override HashSet<string> XmlChildTags {
        get { return Consequence.xmlChildTags; } 
    }

    public override string XmlTag {
        get { return "CONSEQUENCE"; }
    }

    /// <summary>
    /// Null when the parent is not a Condition, in which case VICTORY records a null
    /// WinnerCondition.
    /// </summary>
    public Condition Condition {
        get { return Parent as Condition; }
    }

    public TutorialItem TutorialItem {
        get { return this.FindFirst<TutorialItem> (); }
    }

//GENERATED_CODE

    [XmlGameProperty]
    public ConsequenceAction Action { get; set; }

    [XmlGameProperty]
    public PlayerSide? PlayerSide { get; set; }

    [XmlGameProperty]
    public XmlGameEntity[] Actors { get; set; }

    [XmlGameProperty]
    public MapPoint[] Locations { get; set; }

    [XmlGameProperty]
    public int Quantity { get; set; }

    #region Before
    /// <summary>
    /// These are filled only by DoConsequence and read only by UndoConsequence, so they hold
    /// nothing meaningful before a Do has run.
    /// </summary>
    public PlayerSide? WinnerBefore { get; set; }
    public Condition WinnerConditionBefore { get; set; }
    public ReasonForVictory ReasonForVictoryBefore { get; set; }
    public bool[] OptionIsLockedBefore { get; set; }
    public bool[] UnitIsFrozenBefore { get; set; }
    #endregion

    [XmlGameProperty]
    public string Messages { get; set; }

    [XmlGameProperty]
    public string Avatar { get; set; }

    /// <summary>
    /// Looked up through the ancestors on every access, so the consequence must sit under a
    /// GameState whenever Do or Undo runs.
    /// </summary>
    public GameState GameState { get { return FindAncestor<GameState>(); } }

    public void DoConsequence ()
    {
        switch (Action) {
        case ConsequenceAction.VICTORY:
            WinnerBefore = GameState.Winner;
            WinnerConditionBefore = GameState.WinnerCondition;
            ReasonForVictoryBefore = GameState.ReasonForVictory;
            // PlayerSide may be null, and then the winner is cleared rather than set.
            GameState.Winner = PlayerSide;
            GameState.WinnerCondition = this.Condition;
            GameState.ReasonForVictory = ReasonForVictory.VICTORY_CONDITION_REACHED;
            Debug.Log("VICTORY For " + GameState.Winner + "!!!!");
            break;

        case ConsequenceAction.OPTIONS_UNLOCK:
            // Every entry of Actors must be a RecruitmentOption or the cast throws. The saved
            // flags line up with Actors by index, and Undo relies on that.
            OptionIsLockedBefore = new bool[Actors.Length];
            for (int i = 0; i < Actors.Length; i++) {
                RecruitmentOption option = (RecruitmentOption)Actors [i];
                OptionIsLockedBefore [i] = option.IsLocked;
                option.IsLocked = false;
            }
            break;

        case ConsequenceAction.UNITS_UNFREEZE:
            UnitIsFrozenBefore = new bool[Actors.Length];
            for (int i = 0; i < Actors.Length; i++) {
                Unit unit = (Unit)Actors [i];
                UnitIsFrozenBefore [i] = unit.IsFrozen;
                unit.IsFrozen = false;
            }
            break;

        case ConsequenceAction.AWARD_OPTIONS:
            // Actors is overwritten with the options found here, which records what was awarded.
            // Each option's PlayerSide must have a value because it picks both the tile's side and
            // the army index: an option with side value 1 ends up in Armies[1].
            var options = FindAll<RecruitmentOption>();
            Actors = options.Cast<XmlGameEntity>().ToArray();
            foreach (var o in options) {
                // Detached from this consequence before being added under the new slot.
                o.Detach(); 
                var tile = new RecruitmentTile { VisibleInEditor = false, PlayerSide = o.PlayerSide.Value, IsOfficer = true };
                var slot = new RecruitmentSlot { Bands = o.Bands };
                slot.AddChild(o);
                tile.AddChild(slot);
                GameState.Armies[(int)o.PlayerSide.Value].AddChild(tile);

            }
            break;

        }
    }

    public void UndoConsequence ()
    {
        switch (Action) {
        case ConsequenceAction.VICTORY:
            GameState.Winner = WinnerBefore;
            GameState.WinnerCondition = WinnerConditionBefore;
            GameState.ReasonForVictory = ReasonForVictoryBefore;
            break;
        
        case ConsequenceAction.OPTIONS_UNLOCK:
            // Reads OptionIsLockedBefore by the same index Do used, so Actors must not be replaced
            // or reordered between the two calls.
            for (int i = 0; i < Actors.Length; i++) {
                RecruitmentOption option = (RecruitmentOption)Actors [i];
                option.IsLocked = OptionIsLockedBefore [i];
            }
            break;

        case ConsequenceAction.UNITS_UNFREEZE:
            for (int i = 0; i < Actors.Length; i++) {
                Unit unit = (Unit)Actors [i];
                unit.IsFrozen = UnitIsFrozenBefore [i];
            }
            break;
        }
    }

}
