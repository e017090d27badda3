/*
 * Finds the best shot at each enemy unit for one weapon and one shooter. EnumerateActions returns
 * early for area or sticky-bomb weapons, when a tutorial step asks for a different shot, or when
 * CanShoot refuses. Otherwise it asks GetShootingActionForTarget about every enemy unit until the
 * callback returns false. For each target, every pair of shooter square and target square gets a
 * line-of-sight check, and the hit needing the lowest roll becomes the one action reported. The
 * static stopwatch and counter sum the time and number of LOS checks across all instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

public class ShootingActionEnumerator : ActionEnumerator<ShootingAction>
{
	public ShootingActionEnumerator(UnitWeapon weapon, Unit shooter)
		: base(weapon.Unit)
	{
		Weapon = weapon;
		Shooter = shooter;
	}

	private UnitWeapon Weapon
	{
		get;
		set;
	}

	public Unit Shooter
	{
		get;
		set;
	}

	public static Stopwatch sw = new Stopwatch();
	public static long swCount = 0;

	public override void EnumerateActions(FoundActionDelegate onFoundAction, bool checkContext = true)
	{
		if (Shooter == null || Weapon.IsAreaWeapon || Weapon.IsStickyBomb)
		{
			sw.Stop();
			return;
		}

		TutorialItem tutorialItem = Shooter.GameState.CurrentTutorialItem;
		// Cleared on each enumeration; when set, GetShootingActionForTarget reports this tutorial
		// action as it is instead of searching squares.
		tutorialAction = null;

		if (tutorialItem != null)
		{
			if ((tutorialItem.Type != TutorialItemType.SHOOTINGACTION))
			{
				sw.Stop();
				return;
			}

			tutorialAction = (ShootingAction)tutorialItem.GetAction(null);

			if (tutorialAction.Weapon != Weapon || tutorialAction.Shooter != Shooter)
			{
				sw.Stop();
				return;
			}
		}

		if (!Shooter.GameState.IsMapCached)
		{
			Shooter.GameState.CacheMap();
		}

		if (!CanShoot(checkContext))
		{
			sw.Stop();
			return;
		}

		bool stopRequested = false;
		foreach (var enemyUnit in Shooter.EnemyArmy.Units)
		{
			// The wrapper records whether the caller asked to stop, so the loop ends after the
			// first false return.
			GetShootingActionForTarget(enemyUnit, (action) => { stopRequested = !onFoundAction(action); return !stopRequested; });
			if (stopRequested) break;
		}
		sw.Stop();
	}

	/// <summary>
	/// Returns the single action found for the target, or null when the shooter cannot fire or no
	/// square pair has a hit.
	/// </summary>
	public ShootingAction GetShootingActionForTarget(Unit enemyUnit, bool checkContext = true)
	{
		ShootingAction result = null;
		GetShootingActionForTarget(enemyUnit, (action) =>
		{
			result = action;
			return false;
		}, checkContext);
		return result;
	}

	public void GetShootingActionForTarget(Unit enemyUnit, FoundActionDelegate onFoundAction, bool checkContext = true)
	{
		if (!CanShoot(checkContext))
		{
			sw.Stop();
			return;
		}

		ShootingAction shootingAction = null;

		// AttackValues is indexed by the target's UnitType, and a null entry skips the target.
		if (enemyUnit.PlayerSide != Shooter.PlayerSide
			&& enemyUnit.Square != null
			&& !enemyUnit.CurrentSide.IsWreck
			&& !enemyUnit.IsFrozen
			&& Weapon.AttackValues[(int)enemyUnit.UnitType] != null
			)
		{
			// Fire at target, choose shooter square and target square
			target = enemyUnit;
			shootingAction = null;
			int minWeapon = int.MaxValue;

			if (tutorialAction != null)
			{
				shootingAction = tutorialAction;
			}
			else
			{
				foreach (var shooterSquare in Shooter.Squares)
				{
					if (tutorialAction != null && shooterSquare != tutorialAction.ShooterSquare)
					{
						continue;
					}

					foreach (var targetSquare in enemyUnit.Squares)
					{
						if (tutorialAction != null && targetSquare != tutorialAction.TargetSquare)
						{
							continue;
						}

						this.shooterSquare = shooterSquare;
						this.targetSquare = targetSquare;

						var los = new LOSChecker()
						{
							WatcherSquare = this.shooterSquare,
							TargetSquare = this.targetSquare,
							Watcher = Shooter,
							Target = target,
							LimitedRange = Weapon.LimitedRange,
							DistanceForPenalty = (Weapon.IsSniper || Weapon.Hawkeye || Weapon.Howitzer != null || Weapon.IndirectFire != null) ? (int?)null : 7 // No distance penalty for sniper & hawkeye (and no "indirect fire" penalty either)
						};

						sw.Start();
						swCount++;

						los.CheckLOS();

						if (los.Hit)
						{
							var shootAction = new ShootingAction()
							{
								Shooter = Shooter,
								Weapon = Weapon,

								ShotSide = los.ShotSide,

								ShooterSquare = los.WatcherSquare,
								Target = los.Target,
								TargetSquare = los.TargetSquare,

								LOSPenalties = los.Penalties
							};

							var rollNeeded = shootAction.MinRollRequired;

							sw.Stop();

							// A hit replaces the kept one only with a strictly lower roll, so ties
							// keep the square pair tried first; rolls of 5, 5 and then 4 keep the
							// third shot.
							if (shootingAction == null || shootAction.MinRollRequired < minWeapon)
							{
								shootingAction = shootAction;
								minWeapon = rollNeeded;
							}
						}
						else
						{
							sw.Stop();
						}
					}
				}
			}
		}

		sw.Stop();

		if (shootingAction != null)
		{
			onFoundAction(shootingAction);
		}
	}

	bool? canShoot = null;
	/// <summary>
	/// The result is cached in canShoot after the first call, so later calls return it whatever
	/// checkContext they pass. Without context only the weapon kind and primary-weapon damage are
	/// checked. With context the shooter's turn state must also allow firing; for example, a
	/// shooter that has moved needs a fire-on-move rule for this weapon.
	/// </summary>
	public bool CanShoot(bool checkContext = true)
	{
		if (canShoot != null)
		{
			return canShoot.Value;
		}

		if (Shooter == null || Weapon.IsAreaWeapon || Weapon.IsStickyBomb || (Weapon.IsPrimary && Shooter.DamageMarkers != null && Shooter.DamageMarkers[(int)DamageMarker.PRIMARY_WEAPON] > 0))
		{
			return (bool)(canShoot = false);
		}

		if (!checkContext)
		{
			return (bool)(canShoot = true);
		}

		return (bool)(canShoot = (
							  !Shooter.HasFiredWithConsumables
							  && (!Weapon.IsConsumable || (!Shooter.HasFired && !Shooter.HasFiredOnTheMove))
							  && !Shooter.IsActivated
							  && !Weapon.HasFired
							  && !(Shooter.DamageMarkers != null && Shooter.GetDamageMarker(DamageMarker.CREW) > 0 && Shooter.UsableWeapons.Any(x => x.HasFired && x.Id != Weapon.Id))
							  && (Weapon.GetFireOnMoveBy(Shooter) != null || !Shooter.HasMoved)
							  && !Shooter.HasAssaulted
							  ));
	}

	public MapSquare shooterSquare;
	public MapSquare targetSquare;
	MapSquare lastCheckedSquare;
	private Unit target;
	private bool hit;
	private bool mustContinue;
	private int shotSide;
	private MapBuilding currentBuilding;
	private int roomsCrossed;
	private List<BonusModifier> losPenalties;
	private ShootingAction tutorialAction;
}
