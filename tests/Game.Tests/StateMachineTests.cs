using System;
using UnityEngine;
using Xunit;

// The battle's state machine as FieldMain runs it: the player's activation after the first orders.
public class StateMachineTests
{
	readonly GAME_WORLD world;
	readonly fsmGameStateBasic_GameArea fsm;
	readonly FSMState active;

	public StateMachineTests()
	{
		world = BattleTests.StartBattle("TORLETRONEW2");
		fsm = world.CIM.GameStateBasic;
		BattleTests.ToOwnActivation(world);
		active = fsm.CurrentState;
	}

	[Fact]
	public void TheOptionsWindowPushedOverTheActivationPopsBackWhenClosed()
	{
		Assert.True(NGUIDriver.Click("btnMenu"));

		Assert.Same(fsm.S_BasicGameStateMenuOptions, fsm.CurrentState);
		Assert.Same(active, fsm._previousStateForPop);
		Assert.False(fsm.CurrentState.CameraCanDrag);
		Assert.Contains("button btnClose", NGUIDriver.Show());

		Assert.True(NGUIDriver.Click("btnClose"));

		Assert.Same(active, fsm.CurrentState);
		Assert.Null(fsm._previousStateForPop);
		Assert.DoesNotContain("button btnClose", NGUIDriver.Show());
	}

	[Fact]
	public void SpottedEventsWithNothingToShowLeaveAtOnce()
	{
		// Pushed as the computer's moves push it: pops back to the state under it.
		fsm.PushState(fsm.S_BasicGameStateSpottedEvent, null);
		Assert.Same(active, fsm.CurrentState);
		Assert.Null(fsm._previousStateForPop);

		// Given a state to go on to, it goes there in its place: that one pops back under the push.
		fsm.PushState(fsm.S_BasicGameStateSpottedEvent, fsm.S_BasicGameStateMenuOptions);
		Assert.Same(fsm.S_BasicGameStateMenuOptions, fsm.CurrentState);
		Assert.Same(active, fsm._previousStateForPop);
		Assert.True(NGUIDriver.Click("btnClose"));
		Assert.Same(active, fsm.CurrentState);

		// Nothing pushed any more: a pop leaves the current state alone.
		fsm.PopState("test");
		Assert.Same(active, fsm.CurrentState);
	}
}

public class SettingsTests
{
	[Fact]
	public void TheOptionsSurviveARestart()
	{
		Play.Start("LevelZero");
		Settings.SET_LANG("French");
		Settings.SET_MUSIC_ENABLED(false);
		Settings.SET_SOUNDS_LEVEL(7);
		Settings.SET_DRAGSCROLL_ENABLED(false);
		Settings.SET_GRAPHICS_LEVEL(4);

		// The same folder set again drops what was read and reads the file back, as a new start does.
		EngineHost.DataFolder = EngineHost.DataFolder;

		Assert.Equal("French", Settings.GET_LANG());
		Assert.False(Settings.GET_MUSIC_ENABLED());
		Assert.Equal(7, Settings.GET_SOUNDS_LEVEL());
		Assert.False(Settings.GET_DRAGSCROLL_ENABLED());
		Assert.Equal(4, Settings.GET_GRAPHICS_LEVEL());
		// The labels take the language from the same key when the game starts.
		Assert.Equal("French", PlayerPrefs.GetString("SETTINGS_LANG", null));
	}
}
