using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A game piece's view on the rules: the moves, assaults, shots and deploy squares the unit's game
/// state allows now, worked out through the unit model's enumerators.
/// </summary>
public class vUnitMovementsManager {

	private cGameUnit gameUnit;

	public vUnitMovementsManager(cGameUnit unit) {
		gameUnit = unit;
	}

	private Unit unit {
		get { return gameUnit.unit; }
	}

	private List<MovementAction> AllMoves() {
		return unit.MovementEnumerator.EnumerateAsList(true);
	}

	/// <summary>Moves without the assaults, which GetPossibleAssaults returns.</summary>
	public List<MovementAction> GetPossibleMoves() {
		return AllMoves().Where(x => !(x is AssaultAction)).ToList();
	}

	public List<AssaultAction> GetPossibleAssaults() {
		return AllMoves().OfType<AssaultAction>().ToList();
	}

	/// <summary>Deploy squares of the unit's army where it can be deployed with its facing (all its squares).</summary>
	public List<MapSquare> GetPossibleDestinationsForDeploy() {
		MapSquare[] squares = unit.Army.DeploymentSquares;
		if (squares == null)
			return new List<MapSquare>();
		return squares.Where(x => x != null && unit.CanBeDeployedAt(x, unit.Direction)).ToList();
	}

	public List<ShootingAction> GetShootingActions() {
		List<ShootingAction> result = new List<ShootingAction>();
		foreach (UnitWeapon w in unit.UsableWeapons)
			if (!w.IsAreaWeapon && !w.IsStickyBomb)
				result.AddRange(GetShootingActions(w));
		return result;
	}

	public List<ShootingAction> GetShootingActions(UnitWeapon w) {
		return w.GetShootingEnumerator(unit).EnumerateAsList(true);
	}

	public List<AreaShootingAction> GetAreaShootingActions(UnitWeapon w) {
		return w.GetAreaShootingEnumerator(unit).EnumerateAsList(true);
	}

	public List<StickyBombAction> GetStickyBombActions(UnitWeapon w) {
		return w.GetStickyBombEnumerator(unit).EnumerateAsList(true);
	}

	public List<BuildingDestructionAction> GetBuildingShootingActions() {
		List<BuildingDestructionAction> result = new List<BuildingDestructionAction>();
		foreach (UnitWeapon w in unit.UsableWeapons)
			result.AddRange(GetBuildingShootingActions(w));
		return result;
	}

	public List<BuildingDestructionAction> GetBuildingShootingActions(UnitWeapon w) {
		if (w == null)
			return new List<BuildingDestructionAction>();
		return new BuildingDestructionActionEnumerator(w, unit).EnumerateAsList(true);
	}

	public List<WreckDestructionAction> GetWreckShootingActions() {
		List<WreckDestructionAction> result = new List<WreckDestructionAction>();
		foreach (UnitWeapon w in unit.UsableWeapons)
			result.AddRange(GetWreckShootingActions(w));
		return result;
	}

	public List<WreckDestructionAction> GetWreckShootingActions(UnitWeapon w) {
		if (w == null)
			return new List<WreckDestructionAction>();
		return new WreckDestructionActionEnumerator(w, unit).EnumerateAsList(true);
	}

	/// <summary>The moves (one per facing) that end on the target square.</summary>
	public List<MovementAction> getDirectionsByDestination(MapSquare target) {
		return GetPossibleMoves().Where(x => x.Destination == target).ToList();
	}

	public MovementAction getMovementActionByDestinationAndDirection(MapSquare target, int direction) {
		return getDirectionsByDestination(target).FirstOrDefault(x => x.DirectionAfter.DirectionValue == direction);
	}
}
