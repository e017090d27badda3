/*
 * Flips a unit to its other side as an ambush action and records the side and movement flags that
 * undo puts back. RecalculateConsequences captures those before-values and decides whether the
 * flip is allowed. It runs at construction, at the start of each DoAction and after loading from
 * XML, so the captured values match the unit's state at the most recent of these calls.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class AmbushAction : PlayerAction {

	public AmbushAction() {}

		public AmbushAction (Unit unit) :base(unit.GameState){
		Unit = unit;
		RecalculateConsequences();
	}

		private static HashSet<String> xmlChildTags = new HashSet<String>(new String[0]);
	
	public override HashSet<String> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}
	
	public override String XmlTag {
		get {
			return "AMBUSHACTION";
		}
	}

			public override PlayerActionType ActionType {get {return PlayerActionType.AMBUSH;}}

			[XmlGameProperty]
	public Unit Unit {get; private set;}
	
	public UnitSide UnitSide_Before {get; private set;}
	public Boolean UnitMustStop_Before {get; private set;}
	public Boolean UnitHasMoved_Before {get; private set;}

		public UnitSide Consequence_UnitSide {get; private set;}
	public Boolean Consequence_CanDoAction { get; private set;}

			public void RecalculateConsequences () {
		
		Subject = Unit;
		UnitSide_Before = Unit.CurrentSide;
		UnitMustStop_Before = Unit.MustStop;
		UnitHasMoved_Before = Unit.HasMoved;
		
		// The flip is allowed only when the current side has an Ambush value, the unit is not
		// destroyed, has not assaulted, fired, flipped or been activated, and no tutorial item is
		// active.
		Consequence_CanDoAction = Unit.CurrentSide.Ambush.HasValue
									&& !Unit.IsDestroyed
									&& !Unit.HasAssaulted
									&& !Unit.HasFired	
									&& !Unit.HasFlipped
									&& !Unit.IsActivated
									&& Unit.GameState.CurrentTutorialItem == null;
		
		// This is computed even when the flip is not allowed; DoAction then simply returns false.
		Consequence_UnitSide = Unit.OtherSide;
		
				// The unit is flipped for a trial so the spotted-event check sees it on its other
				// side, and the flip is refused if any event then targets it.
				if (Consequence_CanDoAction) {
			Unit.CurrentSide = Unit.OtherSide;
									Consequence_CanDoAction = !GetSpottedEvents(null).Exists(x=>x.Target == Unit);

			// Assigns OtherSide again so the trial flip is reversed before DoAction applies
			// Consequence_UnitSide.
			Unit.CurrentSide = Unit.OtherSide;
		}
	}

	public override Boolean DoAction (Boolean mustRegister)
	{
		RecalculateConsequences();
		if (!Consequence_CanDoAction) return false;
		Unit.CurrentSide = Consequence_UnitSide;
		Unit.HasFlipped = true;
		// An ambush after moving also forces the unit to stop; in either case the unit is then
		// marked as moved.
		if (Unit.HasMoved)
			Unit.MustStop = true;
		Unit.HasMoved = true;
		return base.DoAction (mustRegister);
	}

	public override Boolean UndoAction (Boolean mustRegister)
	{
		// These values were captured by the recalculation DoAction ran just before changing them.
		Unit.CurrentSide = UnitSide_Before;
		Unit.HasFlipped = false;
		Unit.MustStop = UnitMustStop_Before;
		Unit.HasMoved = UnitHasMoved_Before;
		return base.UndoAction (mustRegister);
	}
	
	public override void LoadFromXml (XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		base.LoadFromXml (rootNode, root, loadChildren, isEditMode);
		// Recalculated after loading so the before-values and the permission reflect the loaded
		// unit.
		RecalculateConsequences();
	}
}
