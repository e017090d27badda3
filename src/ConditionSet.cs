/*
 * Holds a scenario's conditions and, after each player action, checks which have just been met.
 * Update walks the conditions in list order. It filters them by end-of-turn timing, turn number
 * and whether they already fired. It then tests each condition's action against the nearest
 * GameState ancestor. For each condition met, it increments TriggerCount, records the condition on
 * the action and runs its consequences. The condition list is cached the same way as Condition's
 * consequences.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Description of ConditionSet.
/// </summary>
public class ConditionSet : XmlGameEntity
{
	/// <summary>
	/// The XML child tags that BaseGameEntity understands. We override this because we don't currently support PlayerActions
	/// </summary>
	/// <value>The xml child tags.</value>
	static HashSet<string> xmlChildTags = new HashSet<string>()
	{
		"CONDITION", "CONSEQUENCE",
	};

	public override HashSet<string> XmlChildTags
	{
		get
		{
			return xmlChildTags;
		}
	}
	
	public override string XmlTag
	{
		get
		{
			return "CONDITIONS";
		}
	}

    List<Condition> conditionsCache;

    public List<Condition> Conditions
    {
        get
        {
            if (this.IsCachingEnabled && this.conditionsCache != null)
            {
                return this.conditionsCache;
            }
            else
            {
                return this.conditionsCache = this.FindAll<Condition>();
            }
        }
    }

	/// <summary>
	/// lastAction must be non-null, since its turn flag is read and reached conditions are appended
	/// to it.
	/// </summary>
	public void Update(PlayerAction lastAction)
	{
		GameState gameState = FindAncestor<GameState>();

		foreach (Condition condition in Conditions)
		{
			// End-of-turn conditions are only checked on the action that changed the turn.
			if (condition.HappensOnlyAtEndOfTurn && !lastAction.HasTurnChanged)
			{
				continue;
			}

			// End-of-turn checks look at the turn just finished: with TurnCount 5 they match a
			// Turns entry of 4. A null Turns array allows every turn.
			int turnCount = gameState.TurnCount - (condition.HappensOnlyAtEndOfTurn ? 1 : 0);
			if (condition.Turns != null && Array.IndexOf(condition.Turns, turnCount) == -1)
			{
				continue;
			}

			// A condition fires once; later updates leave it untouched.
			if (condition.IsReached)
			{
				continue;
			}

			if (condition.Action == ConditionAction.ELIMINATE)
			{
				// By default every target must be gone. A target counts once it is off the board
				// or its current side is a wreck; null entries never count. With 3 targets and
				// TargetQuantity 2, the condition fires when the second one is counted.
				int quantity = condition.TargetQuantity ?? condition.Targets.Length;
				int quantityReached = 0;
				foreach (Unit target in condition.Targets)
				{
					if (target != null)
					{
						if (!target.IsOnBoard || target.CurrentSide.IsWreck)
						{
							quantityReached++;
						}
					}
					
					if (quantityReached >= quantity)
					{
						condition.TriggerCount++;
						break;
					}
				}
			}
			else if (condition.Action == ConditionAction.SURVIVE)
			{
				// Counts actors not destroyed, all of them by default; since this runs on every
				// qualifying update, it fires the first time enough actors are alive.
				int quantity = condition.ActorsQuantity ?? condition.Actors.Length;
				int quantityReached = 0;
				foreach (Unit actor in condition.Actors)
				{
					if (!actor.IsDestroyed)
					{
						quantityReached++;
					}
					
					if (quantityReached >= quantity)
					{
						condition.TriggerCount++;
						break;
					}
				}
			}
			else if (condition.Action == ConditionAction.ALWAYS)
			{
				condition.TriggerCount++;
			}
			else if (condition.Action == ConditionAction.OCCUPY)
			{
				// Without explicit actors, any unit of the army indexed by PlayerSide may occupy;
				// one unit is enough by default.
				XmlGameEntity[] actors = condition.Actors ?? gameState.Armies[(int)condition.PlayerSide].Units.ToArray();
				int quantity = condition.ActorsQuantity ?? 1;

				int quantityReached = 0;
				// With MustBeAlone, a live unit of another side on any of the locations cancels
				// the check for this update.
				if (condition.MustBeAlone)
				{
					bool enemyPresent = false;
					foreach (MapPoint point in condition.Locations)
					{
						Unit unitAtSquare = gameState.GetUnitAt(point);
						if (unitAtSquare != null && !unitAtSquare.IsDestroyed && unitAtSquare.PlayerSide != condition.PlayerSide)
						{
							enemyPresent = true;
							break;
						}
					}

					if(enemyPresent)
					{
						continue;
					}
				}

				foreach (Unit actor in actors)
				{
					if (actor.IsDestroyed)
					{
						continue;
					}
					// A unit covering several squares counts once, on its first square inside
					// Locations.
					foreach (MapSquare unitSquare in actor.Squares)
					{
					    if (condition.Locations.Contains(unitSquare.Position))
						{
							quantityReached++;
							break;
						}
					}

					if (quantityReached >= quantity)
					{
						condition.TriggerCount++;
						break;
					}
				}
			}
			else if (condition.Action == ConditionAction.USE)
			{
				int quantity = condition.TargetQuantity ?? condition.Targets.Length;
				int quantityReached = 0;

				// An item counts when it lies on one of the locations (if any are given) and is
				// held by a listed actor, or, with no actors listed, by any unit of PlayerSide.
				foreach (Item target in condition.Targets)
				{
					bool useCondActor = condition.Actors != null && condition.Actors.Length > 0;
					MapSquare itemSquare = target.Square;

					if (condition.Locations != null && condition.Locations.Length > 0 &&
					    (itemSquare == null || !condition.Locations.Any(x => gameState.GetMapSquareAt(x) == itemSquare)))
					{
						continue;
					}

					if ((!useCondActor && target.Owner != null && target.Owner.PlayerSide == condition.PlayerSide) ||
                        (useCondActor && condition.Actors.Contains(target.Owner)))
					{
						quantityReached++;

						if (quantityReached >= quantity)
						{
							condition.TriggerCount++;
							break;
						}
					}
				}

				// Once met, all target items are detached from their holders and squares and
				// re-cached.
				if (condition.IsReached)
				{
					foreach (Item target in condition.Targets)
					{
						target.Owner = null;
						target.Square = null;
						target.Cache();
					}
				}
			}
			else if (condition.Action == ConditionAction.POINTS)
			{
				// TargetQuantity must be set here, as reading Value of a null throws; fires when
				// the army's TotalWinPoints reaches it.
				int checkPoints = condition.TargetQuantity.Value;
				if (checkPoints <= gameState.Armies[(int)condition.PlayerSide].TotalWinPoints)
				{
					condition.TriggerCount++;
				}
			}

			// The action's reached list is created on first use; consequences then run in list
			// order.
			if (condition.IsReached)
			{
				if (lastAction.Consequence_ReachedConditions == null)
				{
					lastAction.Consequence_ReachedConditions = new List<Condition>();
				}
				lastAction.Consequence_ReachedConditions.Add (condition);
				foreach (Consequence consequence in condition.Consequences)
				{
					consequence.DoConsequence();
				}
			}
		}
	}

    protected override void OnCache()
    {
        base.OnCache();

        this.conditionsCache = null;
    }
}
