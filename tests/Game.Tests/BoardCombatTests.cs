using System.Linq;
using UnityEngine;
using Xunit;

// Area fire and assault on the battle board, by taps, drags and clicks, as BoardTests does for move and fire.
public class BoardCombatTests
{
	static string State(GAME_WORLD world) { return world.CIM.GameStateBasic.CurrentState.GetType().Name; }

	// The Riflemen take order 1 (a tap on them in the order phase), the rest is auto-assigned; the Germans play first.
	static cGameUnit RiflemenActive(GAME_WORLD world) { return FirstToAct(world, "US_INF_RIFLEMEN"); }

	// The own unit of that name takes order 1, the rest is auto-assigned; it is returned in its activation.
	internal static cGameUnit FirstToAct(GAME_WORLD world, string name)
	{
		Assert.True(NGUIDriver.Click("btn_OK_MISSION"));
		BattleTests.RunUntil(world, "BasicGameStateOrders");
		return OrderedFirst(world, name);
	}

	// FirstToAct from the order phase on.
	internal static cGameUnit OrderedFirst(GAME_WORLD world, string name)
	{
		cGameUnit riflemen = world.OwnArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == name);
		Vector3 p = Camera.main.WorldToScreenPoint(riflemen.transform.position);
		TouchDriver.Tap(p.x, p.y);
		Assert.Equal(0, riflemen.unit.Order);
		Assert.True(NGUIDriver.Click("btnAuto"));
		Assert.True(NGUIDriver.Click("btnProceed"));
		BattleTests.RunUntil(world, "BasicGameStateActive");
		EngineHost.RunSeconds(1);
		for (int i = 0; i < 600 && !riflemen.isSelectable(); i++) EngineHost.RunFrames(1);
		return riflemen;
	}

	internal static void TapUntilActive(GAME_WORLD world)
	{
		for (int i = 0; i < 20 && State(world) != "BasicGameStateActive"; i++) { EngineHost.RunSeconds(1); TouchDriver.Tap(640, 360); }
		Assert.Equal("BasicGameStateActive", State(world));
	}

	// The rifle grenade button, a press held on an enemy, the sight released on a blast area around it: the fire box
	// opens, its die rolls every shot of the area, and each target ends as its shot decided.
	[Fact]
	public void ARifleGrenadeAimedAtABlastAreaHitsEveryUnitInIt()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		cGameUnit riflemen = RiflemenActive(world);
		Vector3 own = Camera.main.WorldToScreenPoint(riflemen.transform.position);
		TouchDriver.Tap(own.x, own.y);
		EngineHost.RunSeconds(0.5f);
		scriptButtonFireType grenade = Object.FindObjectsOfType<scriptButtonFireType>().Single(b => b.Weapon != null && b.Weapon.Name == "RifleGrenade");
		Assert.True(NGUIDriver.Click(grenade.name));

		cGameUnit grenadiers = world.EnemyArmy.Units.Cast<cGameUnit>().Single(u => u.unit.Name == "GE_INF_GRENADIERS");
		AnimateRotateObject area = Object.FindObjectsOfType<AnimateRotateObject>()
			.Where(m => m.gameObject.layer == 12 && m.areashoot != null && m.areashoot.ActualBlastArea.ShootingActions.Any(s => s.Target == grenadiers.unit))
			.OrderBy(m => Camera.main.WorldToScreenPoint(m.transform.position).y).First();
		Vector3 t = Camera.main.WorldToScreenPoint(grenadiers.transform.position), at = Camera.main.WorldToScreenPoint(area.transform.position);
		TouchDriver.Drag(t.x, t.y, at.x, at.y);
		Assert.Equal("BasicGameStateFireBoxBlast", State(world));
		EngineHost.RunSeconds(1);
		Assert.True(NGUIDriver.Click("btnDice"));
		TapUntilActive(world);

		AreaShootingAction fired = (AreaShootingAction)world.GAME_Model.arrExecutedActions.Last();
		Assert.Equal(riflemen.unit, fired.Shooter);
		Assert.Equal("RifleGrenade", fired.Weapon.Name);
		Assert.Contains(fired.ActualBlastArea.ShootingActions, s => s.Target == grenadiers.unit);
		foreach (ShootingAction shot in fired.ActualBlastArea.ShootingActions)
		{
			Assert.True(shot.AttackerDiceRolls.HasLastRoll);
			Assert.Equal(shot.Consequence_TargetSquare, shot.Target.Square);
			if (shot.Target.Square != null) Assert.Equal(shot.Consequence_TargetSide, shot.Target.CurrentSide);
			Assert.Equal(shot.Consequence_TargetSuppressedCount, shot.Target.SuppressedCount);
		}
		Assert.True(riflemen.unit.HasFired);
	}

	// Dragged onto an enemy across open ground, the Riflemen draw the Panzer's opportunity fire: only the fire is played,
	// in the computer's fire box, and no assault dice are offered.
	[Fact]
	public void AnAssaultThatDrawsOpportunityFirePlaysOnlyTheFire()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW2");
		cGameUnit riflemen = RiflemenActive(world);
		AssaultAction offered = riflemen.GetPossibleAssaults().First();
		Assert.NotNull(offered.Consequence_OpportunityFireEvent);
		int before = world.GAME_Model.arrExecutedActions.Count;
		BoardTests.DragTo(world, riflemen, offered.defender.Square);
		BattleTests.RunUntil(world, "BasicGameStateFireBoxAI");
		BattleTests.RunUntil(world, "BasicGameStateActive");
		Assert.Empty(world.GAME_Model.arrExecutedActions.Skip(before).OfType<AssaultAction>());
		Assert.Equal(riflemen.unit, world.GAME_Model.arrExecutedActions.Skip(before).OfType<ShootingAction>().Single().Target);
	}

	// TORLETRONEW4: from the house next to the Grenadiers the Riflemen's assault draws no fire (its walls hide them); the dice roll before the dice
	// camera shows them, the fight is played to its end (the defender fires its last weapon) and its result applied.
	[Fact]
	public void AnAssaultFromNextToTheEnemyShowsTheRollItAppliesAndEnds()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW4");
		cGameUnit riflemen = FirstToAct(world, "US_INF_RIFLEMEN");
		AssaultAction offered = riflemen.GetPossibleAssaults().First(a => a.defender.Name == "GE_INF_GRENADIERS");
		BoardTests.DragTo(world, riflemen, offered.defender.Square);
		Assert.Equal("BasicGameStateAssault", State(world));
		EngineHost.RunSeconds(8);
		Assert.True(NGUIDriver.Click("btnDice"));
		TapUntilActive(world);

		AssaultAction done = world.GAME_Model.arrExecutedActions.OfType<AssaultAction>().Single();
		Assert.True(done.AttackerDiceRolls.HasLastRoll && done.DefenderDiceRolls.HasLastRoll);
		Assert.Equal(done.Consequence_AttackerSide, riflemen.unit.CurrentSide);
		Assert.Equal(done.Consequence_DefenderSide, offered.defender.CurrentSide);
		Assert.Empty(EngineHost.Exceptions);
	}

	// TORLETRONEW4: dragged onto the MG 42 two squares off, the Riflemen step next to it and draw its fire; alive, they
	// fight the assault in its window with its dice, shot down they are gone. Either way the activation goes on.
	[Fact]
	public void AnAssaultThatDrawsFireEndsBackInTheActivation()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRONEW4");
		cGameUnit riflemen = FirstToAct(world, "US_INF_RIFLEMEN");
		AssaultAction offered = riflemen.GetPossibleAssaults().Single(a => a.defender.Name == "GE_MG42_TEAM");
		Assert.NotNull(offered.Consequence_OpportunityFireEvent);
		BoardTests.DragTo(world, riflemen, offered.defender.Square);
		BattleTests.RunUntil(world, "BasicGameStateFireBoxAI");
		for (int i = 0; i < 1800 && State(world) != "BasicGameStateAssault" && State(world) != "BasicGameStateActive"; i++) EngineHost.RunFrames(1);
		if (riflemen.unit.IsDestroyed)
		{
			Assert.Equal("BasicGameStateActive", State(world));
			Assert.False(riflemen.gameObject.activeSelf);
		}
		else
		{
			Assert.Equal("BasicGameStateAssault", State(world));
			EngineHost.RunSeconds(8);
			Assert.True(NGUIDriver.Click("btnDice"));
			TapUntilActive(world);
			Assert.True(world.GAME_Model.arrExecutedActions.OfType<AssaultAction>().Single().AttackerDiceRolls.HasLastRoll);
		}
		Assert.True(NGUIDriver.Click("btn_BACK"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Ludwig, a hero, dragged onto an enemy that cannot fire on him: the assault box shows his assault bonus (+2).
	[Fact]
	public void TheHeroDraggedOntoAnEnemyGetsTheAssaultBoxWithItsBonus()
	{
		GAME_WORLD world = BattleTests.StartBattle("TORLETRO1");
		cGameUnit ludwig = BoardTests.FirstActiveInfantry(world);
		foreach (Unit u in world.GAME_Model.gameState.EnemyArmy.Units) u.IsActivated = true;
		BoardTests.DragTo(world, ludwig, ludwig.GetPossibleAssaults().First().defender.Square);
		Assert.Equal("BasicGameStateAssault", State(world));
		EngineHost.RunSeconds(5);
		Assert.Contains("down_label_2: +2", NGUIDriver.Show());
	}
}
