/*
 * Keeps an ordered list of DiceRoll children and hands out the latest one. RollDice either rolls a
 * pending unrolled entry or appends a fresh one, and RollDiceIfNeeded reuses the last entry when
 * it is already rolled. DoAction and UndoAction forward to every roll, and UndoAction also empties
 * the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiceRollList : XmlGameEntity
{
    public DiceRollList () {}
    
    private static HashSet<string> xmlChildTags = new HashSet<string> (new [] {
        "DICEROLL",
    });

    public override HashSet<string> XmlChildTags {
        get { return DiceRollList.xmlChildTags; } 
    }
    
    public override string XmlTag {
        get { return "DICEROLLLIST"; }
    }

//GENERATED_CODE

    public List<DiceRoll> DiceRolls { get { return FindAll<DiceRoll>(); } }

    public DiceRoll LastDiceRoll {
        get {
            if (DiceRolls == null || DiceRolls.Count == 0) return null;
            return DiceRolls [DiceRolls.Count - 1];
        }
    }

    public DiceRoll RollDice(int diceCount = 1, XmlGameEntity reasonForReroll = null) {
        // An unrolled last entry is rolled as it stands, so diceCount and reasonForReroll apply
        // only when a new entry is appended.
        if (LastDiceRoll == null || LastDiceRoll.IsRolled) {
            children.Add (new DiceRoll(diceCount) { ReasonForReroll = reasonForReroll });
        }
        LastDiceRoll.Roll();
        return LastDiceRoll;
    }

    public DiceRoll RollDiceIfNeeded(int diceCount = 1) {
        if (!HasLastRoll) {
            return RollDice(diceCount);
        }
        return LastDiceRoll;
    }

    public bool HasLastRoll {
        get { return LastDiceRoll != null && LastDiceRoll.IsRolled; }
    }

    public void DoAction() {
        if (DiceRolls != null) {
            foreach (var diceRoll in DiceRolls) {
                diceRoll.DoAction();
            }
        }
    }

    public void UndoAction() {
        if (DiceRolls != null) {
            foreach (var diceRoll in DiceRolls) {
                diceRoll.UndoAction();
            }
        }
        // Must come after the loop, because DiceRolls reads the children that RemoveAll clears.
        RemoveAll();
    }

}
