using System;
using System.Collections.Generic;
using System.Linq;

// Class representing an action performed by a player
// Keeps track of all that was triggered by this action (movement, shooting, orders given, etc)
// Also contains information about the flipping a diffusion
public class PlayerAction : XmlGameEntity
{
	#region Properties
	// Was this action performed COMPLETELY from start to end of the turn by the human player, who created it
	// Useful in tutorial mode to keep track of which action was completed and which was not
	[XmlGameProperty]
	public bool IsPartial {
		get;
		set;
	}

	// If this action is an opportunity action, contains the index that gets bumped each time an opportunity fire actually occured
	public int OpportunityActionIndex {
		get;
		set;
	}

	// If this action is an opportunity action, this contains the original caller (who may have an OpportunityActionIndex property too)
	public PlayerAction BaseOpportunityAction {
		get;
		set;
	}

	public virtual PlayerAction GetNextOpportunityAction()
	{
		if (BaseOpportunityAction != null && BaseOpportunityAction != this)
		{
			return BaseOpportunityAction.GetNextOpportunityAction();
		}
		return null;
	}

	public GameState GameState
	{
		get;
		protected set;
	}
	public override string XmlTag
	{
		get { return "PLAYERACTION"; }
	}

	// Was this action effectively performed
	// Is not set when action is undone
	// This is useful with opportunity actions (these will produce more actions in an undo, but those events apply only after the parent)
	public bool HasBeenDone
	{
		get;
		set;
	}

	// Action ID
	[XmlGameProperty]
	public int? ActionId { get; set; }

	// Unit that should be selected when this order is displayed
	public Unit Subject { get; set; }

	// Overall consequence - current Army 
	public List<Condition> Consequence_ReachedConditions { get; set; }
	public bool HasTurnChanged { get; set; }

	// Was this action performed by an NPC ?
	[XmlGameProperty]
	public bool IsNpc { get; set; }

	[XmlGameProperty]
	public PlayerSide? PlayerSide { get; set; }

	public Unit[] Objectives { get; set; }

	// Should this action be consequences on the spotting (used when randomly generating)
	public bool IgnoreSpotting { get; set; }

	// Should this action ignore condition consequences (useful when generating opportunity fire)
	public bool MustIgnoreConsequences { get; set; }
	#endregion

	#region Chat
	[XmlGameProperty]
	public string ChatMessage { get; set; }
	[XmlGameProperty]
	public string ChatMessageType { get; set; }
	[XmlGameProperty]
	public string ChatMessageAvatar { get; set; }
	[XmlGameProperty]
	public string ChatMessageOwner { get; set; }
	#endregion

	public bool Consequence_AreSmokesChanged { get; set; }

	#region Actions
	public virtual PlayerActionType ActionType
	{
		get { return PlayerActionType.GENERIC; }
	}

	public PlayerAction()
	{

	}

	public PlayerAction(GameState gameState)
	{
		GameState = gameState;
	}

	// Registers the action to the game state, return true if it is registered (checks it has not been registered yet)
	public virtual bool DoAction(bool mustRegister)
	{
		if (HasBeenDone) return false;

        if (PlayerSide == null)
        {
            PlayerSide = GameState.TurnSide;
        }

        if (ActionId == null)
		{
			// The counter always moves past this id, so ids loaded from XML with higher values are
			// not handed out again. With ActionCount 5 and ActionId 9, ActionCount becomes 10.
			ActionId = GameState.ActionCount;
		}
		GameState.ActionCount = Math.Max(GameState.ActionCount + 1, ActionId.Value + 1);

		if (mustRegister)
		{
			GameState.AddAction(this);
		}

		if (!IgnoreSpotting)
		{
			// Spotted events are computed on first read and cached, so they reflect the board at
			// that moment. Spotted ambushed units flip to their other side. HasFlipped is only
			// raised for the subject, and an earlier true is kept.
			foreach (var se in Consequence_SpottedEvents)
			{
				if (se.Target.CurrentSide.Ambush != null)
				{
					if (se.Target.CurrentSide.Ambush.Value == true)
					{
						se.Target.CurrentSide = se.Target.OtherSide;
						se.Target.HasFlipped |= (se.Target == Subject);
					}
				}
			}
		}

        foreach (var unit in Consequence_ActivatedUnits)
        {
            unit.IsActivated = true;
        }

		// Items are settled before the condition set is updated with this action.
		if (!MustIgnoreConsequences)
		{
			EvaluatePickedItems();
		}

		if (!MustIgnoreConsequences)
		{
			GameState.ConditionSet.Update(this);
		}

		if (BaseOpportunityAction != null)
		{
			BaseOpportunityAction.OpportunityActionIndex++;
		}

		// Marked as done before being reported, so report handlers see a completed action.
		HasBeenDone = true;

		if (mustRegister)
		{
			GameState.ReportAction(this);
		}

		if (!string.IsNullOrEmpty(ChatMessage))
		{
			// ActionId always has a value here, since it was assigned above.
			GameState.AddChild(new ChatMessage()
			{
				Message = this.ChatMessage,
				Avatar = this.ChatMessageAvatar,
				Owner = this.ChatMessageOwner,
				ActionID = this.ActionId.Value
			});
		}

		return true;
	}

	// Unregisters the action interpretation
	public virtual bool UndoAction(bool mustRegister)
	{
		// Undo does not check HasBeenDone, so callers must only undo an action that was done.
		ActionId = null;
		GameState.ActionCount--;

		if (mustRegister)
		{
			GameState.RemoveLastAction();
		}

		if (!IgnoreSpotting)
		{
			foreach (var se in Consequence_SpottedEvents)
			{
				if (se.Target.CurrentSide.Ambush != null)
				{
					// Units flipped on DoAction now show the non-ambush side. Only those are
					// flipped back.
					if (se.Target.CurrentSide.Ambush.Value == false)
					{
						se.Target.CurrentSide = se.Target.OtherSide;
						se.Target.HasFlipped = false;
					}
				}
			}
		}

		foreach (Unit unit in Consequence_ActivatedUnits)
		{
			unit.IsActivated = false;
		}

		if (!MustIgnoreConsequences && Consequence_PickedItemEvents != null)
		{
			// Walked in reverse, so an item moved more than once in this action ends at its
			// earliest pickup square. An allowed unit standing there takes it again.
			for (int i = Consequence_PickedItemEvents.Count - 1; i >= 0; i--)
			{
				var ipe = Consequence_PickedItemEvents[i];

				ipe.Item.Square = GameState.GetMapSquareAt(ipe.PickupPosition);
				ipe.Item.Owner = null;

				Unit unit = GameState.GetUnitAt(ipe.Item.Square.Position);
				if (unit != null && ipe.Item.AllowedOwners.Contains(unit))
				{
					ipe.Item.Owner = unit;
				}
			}
		}

		if (!MustIgnoreConsequences && Consequence_ReachedConditions != null)
		{
			foreach (Condition condition in Consequence_ReachedConditions)
			{
				condition.TriggerCount--;

				foreach (var consequence in condition.Consequences)
				{
					consequence.UndoConsequence();
				}
			}
		}

		if (BaseOpportunityAction != null)
		{
			BaseOpportunityAction.OpportunityActionIndex--;
		}
		HasBeenDone = false;

		return true;
	}
	#endregion

	// Initializes fields necessary for simulation
	public override void LoadFromXml(System.Xml.XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		// GameState must be resolved from the XML tree before the base load runs.
		GameState = FindAncestor<GameState>();

		base.LoadFromXml(rootNode, root, loadChildren, isEditMode);

	}

	#region SpottedEvents
	protected List<SpottedEvent> consequence_SpottedEvents;
	public List<SpottedEvent> Consequence_SpottedEvents
	{
		get
		{
			if (consequence_SpottedEvents != null)
			{
				return consequence_SpottedEvents;
			}

			return consequence_SpottedEvents = GetSpottedEvents();
		}
	}

	/// <summary>
	/// Each ambushed, non-destroyed unit gets at most one event, from the first non-tank enemy with
	/// a clear line of sight. Range is limited to 2 when the target's square gives a defense bonus.
	/// Targets already in existingEvents are skipped.
	/// </summary>
	protected virtual List<SpottedEvent> GetSpottedEvents(List<SpottedEvent> existingEvents = null, Unit singleTarget = null)
	{
		List<SpottedEvent> golden = new List<SpottedEvent>();

		if (IgnoreSpotting)
		{
			return golden;
		}

		foreach (var target in singleTarget == null ? GameState.Units : new List<Unit> { singleTarget })
		{
			if (target.IsDestroyed)
			{
				// No spotting events for destroyed units
				continue;
			}

			if (target.CurrentSide.Ambush != null && target.CurrentSide.Ambush.Value == true)
			{
				if (existingEvents == null || !existingEvents.Exists(x => x.Target == target))
				{
					foreach (var ennemyUnit in target.EnemyArmy.Units)
					{
						if (ennemyUnit.IsDestroyed || ennemyUnit.UnitType == UnitType.TANK)
						{
							// Skip destroyed units and tanks
							continue;
						}

						var los = new LOSChecker()
						{
							Target = target,
							Watcher = ennemyUnit,
							MustShotBeClear = true,
							LimitedRange = (target.Square.DefenseBonus > 0) ? 2 : (int?)null,
							CanSeeAmbushedUnits = true
						};

						if (los.CheckLOS())
						{
							golden.Add(new SpottedEvent()
							{
								Watcher = ennemyUnit,
								Target = target,

								WatcherSquare = ennemyUnit.Square,
								TargetSquare = target.Square
							});

							break;
						}
					}
				}
			}
		}

		return golden;
	}
	#endregion

	#region ActivatedUnits
	protected List<Unit> consequence_ActivatedUnits;
	public List<Unit> Consequence_ActivatedUnits
	{
		get
		{
			if (consequence_ActivatedUnits != null)
			{
				return consequence_ActivatedUnits;
			}

			return consequence_ActivatedUnits = GetActivatedUnits();
		}
	}

	protected virtual List<Unit> GetActivatedUnits()
	{
		// Partial actions activate no unit. The subject itself is never counted as activated.
		if (IsPartial)
		{
			return new List<Unit>();
		}

		return GameState.Units.FindAll(
			unit =>
				unit != Subject && unit != null && !unit.IsActivated && !unit.IsDestroyed && (unit.HasMoved || unit.HasFired || unit.HasFiredOnTheMove || unit.HasAssaulted || unit.HasFlipped)
			);
	}
	#endregion

	#region PickedItemEvents
	public List<PickedItemEvent> Consequence_PickedItemEvents
	{
		get;
		set;
	}

	protected virtual void EvaluatePickedItems()
	{
		foreach (var item in GameState.Items)
		{
			if (item.Square == null)
				continue;

			var unit = GameState.GetUnitAt(item.Square.Position);
			// The owner is off the board. The event has no Unit, so AddPickedItem clears the owner
			// and the item drops on its square.
			if (item.Owner != null && item.Owner.Square == null)
			{
				AddPickedItem(new PickedItemEvent() { Item = item, PickupPosition = item.Square.Position });
			}

			if (item.Owner == null && unit != null && item.AllowedOwners.Contains(unit))
			{
				AddPickedItem(new PickedItemEvent() { Item = item, Unit = unit, PickupPosition = item.Square.Position });
			}

			// A carried item always follows its owner's square.
			if (item.Owner != null)
			{
				item.Square = item.Owner.Square;
			}
		}
	}

	public void AddPickedItem(PickedItemEvent itemEvent)
	{
		// Owner is overwritten with the event's unit, which is null for drops.
		itemEvent.Item.Owner = itemEvent.Unit;

		if (Consequence_PickedItemEvents == null)
		{
			Consequence_PickedItemEvents = new List<PickedItemEvent>(1);
		}
		Consequence_PickedItemEvents.Add(itemEvent);
	}
	#endregion

	// Actions name the flags by what they mean for an action.
	public override void AddChild(XmlGameEntity child, bool registerAction = false, bool parentalAction = false)
	{
		base.AddChild(child, registerAction, parentalAction);
	}
}
