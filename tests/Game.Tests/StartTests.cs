using UnityEngine;
using Xunit;

public class StartTests
{
	// LevelZero boots the environment and goes on to the main menu; the menu shows the version and
	// its Steam check stays in force, so the program ends after that first frame.
	[Fact]
	public void LevelZeroBootsTheEnvironmentAndTheMainMenuRunsItsSteamCheck()
	{
		Play.Start("LevelZero");
		GameEnvironment booted = GameEnvironment.Instance;
		EngineHost.RunFrames(2);

		Assert.Equal("MainMenu", SMTransition.LastLoadedLevel);
		Assert.Same(booted, GameEnvironment.Instance);
		Assert.Equal("Version: 1.01", GameObject.Find("lblVersion").GetComponent<UILabel>().text);
		Assert.True(EngineHost.QuitRequested);
	}
}
