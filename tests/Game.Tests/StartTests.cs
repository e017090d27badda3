using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LevelZeroBootsTheEnvironmentAndGoesOnToTheMainMenu()
	{
		Play.Start("LevelZero");
		GameEnvironment booted = GameEnvironment.Instance;
		EngineHost.RunFrames(2);

		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("MainMenu", SMTransition.LastLoadedLevel);
		Assert.Same(booted, GameEnvironment.Instance);
	}
}
