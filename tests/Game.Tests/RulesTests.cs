using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The battle rules on a scenario loaded as FieldMain loads it (GAME_MODEL.CreateScenario), without the 3D scene.
// TORLETRO2: the Germans (own side, on turn) stand at (1..4,1) facing the Allies at (1..4,5); the house fills (9..10,2..3)
// and its south wall is open under (9,3).
public class RulesTests
{
	static GameState Activation(out GAME_MODEL model, bool alliesHaveActed = true)
	{
		EngineHost.Reset();
		PanelQuickMenu.Scenario = null;
		CampaignManager.Instance.PlayingScenario = null;
		MultiplayerManager.Instance.PlayingScenario = null;
		model = new GAME_MODEL();
		model.CreateScenario("TORLETRO2");
		GameState gs = model.gameState;
		gs.Phase = Phase.ACTIVATION;
		// Allies that have had their activations fire no opportunity fire.
		foreach (Unit u in gs.Units.Where(x => x.PlayerSide == PlayerSide.ALLIES))
			u.IsActivated = alliesHaveActed;
		return gs;
	}

	static Unit Get(GameState gs, string name) { return gs.Units.Single(u => u.Name == name); }

	static MapSquare At(GameState gs, int x, int y) { return gs.GetMapSquareAt(new MapPoint(x, y)); }

	[Fact]
	public void InfantryMovesWhereTheEnumeratorOffersAndTheUndoSlotTakesItBack()
	{
		GAME_MODEL model;
		GameState gs = Activation(out model);
		Unit gren = Get(gs, "GE_INF_GRENADIERS");

		List<MovementAction> moves = gren.MovementEnumerator.EnumerateAsList();
		Assert.DoesNotContain(moves, m => m.Destination == At(gs, 3, 1)); // held by the MG 42 team
		Assert.DoesNotContain(moves, m => m.Destination == At(gs, 7, 1)); // five squares, four movements
		MovementAction move = moves.Single(m => m.Destination == At(gs, 2, 3));

		move.DoAction(true);
		Assert.Same(At(gs, 2, 3), gren.Square);
		Assert.Same(gren, Assert.Single(At(gs, 2, 3).Units));
		Assert.Empty(At(gs, 2, 1).Units);
		Assert.Equal(2, gren.AvailableMovements);
		Assert.Same(move, model.lastActionForUndo);

		model.lastActionForUndo.UndoAction(true);
		Assert.Same(At(gs, 2, 1), gren.Square);
		Assert.Same(gren, Assert.Single(At(gs, 2, 1).Units));
		Assert.Empty(At(gs, 2, 3).Units);
		Assert.False(gren.HasMoved);
		Assert.Equal(4, gren.AvailableMovements);
	}

	[Fact]
	public void MoveInSightOfAnEnemyYetToActDrawsItsOpportunityFire()
	{
		GAME_MODEL model;
		GameState gs = Activation(out model, alliesHaveActed: false);
		Unit gren = Get(gs, "GE_INF_GRENADIERS"), john = Get(gs, "US_HERO_JOHN");
		MovementAction move = gren.MovementEnumerator.EnumerateAsList().Single(m => m.Destination == At(gs, 2, 3));

		// John's Thompson (4) hits defence 4 with any die as the grenadiers leave (2,1); they carry on hit.
		move.DoAction(true);
		Assert.True(john.HasFired);
		Assert.Same(gren.BackSide, gren.CurrentSide);
		Assert.Same(At(gs, 2, 3), gren.Square);
		Assert.IsType<ShootingAction>(model.arrExecutedActions[0]);
	}

	[Fact]
	public void ShotsFromTheHouseLeaveThroughTheDoorButNotThroughTheWall()
	{
		GAME_MODEL model;
		GameState gs = Activation(out model);
		Unit mg = Get(gs, "GE_MG42_TEAM"), outsideDoor = Get(gs, "US_MG30_TEAM"), pastWall = Get(gs, "US_INF_RIFLEMEN");
		mg.Square = At(gs, 9, 3);
		outsideDoor.Square = At(gs, 9, 6);
		pastWall.Square = At(gs, 12, 2);

		List<Unit> targets = mg.UsableWeapons[0].GetShootingEnumerator(mg).EnumerateAsList().Select(a => a.Target).ToList();
		Assert.Contains(targets, t => t == outsideDoor);
		Assert.DoesNotContain(targets, t => t == pastWall);

		LOSChecker los = new LOSChecker { Watcher = mg, Target = pastWall, LimitedRange = 8 };
		Assert.False(los.CheckLOS());
		Assert.False(los.NoRange);
		Assert.Same(At(gs, 9, 3).Building, los.BuildingHit);
	}

	// A rifle grenade thrown from the right-hand column traces sight past the map's edge, where there is nothing.
	[Fact]
	public void AreaFireFromTheRightHandColumnIsOfferedPastTheEdge()
	{
		GAME_MODEL model;
		GameState gs = Activation(out model, alliesHaveActed: false);
		Unit rifles = Get(gs, "US_INF_RIFLEMEN");
		rifles.Square = At(gs, 13, 4);
		Get(gs, "GE_INF_GRENADIERS").Square = At(gs, 12, 6);
		Assert.NotEmpty(rifles.UsableWeapons.Single(w => w.IsAreaWeapon).GetAreaShootingEnumerator(rifles).EnumerateAsList());
	}

	[Fact]
	public void ClearShotTurnsTheTargetAndItsUndoTurnsItBack()
	{
		GAME_MODEL model;
		GameState gs = Activation(out model);
		Unit gren = Get(gs, "GE_INF_GRENADIERS"), rifles = Get(gs, "US_INF_RIFLEMEN");
		UnitWeapon weapon = gren.UsableWeapons.Single(w => w.Name == "Rifles");
		ShootingAction shot = weapon.GetShootingEnumerator(gren).GetShootingActionForTarget(rifles);

		// Rifles 3 and any die against defence 4 across open ground: a hit, never a kill shot.
		shot.RollDice();
		shot.DoAction(true);
		Assert.True(shot.Consequence_Hit);
		Assert.Same(rifles.BackSide, rifles.CurrentSide);
		Assert.True(gren.HasFired);
		Assert.Null(model.lastActionForUndo);
		Assert.Null(weapon.GetShootingEnumerator(gren).GetShootingActionForTarget(rifles));

		shot.UndoAction(true);
		Assert.Same(rifles.FrontSide, rifles.CurrentSide);
		Assert.Same(At(gs, 2, 5), rifles.Square);
		Assert.False(gren.HasFired);
		Assert.NotNull(weapon.GetShootingEnumerator(gren).GetShootingActionForTarget(rifles));
	}

	[Fact]
	public void WonAssaultDrivesTheDefenderBackAndItsUndoRestoresBoth()
	{
		GAME_MODEL model;
		GameState gs = Activation(out model);
		Unit gren = Get(gs, "GE_INF_GRENADIERS"), rifles = Get(gs, "US_INF_RIFLEMEN");
		AssaultAction assault = gren.MovementEnumerator.EnumerateAsList().OfType<AssaultAction>().Single(a => a.Defender == rifles);

		assault.RollDice();
		foreach (Die d in assault.AttackerDiceRolls.LastDiceRoll.Dice) d.Value = 6;
		foreach (Die d in assault.DefenderDiceRolls.LastDiceRoll.Dice) d.Value = 1;
		assault.RecalculateConsequences();
		assault.DoAction(true);
		// The riflemen, hit already on their front side, turn over and fall back; the grenadiers take their square.
		Assert.Same(rifles.BackSide, rifles.CurrentSide);
		Assert.NotNull(rifles.Square);
		Assert.NotSame(At(gs, 2, 5), rifles.Square);
		Assert.Same(At(gs, 2, 5), gren.Square);
		Assert.True(gren.HasAssaulted);
		Assert.Null(model.lastActionForUndo);

		assault.UndoAction(true);
		Assert.Same(At(gs, 2, 1), gren.Square);
		Assert.Same(At(gs, 2, 5), rifles.Square);
		Assert.Same(rifles, Assert.Single(At(gs, 2, 5).Units));
		Assert.Same(rifles.FrontSide, rifles.CurrentSide);
		Assert.False(gren.HasAssaulted);
		Assert.Equal(4, gren.AvailableMovements);
	}
}
