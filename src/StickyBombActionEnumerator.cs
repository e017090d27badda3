/*
 * Lists one sticky-bomb action for each enemy unit reachable by a movable link from the bomber's
 * square, skipping destroyed units and bunkers. CanAttachBomb is checked only when checkContext is
 * true, and enumeration stops as soon as the callback returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class StickyBombActionEnumerator : ActionEnumerator <StickyBombAction>
{
	public MapSquare subjectSquare;

	public StickyBombActionEnumerator(UnitWeapon weapon, Unit bomber): base(weapon.Unit)
	{
		Weapon = weapon;
		Bomber = bomber;

		// The square is taken once at construction, so later moves of the bomber are not seen by
		// this enumerator.
		subjectSquare = bomber.Square;
	}

	UnitWeapon Weapon
	{
		get;
		set;
	}

	public Unit Bomber
	{
		get;
		set;
	}

	public override void EnumerateActions(FoundActionDelegate onFoundAction, bool checkContext = true)
	{
		if (Bomber == null || !Weapon.IsStickyBomb)
		{
			return;
		}

		if (!Bomber.GameState.IsMapCached)
		{
			Bomber.GameState.CacheMap();
		}

		if (checkContext && !CanAttachBomb())
		{
			return;
		}

		List<Unit> targets = new List<Unit>();
		foreach (MapLink link in subjectSquare.mapLinks.Values)
		{
			if (!link.CanMove)
			{
				continue;
			}

			Unit unit = link.destination.Unit;
			// The targets list prevents a second action for a unit reached through more than one
			// link.
			if (unit != null
				&& !unit.IsDestroyed
				&& unit.UnitType != UnitType.BUNKER
				&& unit.PlayerSide != Bomber.PlayerSide
				&& !targets.Contains(unit))
			{
				targets.Add(unit);
				if (!onFoundAction(
					new StickyBombAction()
					{
						Subject = Bomber,
						Bomber = Bomber,
						Target = unit,
						Weapon = Weapon
					}))
				{
					return;
				}
			}
		}
	}

	public bool CanAttachBomb()
	{
		return (
				!(Bomber == null || Bomber.HasFiredWithConsumables || Bomber.HasFired || Bomber.IsActivated || Bomber.HasAssaulted)
		);
	}
}
