using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Tripod action is an action that represents the fact that a unit will
/// deploy it's support (if it has one). Therefore, it's flipped to
/// WarSide.
/// </summary>
public class TripodAction : PlayerAction
{
	public TripodAction()
	{

	}

	public TripodAction(Unit unit)
  : base(unit.GameState)
	{

		this.Unit = unit;

		RecalculateConsequences();
	}

	static HashSet<string> xmlChildTags = new HashSet<string>();
	public override HashSet<string> XmlChildTags
	{
		get { return xmlChildTags; }
	}

	public override string XmlTag
	{
		get { return "TRIPODACTION"; }
	}

	public override PlayerActionType ActionType
	{
		get { return PlayerActionType.TRIPOD; }
	}

	[XmlGameProperty]
	public Unit Unit
	{
		get;
		private set;
	}

	public UnitSide UnitSide_Before { get; private set; }
	public bool UnitMustStop_Before { get; private set; }
	public bool UnitHasMoved_Before { get; private set; }

	public UnitSide Consequence_UnitSide { get; private set; }
	public bool Consequence_CanDoAction { get; private set; }


	/// <summary>
	/// Computes the consequences. No RNG.
	/// </summary>
	public void RecalculateConsequences()
	{
		Subject = Unit;

		// DoAction calls this method, so the snapshot used by Undo is taken right before the
		// change.
		UnitSide_Before = Unit.CurrentSide;
		UnitMustStop_Before = Unit.MustStop;
		UnitHasMoved_Before = Unit.HasMoved;

		// Only a side with a tripod can deploy. Defending units and tutorial mode are excluded.
		Consequence_CanDoAction = Unit.CurrentSide.Tripod != null
			&& Unit.IsOnBoard
			&& !Unit.HasAssaulted
			&& !Unit.HasFired
			&& !Unit.HasFlipped
			&& !Unit.IsActivated // Defending units
			&& Unit.GameState.CurrentTutorialItem == null // don't change side in tutorial mode
			;

		Consequence_UnitSide = Unit.OtherSide;
	}

	public override bool DoAction(bool mustRegister)
	{
		RecalculateConsequences();

		// When deployment is not allowed, nothing is changed and the action is not registered.
		if (!Consequence_CanDoAction)
			return false;

		Unit.CurrentSide = Consequence_UnitSide;
		Unit.HasFlipped = true;

		// If the unit is being to move, it must stop
		if (Unit.HasMoved)
		{
			Unit.MustStop = true;
		}
		Unit.HasMoved = true;

		return base.DoAction(mustRegister);
	}

	public override bool UndoAction(bool mustRegister)
	{
		Unit.CurrentSide = UnitSide_Before;
		Unit.HasFlipped = false;
		Unit.MustStop = UnitMustStop_Before;
		Unit.HasMoved = UnitHasMoved_Before;

		return base.UndoAction(mustRegister);
	}

	public override void LoadFromXml(System.Xml.XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		base.LoadFromXml(rootNode, root, loadChildren, isEditMode);
		RecalculateConsequences();
	}
}
