/*
 * Battles are started by pointing the shared Settings at a scenario and loading the FieldMain
 * scene, then driven frame by frame through the engine host and the NGUI driver, while the game's
 * state machine is read by the name of its current state's type. StartBattle, ToOwnActivation and
 * RunUntil are also what the other battle and board tests build on; ToOwnActivation must follow
 * StartBattle, since its first step is the mission window's OK. The facts walk a battle in turn
 * order: loading, zoom, deployment, orders, the computer's activation, the hand-over and the
 * supply phase.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class BattleTests
{
	internal static GAME_WORLD StartBattle(string scenario)
	{
		// Settings are static and shared by every test, so the saved-game flag is cleared on each
		// start and the named scenario is built afresh.
		Settings.SCENARIO_LOADSAVEDGAME = false;
		Settings.SCENARIO_CURRENT_NAME = scenario;
		Play.Start("FieldMain");
		// One second of frames lets the scene build its world before Settings.GAMEWORLD is read.
		EngineHost.RunSeconds(1);
		return Settings.GAMEWORLD;
	}

	// Mission info, automatic orders and the computer's activation: the player's first own activation.
	internal static GameState ToOwnActivation(GAME_WORLD world)
	{
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		RunUntil(world, "BasicGameStateOrders");
		Assert.True(NGUIDriver.Click("btnAuto"));
		Assert.True(NGUIDriver.Click("btnProceed"));
		RunUntil(world, "BasicGameStateActive");
		return world.GAME_Model.gameState;
	}

	/// <summary>
	/// States are compared by their type's name, such as "BasicGameStateOrders".
	/// </summary>
	static string State(GAME_WORLD world) { return world.CIM.GameStateBasic.CurrentState.GetType().Name; }

	// Runs frames until the machine is in that state; the computer thinks on its own thread, in real time.
	internal static void RunUntil(GAME_WORLD world, string state)
	{
		// A wall-clock budget: after 60 seconds the loop gives up and the Assert below fails with
		// the state actually reached, instead of the test hanging.
		Stopwatch clock = Stopwatch.StartNew();
		while (State(world) != state && clock.Elapsed < TimeSpan.FromSeconds(60))
		{
			EngineHost.RunFrames(1);
			// The short sleep gives the computer's thread real time between frames.
			Thread.Sleep(2);
		}
		Assert.Equal(state, State(world));
	}

	[Fact]
	public void FieldMainLoadsTheScenarioWithBothArmiesOnTheBoard()
	{
		GAME_WORLD world = StartBattle("TORLETRONEW1");

		Assert.Equal(49, world.GAME_Model.gameState.Squares.Count());
		foreach (cArmy army in new[] { world.OwnArmy, world.EnemyArmy })
		{
			cGameUnit[] units = army.Units.Cast<cGameUnit>().ToArray();
			Assert.Equal(5, units.Length);
			Assert.All(units, u => Assert.NotNull(u.unit.Square));
		}
		cGameUnit john = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == "US_HERO_JOHN");
		Assert.Equal(PlayerSide.ALLIES, john.unit.PlayerSide);
		// Until the mission window's OK is clicked, the machine stays in its start state with the
		// computer's deploy banner shown.
		Assert.Equal("BasicGameStateStartMission", State(world));
		string shown = NGUIDriver.Show();
		Assert.Contains("lblTitle_GER: AI - DEPLOY PHASE", shown);
		Assert.Contains("lblMBMessage2: Eliminate", shown);
	}

	// A notch of the mouse wheel up zooms the camera in (two pieces stand further apart on the screen),
	// down zooms it out.
	[Fact]
	public void TheMouseWheelZoomsTheBoardInAndOut()
	{
		GAME_WORLD world = StartBattle("TORLETRONEW1");
		cGameUnit[] units = world.OwnArmy.Units.Cast<cGameUnit>().Take(2).ToArray();
		// The pixel distance between two own units on screen; zooming in spreads them apart,
		// zooming out draws them together.
		Func<float> apart = () => Vector3.Distance(Camera.main.WorldToScreenPoint(units[0].transform.position), Camera.main.WorldToScreenPoint(units[1].transform.position));
		float start = apart();
		EngineHost.TurnWheel(0.1f);
		EngineHost.RunSeconds(1);
		Assert.True(apart() > start);
		// Two notches down after one up, so the net turn is one notch out and the distance should
		// end below its start.
		foreach (float notch in new[] { -0.1f, -0.1f })
		{
			EngineHost.TurnWheel(notch);
			EngineHost.RunSeconds(1);
		}
		Assert.True(apart() < start);
	}

	[Fact]
	public void AfterTheComputerDeploysEndingTheOwnDeploymentLeadsToTheOrders()
	{
		GAME_WORLD world = StartBattle("TORLETRONEW1");
		GameState gs = world.GAME_Model.gameState;
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		RunUntil(world, "BasicGameStateDeploy");
		Assert.Equal(PlayerSide.ALLIES, gs.TurnSide);
		Assert.Equal(DeploymentActionValidation.OK, new DeploymentAction(gs.OwnArmy).IsValid);
		Assert.All(gs.EnemyArmy.Units, u => Assert.Contains(u.Square, gs.EnemyArmy.DeploymentSquares));

		Assert.True(NGUIDriver.Click("btn_BACK"));
		RunUntil(world, "BasicGameStateOrders");
		Assert.Equal(Phase.ORDER, gs.Phase);
		EngineHost.RunSeconds(1);
		Assert.Contains("lblTitle_US: ORDER PHASE", NGUIDriver.Show());
	}

	// An army offering more than ten orders (three stars on each of the five units) gets the ten slots the rules allow.
	[Fact]
	public void AnArmyOfferingMoreThanTenOrdersCanStillEndTheOrderPhase()
	{
		GAME_WORLD world = StartBattle("TORLETRONEW2");
		GameState gs = world.GAME_Model.gameState;
		foreach (Unit u in gs.OwnArmy.Units)
			u.CurrentSide.OrderStars = 3;
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		RunUntil(world, "BasicGameStateOrders");
		// The slots are capped at MAX_ORDERS_COUNT rather than one per star offered.
		Assert.Equal(OrderAction.MAX_ORDERS_COUNT, new OrderAction(gs, PlayerSide.ALLIES).Orders.Length);

		Assert.True(NGUIDriver.Click("btnAuto"));
		Assert.Equal(OrderActionValidation.OK, new OrderAction(gs, PlayerSide.ALLIES).IsValid);
		Assert.True(NGUIDriver.Click("btnProceed"));
		// Two frames let the state machine act on the proceed before the phase is read.
		EngineHost.RunFrames(2);
		Assert.Equal(Phase.ACTIVATION, gs.Phase);
	}

	[Fact]
	public void OrdersAreRefusedUntilAssignedThenEndTheOrderPhase()
	{
		GAME_WORLD world = StartBattle("TORLETRONEW2");
		GameState gs = world.GAME_Model.gameState;
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		RunUntil(world, "BasicGameStateOrders");
		Assert.Equal(PlayerSide.ALLIES, gs.TurnSide);

		// Proceeding with no orders placed is refused: the machine stays in the orders state and
		// the order action is not valid.
		Assert.True(NGUIDriver.Click("btnProceed"));
		Assert.Equal("BasicGameStateOrders", State(world));
		Assert.NotEqual(OrderActionValidation.OK, new OrderAction(gs, PlayerSide.ALLIES).IsValid);

		Assert.True(NGUIDriver.Click("btnAuto"));
		Assert.Equal(OrderActionValidation.OK, new OrderAction(gs, PlayerSide.ALLIES).IsValid);
		Assert.Contains("lblMessageFade: All orders are placed.", NGUIDriver.Show());
		Assert.Contains(gs.OwnArmy.Units, u => u.Order != null);
		Assert.True(NGUIDriver.Click("btnProceed"));
		EngineHost.RunFrames(2);
		Assert.Equal(Phase.ACTIVATION, gs.Phase);
		Assert.Equal(PlayerSide.GERMAN, gs.TurnSide);
	}

	[Fact]
	public void TheComputerPlaysItsActivationsAndTheTurnComesBack()
	{
		GAME_WORLD world = StartBattle("TORLETRONEW2");
		GameState gs = world.GAME_Model.gameState;
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		RunUntil(world, "BasicGameStateOrders");
		Assert.True(NGUIDriver.Click("btnAuto"));
		Assert.True(NGUIDriver.Click("btnProceed"));
		// Read right after the proceed: the computer takes the first activation.
		Assert.Equal(PlayerSide.GERMAN, gs.TurnSide);

		RunUntil(world, "BasicGameStateActive");
		Assert.Equal(PlayerSide.ALLIES, gs.TurnSide);
		Assert.Equal(Phase.ACTIVATION, gs.Phase);
		Assert.Contains(gs.EnemyArmy.Units, u => u.IsActivated);
	}

	[Fact]
	public void EndingTheOwnActivationHandsTheNextOneToTheComputer()
	{
		GAME_WORLD world = StartBattle("TORLETRONEW2");
		GameState gs = ToOwnActivation(world);
		// Kept to check that ending the activation counts exactly one more.
		int activation = gs.ActivationCount;

		Assert.True(NGUIDriver.Click("btn_BACK"));
		Assert.Equal(PlayerSide.GERMAN, gs.TurnSide);
		Assert.Equal(activation + 1, gs.ActivationCount);
		Assert.Equal("BasicGameStateAgent", State(world));
	}

	// The own activations ended one by one lead to the supply phase (the enemies have had their activations, so the
	// computer passes); ending it with units left asks first, Cancel stays in supply and OK starts the next turn.
	[Fact]
	public void EndingTheSupplyWithUnitsLeftAsksAndOnlyOkStartsTheNextTurn()
	{
		GAME_WORLD world = StartBattle("TORLETRONEW2");
		GameState gs = ToOwnActivation(world);
		// With every enemy unit marked activated, the computer has nothing left to play, so each
		// hand-over comes straight back.
		foreach (Unit u in gs.EnemyArmy.Units) u.IsActivated = true;
		Stopwatch clock = Stopwatch.StartNew();
		while (gs.Phase != Phase.SUPPLY && clock.Elapsed < TimeSpan.FromSeconds(60))
		{
			// Each own activation is ended as it comes; like RunUntil, the loop gives up after 60
			// seconds.
			if (State(world) == "BasicGameStateActive" && gs.TurnSide == gs.OwnSide) NGUIDriver.Click("btn_BACK");
			EngineHost.RunFrames(1);
			Thread.Sleep(2);
		}
		// The supply phase itself is played in the active state.
		RunUntil(world, "BasicGameStateActive");
		Assert.True(NGUIDriver.Click("btn_BACK"));
		// With own units still able to act, Back asks before ending the supply.
		Assert.Contains("can still act", NGUIDriver.Show());
		Assert.True(NGUIDriver.Click("btn_CANCEL"));
		Assert.Equal(Phase.SUPPLY, gs.Phase);
		Assert.True(NGUIDriver.Click("btn_BACK"));
		Assert.True(NGUIDriver.Click("btn_OK"));
		RunUntil(world, "BasicGameStateOrders");
		// Only the OK ends the supply; the next turn, turn 2, opens in the orders state.
		Assert.Equal(2, gs.TurnCount);
	}
}
