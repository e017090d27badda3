using System;
using UnityEngine;
using Xunit;

public class StateMachineTests : IDisposable
{
	// FieldMain cannot be assembled by the host yet, so the test builds the part of it the states
	// reach: the interface object with the machine on it, the world, the right box and the options
	// window (the manager's and the interface's own Awake wire the whole scene; here the links are set).
	class Interface : GAME_INTERFACE
	{
		protected override void Awake() { }
		protected override void Start() { }
	}

	fsmGameStateBasic_GameArea fsm;
	vBoxRight box;
	vWinOptions options;

	public StateMachineTests()
	{
		Play.Start("FieldMain");
		new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
		GameObject cam2D = new GameObject("Camera") { tag = "CAMERA2D" };
		cam2D.AddComponent<Camera>();

		box = Window<vBoxRight>(cam2D, "BoxRight", "btn_BACK", "btnMenu", "btnChat", "sprUnit", "sprJobDone");
		new GameObject("lblUnitName").AddComponent<UILabel>().transform.parent = box.transform;
		new GameObject("goPivotIn").transform.parent = box.transform;
		new GameObject("goPivotOut").transform.parent = box.transform;
		options = Window<vWinOptions>(cam2D, "WinOptions", "btnRestart", "btnAbandon", "btnReturnMainMenu", "btnClose", "back01", "back02", "backShadow");
		GameObject.Find("btnClose").AddComponent<UIButton>().onClick.Add(new EventDelegate(options.Button_Click));

		GameObject gui = new GameObject("GUI");
		gui.SetActive(false);
		vNguiWindowsManager wm = gui.AddComponent<vNguiWindowsManager>();
		wm.WinBoxRight = box;
		wm.WinOptions = options;
		GAME_WORLD world = gui.AddComponent<GAME_WORLD>();
		Scenario scenario = new Scenario();
		scenario.LoadFromXml("<SCENARIO><GAMESTATE/></SCENARIO>");
		world.GAME_Model = new GAME_MODEL { scenario = scenario, gameState = scenario.GameState };
		options.game_world = world;
		vEffectsManager effects = gui.AddComponent<vEffectsManager>();
		effects.EffectsFire = gui.AddComponent<vEffectsManagerFire>();

		GameObject interfaceObject = new GameObject("GAME_INTERFACE");
		interfaceObject.SetActive(false);
		fsm = interfaceObject.AddComponent<fsmGameStateBasic_GameArea>();
		GAME_INTERFACE cim = interfaceObject.AddComponent<Interface>();
		cim.MyInput = gui.AddComponent<cInput>();
		cim.EffectsManager = effects;
		cim.NguiWindowsManager = wm;
		cim.GameStateBasic = fsm;
		cim.game_world = world;
		world.CIM = cim;
		fsm.CIM = cim;
		interfaceObject.SetActive(true);
		EngineHost.Frame();
		// Set last: the machine starts the mission on its own once the world has a game state.
		Settings.GAMEWORLD = world;
	}

	public void Dispose()
	{
		Settings.GAMEWORLD = null;
	}

	static T Window<T>(GameObject parent, string name, params string[] sprites) where T : vNguiWindow
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.AddComponent<UIPanel>();
		foreach (string s in sprites)
			new GameObject(s).AddComponent<UISprite>().transform.parent = go.transform;
		return go.AddComponent<T>();
	}

	static bool Shown(UnityEngine.Component w, string child)
	{
		return w.transform.Find(child).gameObject.activeInHierarchy;
	}

	[Fact]
	public void TheOptionsWindowPushedOverTheWaitPopsBackWhenClosed()
	{
		fsm.GoToState(fsm.S_BasicGameStateWait);
		fsm.PushState(fsm.S_BasicGameStateMenuOptions);

		Assert.Same(fsm.S_BasicGameStateMenuOptions, fsm.CurrentState);
		Assert.Same(fsm.S_BasicGameStateWait, fsm._previousStateForPop);
		Assert.True(Shown(options, "btnClose"));
		Assert.False(fsm.CurrentState.CameraCanDrag);

		Assert.True(NGUIDriver.Click("btnClose"));

		Assert.Same(fsm.S_BasicGameStateWait, fsm.CurrentState);
		Assert.Null(fsm._previousStateForPop);
		Assert.False(Shown(options, "btnClose"));
		// Back to the wait for the opponent: the end-turn and menu buttons stay hidden.
		Assert.False(Shown(box, "btnMenu"));
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SpottedEventsWithNothingToShowLeaveAtOnce()
	{
		fsm.GoToState(fsm.S_BasicGameStateWait);

		// Pushed as the computer's moves push it: pops back to the state under it.
		fsm.PushState(fsm.S_BasicGameStateSpottedEvent, null);
		Assert.Same(fsm.S_BasicGameStateWait, fsm.CurrentState);
		Assert.Null(fsm._previousStateForPop);

		// Given a state to go on to, it goes there in its place: that one pops back under the push.
		fsm.PushState(fsm.S_BasicGameStateSpottedEvent, fsm.S_BasicGameStateMenuOptions);
		Assert.Same(fsm.S_BasicGameStateMenuOptions, fsm.CurrentState);
		Assert.Same(fsm.S_BasicGameStateWait, fsm._previousStateForPop);
		Assert.True(NGUIDriver.Click("btnClose"));
		Assert.Same(fsm.S_BasicGameStateWait, fsm.CurrentState);

		// Nothing pushed any more: a pop leaves the current state alone.
		fsm.PopState("test");
		Assert.Same(fsm.S_BasicGameStateWait, fsm.CurrentState);
		Assert.Empty(EngineHost.Exceptions);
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
