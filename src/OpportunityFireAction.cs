/*
 * Flips a unit to its other side as an opportunity-fire action and marks it as flipped and moved,
 * keeping the previous state for undo. RecalculateConsequences runs both on construction and again
 * in DoAction, so the snapshot and the permission reflect the unit's state when the action
 * actually runs. UndoAction puts the snapshot back.
 */
using UnityEngine;
using System.Collections.Generic;

public class OpportunityFireAction : PlayerAction
{
    public OpportunityFireAction()
    {

    }

    public OpportunityFireAction(Unit unit) : base(unit.GameState)
    {
        Unit = unit;
        RecalculateConsequences();
    }

    private static System.Collections.Generic.HashSet<string> xmlChildTags = new System.Collections.Generic.HashSet<string>();
    public override System.Collections.Generic.HashSet<string> XmlChildTags
    {
        get
        {
            return xmlChildTags;
        }
    }
    public override string XmlTag
    {
        get { return "OPPORTUNITYFIREACTION"; }
    }

    public override PlayerActionType ActionType
    {
        get
        {
            return PlayerActionType.OPPORTUNITY;
        }
    }
    [XmlGameProperty]
    public Unit Unit { get; private set; }
    public UnitSide UnitSide_Before { get; private set; }
    public bool UnitMustStop_Before { get; private set; }
    public bool UnitHasMoved_Before { get; private set; }
    public UnitSide Consequence_UnitSide { get; private set; }

    public bool Consequence_CanDoAction { get; private set; }

    /// <summary>
    /// Snapshots side, MustStop and HasMoved for undo; allowed only if the side offers opportunity fire and
    /// the unit has not yet acted.
    /// </summary>
    public void RecalculateConsequences()
    {
        Subject = Unit;

        UnitSide_Before = Unit.CurrentSide;
        UnitMustStop_Before = Unit.MustStop;
        UnitHasMoved_Before = Unit.HasMoved;

        Consequence_CanDoAction = Unit.CurrentSide.OpportunityFire != null && !Unit.IsDestroyed
            && !Unit.IsNpc && !Unit.IsActivated && !Unit.HasAssaulted && !Unit.HasFired && !Unit.HasFlipped;

        Consequence_UnitSide = Unit.OtherSide;



    }

    public override bool DoAction(bool mustRegister)
    {
        // Recomputed so that the snapshot UndoAction uses is taken just before the change.
        RecalculateConsequences();
        if (!Consequence_CanDoAction) return false;

        Unit.CurrentSide = Consequence_UnitSide;
        Unit.HasFlipped = true;

        // A unit that had already moved must stop after flipping; either way it counts as moved.
        if (Unit.HasMoved) Unit.MustStop = true;
        Unit.HasMoved = true;
        
        return base.DoAction(mustRegister);
    }

    public override bool UndoAction(bool mustRegister)
    {
        // Restores the values snapshotted in the last RecalculateConsequences call.
        Unit.CurrentSide = UnitSide_Before;
        Unit.HasFlipped = false;
        Unit.MustStop = UnitMustStop_Before;
        Unit.HasMoved = UnitHasMoved_Before;

        return base.UndoAction(mustRegister);
    }
}
