/*
 * Finds the area-shooting actions open to one shooter using one weapon. For ordinary area weapons
 * it works from each square the shooter occupies. From there it tries four interspaces around
 * every square of each enemy unit that passes the target checks, and, when the weapon can be
 * thrown into buildings, a point inside each adjacent building where another unit is present.
 * Smoke weapons instead try interspaces around every non-room square on the map. Tried interspaces
 * and buildings go into sets on the enumerator that are never cleared, so each is offered at most
 * once per instance, and a false return from the callback ends the search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AreaShootingActionEnumerator : ActionEnumerator<AreaShootingAction> {
	public MapSquare shooterSquare;

		public AreaShootingActionEnumerator (UnitWeapon weapon, Unit shooter) : base(weapon.Unit) {
		Weapon = weapon;
		Shooter = shooter;
		EvaluatedInterspaces = new HashSet<MapPoint>();
		EvaluatedBuildings = new HashSet<MapPoint>();
		// Starts as the shooter's square and is overwritten for each occupied square during
		// enumeration; CheckDistanceTo and the line-of-sight check both measure from it.
		shooterSquare = Shooter.Square;
	}

		UnitWeapon Weapon {get; set;}
	public Unit Shooter { get; set; }

	HashSet<MapPoint> EvaluatedInterspaces {get; set;}
	HashSet<MapPoint> EvaluatedBuildings {get; set;}

	GameState gameState;
	
	public override void EnumerateActions (FoundActionDelegate onFoundAction, Boolean checkContext = true)
	{
		if (Shooter == null || !Weapon.IsAreaWeapon)
			return;

		var tutorialItem = Shooter.GameState.CurrentTutorialItem;
		AreaShootingAction onlyAction = null;
		if (tutorialItem != null) {
			// During a tutorial, only its area-shooting step is offered, and only when that step
			// uses this weapon and this shooter.
			if (tutorialItem.Type != TutorialItemType.AREASHOOTINGACTION) return;
			onlyAction = (AreaShootingAction)tutorialItem.GetAction(null);
			if (onlyAction.Weapon != Weapon || onlyAction.Shooter != Shooter) return;
		}
		
		// The map cache is built, if missing, before any line-of-sight checks run.
		if (!Shooter.GameState.IsMapCached)
			Shooter.GameState.CacheMap();
		
		gameState = Shooter.GameState;

		if (checkContext && !CanShoot())
			return;

		// Smoke weapons skip the per-target search entirely.
		if (Weapon.Smoke != null)
		{
			EnumerateSmokeActions(onFoundAction, checkContext);
			return;
		}
		
		foreach (var shootingSquare in Shooter.Squares)
		{
			shooterSquare = shootingSquare;
			var stopped = false;
			// Enemy targets are searched only when the square lies outside a building or its
			// building allows shooting through.
			if (shooterSquare.Building == null || shooterSquare.Building.CanShootThru)
			foreach (var enemyUnit in Shooter.EnemyArmy.Units)
			{
				// The wrapper records a false return from the caller's callback so that the outer
				// loops stop as well.
				GetAreaShootingActionsForTarget(enemyUnit, action => { stopped = !onFoundAction(action); return !stopped; }, checkContext);
				if (stopped)
					return;
			}

			if (Weapon.CanBeThrownInBuildings)
				foreach (var mapLink in shooterSquare.mapLinks.Values) {
				// Only links leading to a ROOM square count, each building is considered once, and
				// only buildings where some square holds a unit other than the shooter are
				// offered.
				if (mapLink.destination == null || mapLink.destination.TerrainType != MapTerrainType.ROOM)
					continue;
				var building = mapLink.destination.Building;
				if (building == null || EvaluatedBuildings.Contains(building.Position))
					continue;
				EvaluatedBuildings.Add(building.Position);
				if (!building.Squares.Any(x=>x.Unit != null && x.Unit != Shooter))
					continue;
				// The throw is a direct shot aimed at the building's position plus MapPoint(Width,
				// Height, 0, 0) divided by 2.
				if (!onFoundAction(new AreaShootingAction {
					Building = building,
					Subject = Shooter,
					Shooter = Shooter,
					ShooterSquare = shooterSquare,
					IsDirectShot = true,
					Weapon = Weapon,
					Interspace = building.Position + new MapPoint(building.Width, building.Height, 0, 0) / 2
				}))
					return;
			}
		}
	}

	public List<AreaShootingAction> GetAreaShootingActionsForTarget(Unit enemyUnit, FoundActionDelegate onFoundAction, Boolean checkContext = true)
	{
		gameState = Shooter.GameState;	
		
		// With checkContext false, CanShoot only requires that a shooter exists.
		if (!CanShoot(checkContext))
			return null;
		// The target must be on another side, not destroyed, have an attack value for its unit
		// type in this weapon, not stand in a room and not be on an ambush side.
		if (!(enemyUnit.PlayerSide != Shooter.PlayerSide &&
			!enemyUnit.IsDestroyed && 
			Weapon.AttackValues[(int)enemyUnit.UnitType] != null &&
			enemyUnit.Square.TerrainType != MapTerrainType.ROOM &&
			(enemyUnit.CurrentSide.Ambush == null || !enemyUnit.CurrentSide.Ambush.Value)))
			return null;


		List<AreaShootingAction> result = null;
			
		foreach (var targetSquare in enemyUnit.Squares) {
			// Each square contributes candidates at offsets (0,0), (1,0), (0,1) and (1,1), and
			// points shared with neighbouring squares are skipped after the first try.
			for (var i = 0; i < 2; i++)
				for (var j = 0; j < 2; j++) {
					var interspace = targetSquare.Position + new MapPoint(i, j, 0, 0);
					if (EvaluatedInterspaces.Contains(interspace)) continue;
					EvaluatedInterspaces.Add(interspace);
					if (!CheckDistanceTo(interspace)) continue;

					var howitzerLOS = true;
					// Line of sight is checked only for dispersal or howitzer weapons; any other
					// weapon counts as a direct shot.
					if (Weapon.Dispersal != null || Weapon.Howitzer != null) {
						var losChecker = new LOSChecker {
							WatcherSquare = shooterSquare,
							TargetPosition = interspace,
							IsInterspace = true,
							Watcher = Shooter,
							LimitedRange = null,
							DistanceForPenalty = null,
							MustShotBeClear = true
						};
						howitzerLOS = losChecker.CheckLOS();
					}

					// A howitzer without clear sight skips the point, while a dispersal weapon
					// without sight still fires, but indirectly, which lets the shot scatter.
					if (!howitzerLOS && Weapon.Howitzer != null) continue;
					
					var areaShootingAction = new AreaShootingAction {
						Subject = Shooter,
						Shooter = Shooter,
						ShooterSquare = shooterSquare,
						IsDirectShot = howitzerLOS,
						Weapon = Weapon,
						Interspace = interspace
					};
					// The result stays null when nothing qualifies, so callers get null rather
					// than an empty list.
					if (result == null) result = new List<AreaShootingAction>();
					result.Add(areaShootingAction);
					// A false return from the callback ends the search and returns the actions
					// found so far.
					if (!onFoundAction(areaShootingAction))
						return result;
				}
		}
		return result;

	}

	public void EnumerateSmokeActions(FoundActionDelegate onFoundAction, Boolean checkContext = true)
	{
		gameState = Shooter.GameState;
		if (!CanShoot(checkContext))
			return;

		// Smoke candidates get no range or sight check and always use the shooter's own square.
		foreach (var targetSquare in gameState.Squares) {
			if (targetSquare.TerrainType == MapTerrainType.ROOM) continue;
			for (var i = 0; i < 2; i++)
				for (var j = 0; j < 2; j++) {
					var interspace = targetSquare.Position + new MapPoint(i, j, 0, 0);
					if (EvaluatedInterspaces.Contains(interspace)) continue;
					EvaluatedInterspaces.Add(interspace);
					
					var areaShootingAction = new AreaShootingAction {
						Subject = Shooter, 
						Shooter = Shooter, 
						ShooterSquare = Shooter.Square, 
						IsDirectShot = false, 
						Weapon = Weapon, 
						Interspace = interspace
					};
					if (!onFoundAction(areaShootingAction))
						return;
				}
		}
	}
	
	public Boolean CanShoot(Boolean checkContext = true)
	{
		if (Shooter == null) return false;
		
		if (!checkContext) return true;

		// With context, shooting requires that no consumable has been fired, that a consumable
		// weapon is used only before any fire, that the shooter is not activated and the weapon
		// has not fired, that fire on the move is allowed or the shooter has not moved, and that
		// the shooter has not assaulted.
		return !(!(Shooter != null
				 && !Shooter.HasFiredWithConsumables
				 && (!Weapon.IsConsumable || (!Shooter.HasFired && !Shooter.HasFiredOnTheMove))
				 && (!Shooter.IsActivated && !Weapon.HasFired)
				 && (Weapon.GetFireOnMoveBy(Shooter) != null || !Shooter.HasMoved))
			|| Shooter.HasAssaulted);
	}
	
	public Boolean CheckDistanceTo (MapPoint interspace)
	{
		if (Weapon.LimitedRange == null) return true;
		// Distance is the larger micro-axis gap from the shooter square offset by (0,0,1,1),
		// halved with integer division: gaps of 6 and 2 give 6/2 = 3, which is within a range of
		// 3, and a gap of 7 also gives 3.
		var myPosition = shooterSquare.Position + new MapPoint (0, 0, 1, 1);

		var distance = Math.Max (Math.Abs (interspace.Micro_x - myPosition.Micro_x), 
		               		Math.Abs (interspace.Micro_y - myPosition.Micro_y));
		return distance/2 <= Weapon.LimitedRange.Value;
	}

}
