using System.Linq;
using UnityEngine;
using Xunit;

// Undo and the special actions on the battle board, through drags and the fire buttons (TORLETRONEW2 and 4, own first activation).
public class BoardSpecialTests
{
	static GAME_WORLD Activation(out cGameUnit unit)
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		unit = BoardTests.FirstActiveInfantry(world);
		return world;
	}

	// TORLETRONEW4: the unit of that name has the player's first activation.
	static cGameUnit Special(out GAME_WORLD world, string name)
	{
		world = BattleTests.StartBattle("TORLETRONEW4");
		return BoardCombatTests.FirstToAct(world, name);
	}

	// The Rangers start hidden in ambush: their move draws no fire and is undone once; so is showing them (the ambush button).
	[Fact]
	public void UndoPutsTheMovedUnitBackOnceAndOnlyOnce()
	{
		GAME_WORLD world;
		cGameUnit unit = Special(out world, "US_RANGERS");
		Assert.True(unit.unit.IsAmbushed);
		MapSquare start = unit.unit.Square, to = world.GAME_Model.gameState.GetMapSquareAt(new MapPoint(0, 5));
		Vector3 at = unit.transform.position;
		BoardTests.DragTo(world, unit, to);
		EngineHost.RunSeconds(4);
		Assert.Equal(to, unit.unit.Square);
		Assert.NotEqual(at, unit.transform.position);

		Assert.True(NGUIDriver.Click("btnUNDO"));
		EngineHost.RunSeconds(1);
		Assert.Equal(start, unit.unit.Square);
		Assert.False(unit.unit.HasMoved);
		Assert.Equal(at, unit.transform.position);
		Assert.Equal("BasicGameStateActive", world.CIM.GameStateBasic.CurrentState.GetType().Name);
		Assert.False(NGUIDriver.Click("btnUNDO"));

		Assert.True(NGUIDriver.Click("btnFire5"));
		Assert.False(unit.unit.IsAmbushed);
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnUNDO"));
		Assert.True(unit.unit.IsAmbushed);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Showing the Rangers (the ambush button) before they move, then the undo: they are hidden again and yet to move.
	[Fact]
	public void UndoingTheAmbushButtonLeavesTheRangersYetToMove()
	{
		GAME_WORLD world;
		cGameUnit unit = Special(out world, "US_RANGERS");
		Assert.False(unit.unit.HasMoved);
		Assert.True(NGUIDriver.Click("btnFire5"));
		Assert.True(unit.unit.HasMoved);
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnUNDO"));
		Assert.True(unit.unit.IsAmbushed);
		Assert.False(unit.unit.HasMoved);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The tripod button sets the machine gun up (its other side); the undo takes it down again.
	[Fact]
	public void TheTripodIsSetUpFromItsButtonAndUndone()
	{
		GAME_WORLD world;
		cGameUnit team = Special(out world, "US_M1917_TEAM");
		Assert.True(NGUIDriver.Click("btnFire5"));
		Assert.Equal(true, team.unit.CurrentSide.Tripod);
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnUNDO"));
		Assert.Equal(false, team.unit.CurrentSide.Tripod);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A double click on the tripod button (the first click sets it up) shows the ability window in words; it closes with its button.
	[Fact]
	public void TheAbilityWindowDescribesTheTripodAndCloses()
	{
		GAME_WORLD world;
		Special(out world, "US_M1917_TEAM");
		Assert.True(NGUIDriver.Click("btnFire5"));
		EngineHost.Frame();
		Assert.True(NGUIDriver.Click("btnFire5"));
		Assert.Contains("lblMessageBottom: The weapon is set up on its tripod.", NGUIDriver.Show());
		Assert.True(NGUIDriver.Click("btnClose"));
		Assert.DoesNotContain("lblDescr: TRIPOD", NGUIDriver.Show());
		Assert.Empty(EngineHost.Exceptions);
	}

	// On watch (the opportunity fire button) the BAR squad may still fire on the enemy's moves after its activation.
	[Fact]
	public void OnWatchTheBarSquadKeepsItsOpportunityFireAfterItsActivation()
	{
		GAME_WORLD world;
		cGameUnit bar = Special(out world, "US_BAR_SQUAD");
		Assert.True(NGUIDriver.Click("btnFire5"));
		Assert.True(NGUIDriver.Click("btn_BACK"));
		Assert.True(bar.unit.IsActivated);
		Assert.True(bar.unit.HasOpportunityFire);
	}

	// The sticky bomb button, a press on the Panzer next to the Engineers and the confirmation put the bomb on it.
	[Fact]
	public void TheEngineersStickABombOnTheTankNextToThem()
	{
		GAME_WORLD world;
		cGameUnit engineers = Special(out world, "US_ENGINEERS");
		cGameUnit tank = world.EnemyArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == "GE_PANZER_IV");
		Assert.True(NGUIDriver.Click("btnFire1"));
		Vector3 t = Camera.main.WorldToScreenPoint(tank.transform.position);
		TouchDriver.Drag(t.x, t.y, t.x, t.y);
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnConfirmSticky"));
		EngineHost.RunSeconds(3);
		Assert.Contains(engineers.unit, tank.unit.StickyBombers);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The Sherman's cannon, aimed from an enemy onto the house, rolls its DESTRUCTION dice against the house.
	[Fact]
	public void TheShermansCannonFiresItsDestructionAtTheHouse()
	{
		GAME_WORLD world;
		cGameUnit sherman = Special(out world, "US_SHERMAN");
		BuildingDestructionAction offered = sherman.unit.UsableWeapons[0].GetBuildingDestructionEnumerator(sherman.unit).EnumerateAsList(true).Single();
		Vector3 e = Camera.main.WorldToScreenPoint(world.EnemyArmy.Units.Cast<cGameUnit>().First().transform.position);
		Vector3 h = BoardTests.ScreenPoint(world, offered.TargetSquare);
		Assert.True(NGUIDriver.Click("btnFire1"));
		TouchDriver.Drag(e.x, e.y, h.x, h.y);
		Assert.Equal("BasicGameStateFireBox", world.CIM.GameStateBasic.CurrentState.GetType().Name);
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnDice"));
		BoardCombatTests.TapUntilActive(world);

		BuildingDestructionAction fired = (BuildingDestructionAction)world.GAME_Model.arrExecutedActions.Last();
		Assert.Same(offered.Target, fired.Target);
		Assert.Equal(fired.Consequence_TargetDamage, fired.Target.Damage);
		Assert.True(sherman.unit.HasFired);
		Assert.Empty(EngineHost.Exceptions);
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
