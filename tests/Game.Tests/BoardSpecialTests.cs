using System.Linq;
using UnityEngine;
using Xunit;

// Undo and the special actions on the battle board, through drags and the fire buttons (TORLETRONEW2, own first activation).
public class BoardSpecialTests
{
	static GAME_WORLD Activation(out cGameUnit unit)
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		unit = BoardTests.FirstActiveInfantry(world);
		return world;
	}

	[Fact]
	public void UndoPutsTheMovedUnitBackOnceAndOnlyOnce()
	{
		cGameUnit unit;
		GAME_WORLD world = Activation(out unit);
		// Enemies that have had their activations fire no opportunity fire.
		foreach (Unit u in world.GAME_Model.gameState.EnemyArmy.Units) u.IsActivated = true;
		MapSquare start = unit.unit.Square;
		Vector3 at = unit.transform.position;
		MovementAction offered = unit.GetPossibleMoves().First();
		BoardTests.DragTo(world, unit, offered.Destination);
		EngineHost.RunSeconds(4);
		Assert.Equal(offered.Destination, unit.unit.Square);
		Assert.NotEqual(at, unit.transform.position);

		Assert.True(NGUIDriver.Click("btnUNDO"));
		EngineHost.RunSeconds(1);
		Assert.Equal(start, unit.unit.Square);
		Assert.False(unit.unit.HasMoved);
		Assert.Equal(at, unit.transform.position);
		Assert.Equal("BasicGameStateActive", world.CIM.GameStateBasic.CurrentState.GetType().Name);
		Assert.False(NGUIDriver.Click("btnUNDO"));
	}

	[Fact]
	public void AMoveInSightOfAnEnemyYetToActDrawsItsOpportunityFireAndCannotBeUndone()
	{
		cGameUnit unit;
		GAME_WORLD world = Activation(out unit);
		int done = world.GAME_Model.arrExecutedActions.Count;
		MovementAction offered = unit.GetPossibleMoves().First();
		BoardTests.DragTo(world, unit, offered.Destination);
		// The shot is played in the computer's fire box, under the opportunity fire message.
		BattleTests.RunUntil(world, "BasicGameStateFireBoxAI");
		Assert.Contains("lblMsgOpportunityFireEnemy", NGUIDriver.Show());
		BattleTests.RunUntil(world, "BasicGameStateActive");
		ShootingAction shot = world.GAME_Model.arrExecutedActions.Skip(done).OfType<ShootingAction>().Single();
		Assert.Equal(unit.unit, shot.Target);
		Assert.Equal(PlayerSide.GERMAN, shot.Shooter.PlayerSide);
		Assert.True(shot.Shooter.HasFired);
		Assert.True(shot.Shooter.IsActivated);
		EngineHost.RunSeconds(4);
		Assert.Null(world.GAME_Model.lastActionForUndo);
		Assert.False(NGUIDriver.Click("btnUNDO"));
	}

	// TORLETRO2, as RulesTests loads it: John's Thompson hits the grenadiers as they leave (2,1) and they carry on to (2,3).
	[Fact]
	public void TheRestOfAMoveThatDrewOpportunityFireCannotBeUndone()
	{
		EngineHost.Reset();
		PanelQuickMenu.Scenario = null;
		CampaignManager.Instance.PlayingScenario = null;
		MultiplayerManager.Instance.PlayingScenario = null;
		GAME_MODEL model = new GAME_MODEL();
		model.CreateScenario("TORLETRO2");
		GameState gs = model.gameState;
		gs.Phase = Phase.ACTIVATION;
		Unit gren = gs.Units.Single(u => u.Name == "GE_INF_GRENADIERS");
		MapSquare target = gs.GetMapSquareAt(new MapPoint(2, 3));

		gren.MovementEnumerator.EnumerateAsList().Single(m => m.Destination == target).DoAction(true);
		Assert.IsType<ShootingAction>(model.arrExecutedActions[0]);
		Assert.Same(target, gren.Square);
		Assert.Null(model.lastActionForUndo);
	}
}
