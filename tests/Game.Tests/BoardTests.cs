using System.Linq;
using UnityEngine;
using Xunit;

// Taps and drags on the battle board, through the main camera, the touch stand-in and the game's own cInput.
public class BoardTests
{
	internal static Vector3 ScreenPoint(GAME_WORLD world, MapSquare sq)
	{
		return Camera.main.WorldToScreenPoint(world.GAME_Scenario.MapManager.GetWorldPosition_Square(sq.Position.Micro_y, sq.Position.Micro_x));
	}

	// The player's first own infantry unit able to act, once the board lets it be picked.
	internal static cGameUnit FirstActiveInfantry(GAME_WORLD world)
	{
		BattleTests.ToOwnActivation(world);
		cGameUnit unit = world.OwnArmy.Units.Cast<cGameUnit>().First(u => u.isActivable() && u.unit.UnitType == UnitType.INFANTRY);
		EngineHost.RunSeconds(1);
		for (int i = 0; i < 600 && !unit.isSelectable(); i++) EngineHost.RunFrames(1);
		return unit;
	}

	internal static void DragTo(GAME_WORLD world, cGameUnit unit, MapSquare sq)
	{
		Vector3 a = Camera.main.WorldToScreenPoint(unit.transform.position), b = ScreenPoint(world, sq);
		TouchDriver.Drag(a.x, a.y, b.x, b.y);
	}

	[Fact]
	public void ADeployedUnitLandsOnAFreeDeploymentSquareAndIsRefusedElsewhere()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW1");
		GameState gs = world.GAME_Model.gameState;
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateDeploy");
		EngineHost.RunSeconds(1.5f);
		cGameUnit john = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == "US_HERO_JOHN");
		MapSquare start = john.unit.Square;

		MapSquare outside = gs.Squares.First(s => !gs.OwnArmy.DeploymentSquares.Contains(s) && world.GAME_Scenario.GetUnitBySquareInBothArmies(s, true) == null);
		DragTo(world, john, outside);
		Assert.Equal(start, john.unit.Square);
		Assert.Equal("BasicGameStateDeploy", State(world));

		MapSquare free = gs.OwnArmy.DeploymentSquares.First(s => s != start && world.GAME_Scenario.GetUnitBySquareInBothArmies(s, true) == null);
		DragTo(world, john, free);
		Assert.Equal(free, john.unit.Square);
		Assert.Equal(DeploymentActionValidation.OK, new DeploymentAction(gs.OwnArmy).IsValid);

		// On the last row the Sherman's rear square would be off the map: it stays where it was.
		cGameUnit sherman = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == "US_SHERMAN");
		start = sherman.unit.Square;
		DragTo(world, sherman, gs.OwnArmy.DeploymentSquares.Where(s => world.GAME_Scenario.GetUnitBySquareInBothArmies(s, true) == null).OrderBy(s => s.Position.Micro_y).Last());
		Assert.Equal(start, sherman.unit.Square);
	}

	// Every open move here draws the enemy's opportunity fire, so the mover ends on the offered square or is shot on the way.
	[Fact]
	public void TheActiveUnitDraggedOntoAnOfferedSquareMovesAndElsewhereStays()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		GameState gs = world.GAME_Model.gameState;
		cGameUnit unit = FirstActiveInfantry(world);
		MapSquare start = unit.unit.Square;
		var moves = unit.GetPossibleMoves();

		MapSquare notOffered = gs.Squares.First(s => s != start && !moves.Any(m => m.Destination == s) && world.GAME_Scenario.GetUnitBySquareInBothArmies(s, true) == null);
		DragTo(world, unit, notOffered);
		Assert.Equal(start, unit.unit.Square);
		Assert.Equal("BasicGameStateActive", State(world));

		MovementAction offered = moves.First();
		DragTo(world, unit, offered.Destination);
		BattleTests.RunUntil(world, "BasicGameStateActive");
		Assert.NotEqual(start, unit.unit.Square);
		Assert.True(unit.unit.Square == offered.Destination || unit.unit.IsDestroyed);
		Assert.Equal("BasicGameStateActive", State(world));
	}

	// A press held on an enemy brings up the sight; released on an enemy the weapon reaches, the fire box opens and
	// its die fires the shot; released on a friend, nothing is fired. The enemy is the 1-square gun, whose turret the
	// result box shows. Once the result is closed, the camera is back where it was before the fire.
	[Fact]
	public void TheSightReleasedOnAReachableEnemyOpensTheFireBoxWhoseDieFiresTheShot()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		cGameUnit unit = FirstActiveInfantry(world);
		ShootingAction offered = unit.unit.UsableWeapons[0].GetShootingEnumerator(unit.unit).EnumerateAsList(true).First(s => s.Target.UnitType == UnitType.VEHICLE && s.Target.Length == 1);
		cGameUnit target = world.GAME_Scenario.GetUnitByUnitInBothArmies(offered.Target, false);
		Vector3 t = Camera.main.WorldToScreenPoint(target.transform.position), own = Camera.main.WorldToScreenPoint(unit.transform.position);

		TouchDriver.Drag(t.x, t.y, own.x, own.y);
		Assert.Equal("BasicGameStateActive", State(world));
		Assert.False(unit.unit.HasFired);

		Vector3 rig = Camera.main.transform.parent.position;
		TouchDriver.Drag(t.x, t.y, t.x, t.y);
		Assert.Equal("BasicGameStateFireBox", State(world));
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnDice"));
		EngineHost.RunSeconds(3);
		ShootingAction fired = (ShootingAction)world.GAME_Model.arrExecutedActions.Last();
		Assert.Equal(unit.unit, fired.Shooter);
		Assert.Equal(offered.Target, fired.Target);
		Assert.True(unit.unit.HasFired);
		Assert.Equal("BasicGameStateCombatAnimation", State(world));
		// The result shows when the fire animation ends; then a tap goes on.
		for (int i = 0; i < 20 && State(world) != "BasicGameStateActive"; i++) { EngineHost.RunSeconds(1); TouchDriver.Tap(640, 360); }
		Assert.Equal("BasicGameStateActive", State(world));
		EngineHost.RunSeconds(1);
		Assert.True(Vector3.Distance(rig, Camera.main.transform.parent.position) < 0.01f);
	}

	// A drag that starts on the map (a swipe, as FieldMain's input takes it) scrolls the board, in the order
	// phase and in the activation phase.
	[Fact]
	public void ADragStartingOnTheMapScrollsTheBoard()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW4");
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		DragOnTheMapScrolls(world);
		Assert.True(NGUIDriver.Click("btnAuto"));
		Assert.True(NGUIDriver.Click("btnProceed"));
		BattleTests.RunUntil(world, "BasicGameStateActive");
		DragOnTheMapScrolls(world);
	}

	static void DragOnTheMapScrolls(GAME_WORLD world)
	{
		EngineHost.RunSeconds(2);
		MapSquare sq = world.GAME_Model.gameState.Squares.First(s => world.GAME_Scenario.GetUnitBySquareInBothArmies(s, true) == null && new Rect(0, 0, Screen.width, Screen.height).Contains(ScreenPoint(world, s)));
		Vector3 a = ScreenPoint(world, sq);
		TouchDriver.Drag(a.x, a.y, a.x, a.y + 150);
		Assert.True(Vector3.Distance(a, ScreenPoint(world, sq)) > 50);
	}

	// A double tap on a unit shows its info window.
	[Fact]
	public void ADoubleTapOnAUnitShowsItsInfoWindow()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW4");
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		EngineHost.RunSeconds(1);
		TouchDriver.Tap("GERMAN_GE_PAK40_2_3");
		TouchDriver.Tap("GERMAN_GE_PAK40_2_3");
		Assert.Contains("lblName: PaK 40 anti-tank gun.", NGUIDriver.Show());
	}

	// A token that already holds a unit, given to another unit, takes the first unit's order away.
	[Fact]
	public void ATokenGivenToAnotherUnitClearsTheFirstUnitsOrder()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW4");
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		EngineHost.RunSeconds(1);
		cGameUnit rangers = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.name == "ALLIES_US_RANGERS_0_11");
		cGameUnit riflemen = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.name == "ALLIES_US_INF_RIFLEMEN_1_12");
		TouchDriver.Tap(rangers.name);
		int? order = rangers.unit.Order;
		Assert.NotNull(order);
		scriptButtonOrderType token = world.CIM.NguiWindowsManager.GetWindow(vWinOrders.Name).GetComponentsInChildren<scriptButtonOrderType>().Single(t => t.unit == rangers);

		// What a tap on the token, then on the Riflemen, hands the orders window.
		((vWinOrders)world.CIM.NguiWindowsManager.GetWindow(vWinOrders.Name)).assignOrderToButton(token, riflemen);
		Assert.Equal(order, riflemen.unit.Order);
		Assert.Null(rangers.unit.Order);
	}

	static string State(GAME_WORLD world) { return world.CIM.GameStateBasic.CurrentState.GetType().Name; }
}
