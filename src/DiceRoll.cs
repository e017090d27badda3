/*
 * Holds one roll of a set of six-sided Die objects and tracks an optional entity that caused a
 * reroll. The dice array is rebuilt unrolled whenever DiceCount is set or Init runs. Roll fills
 * every die, and Sum and Best read only rolled values. DoAction and UndoAction adjust a
 * RecruitmentOption's Count when it is the reroll reason, and UndoAction also clears the dice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DiceRoll : XmlGameEntity
{
    public DiceRoll() { 
        // Sets the field rather than the property, so no dice exist yet; Roll creates them on
        // first use.
        diceCount = 1;
    }

    public DiceRoll(int diceCount) {
        DiceCount = diceCount;
    }

    private static HashSet<string> xmlChildTags = new HashSet<string> (new string[] {
    });
    
    public override HashSet<string> XmlChildTags {
        get { return DiceRoll.xmlChildTags; } 
    }
    
    public override string XmlTag {
        get { return "DICEROLL"; }
    }
    
//GENERATED_CODE

    private int diceCount;
    [XmlGameProperty]
    public int DiceCount { get { return diceCount; } set { diceCount = value; Init(); } }

    [XmlGameProperty]
    public Die[] Dice { get; set; }

    [XmlGameProperty]
    public XmlGameEntity ReasonForReroll { get; set; }


    public int Sum {
        get {
            int sum = 0;
            foreach (var d in Dice) if (d.IsRolled) sum += d.Value.Value;
            return sum;
        }
    }

    public int Best {
        get {
            int best = 0;
            // Returns 0 when no die has been rolled.
            foreach (var d in Dice) if (d.IsRolled) best = Math.Max(d.Value.Value, best);
            return best;
        }
    }

    public bool IsRolled {
        get {
            // Only the first die is checked, since Roll fills all dice together.
            return Dice != null && Dice.Length > 0 && Dice [0].IsRolled;
        }
    }

    public void Init ()
    {
        Dice = new Die[DiceCount];
        for (int i = 0; i < DiceCount; i++) {
            Dice [i] = new Die();
        }
    }

    public void Roll() {
        if (Dice == null) {
            Init();
        }
        foreach (var d in Dice) {
            d.Roll();
        }
    }
    
    public void DoAction() {
        if (ReasonForReroll != null && ReasonForReroll is RecruitmentOption) {
            ((RecruitmentOption)ReasonForReroll).Count--;
        }
    }
    
    public void UndoAction() {
        if (ReasonForReroll != null && ReasonForReroll is RecruitmentOption) {
            ((RecruitmentOption)ReasonForReroll).Count++;
        }
        // The rebuild leaves every die unrolled, so IsRolled becomes false.
        Init();
    }

}
