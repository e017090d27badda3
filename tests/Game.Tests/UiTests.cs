/*
 * Drives menu flows through Play.Start and NGUIDriver clicks, then checks the scene the game
 * loaded, the campaign or settings it picked, and that no engine exceptions were logged.
 * CampaignManager fields are cleared after the start, so the values checked can only come from the
 * click.
 */
using UnityEngine;
using Xunit;

// Menu buttons clicked as the host clicks them, on the scenes of the host's scene table.
public class UiTests
{
	[Fact]
	public void CampaignMenuUsButtonPicksTheUsSideAndLoadsTheCampaignScene()
	{
		Play.Start("MainMenuCampaign2");
		CampaignManager.Instance.Nationality = null;

		Assert.True(NGUIDriver.Click("btnUS"));
		EngineHost.Frame();

		Assert.Equal("USA", CampaignManager.Instance.Nationality);
		Assert.Equal("Campaign", Application.loadedLevelName);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The main menu's Steam check asks to quit after its first frame; the click comes behind it.
	[Fact]
	public void MainMenuTutorialButtonStartsTheUsTutorialCampaignAfterTheMusicFade()
	{
		Play.Start("MainMenu");
		Assert.True(EngineHost.QuitRequested);
		CampaignManager.Instance.PlayingCampaign = null;

		Assert.True(NGUIDriver.Click("btnTutorial"));
		EngineHost.Frame();
		// One frame after the click the scene is still MainMenu, so eight more frames are run
		// before the Campaign scene is checked.
		Assert.Equal("MainMenu", Application.loadedLevelName);
		for (int i = 0; i < 8; i++) EngineHost.Frame();

		Assert.Equal("Campaign", Application.loadedLevelName);
		Assert.Equal("USA", CampaignManager.Instance.Nationality);
		Assert.Equal("USA_C00", CampaignManager.Instance.PlayingCampaign.Src);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void OptionsOkSavesGraphicsMusicAndLanguageThenRestartsThroughLevelZero()
	{
		Play.Start("MainMenu");
		MenuStart menu = Object.FindObjectOfType<MenuStart>();
		vWinMainOptions.justChangedLanguage = false;
		Assert.True(NGUIDriver.Click("btnOptions"));
		EngineHost.Frame();

		// A slider value of 1 is read back as graphics level 4 below.
		Assert.True(NGUIDriver.Type("glSliderGraphics", "1"));
		Assert.True(NGUIDriver.Click("chkMusic"));
		Assert.True(NGUIDriver.Type("sprLangPopup", "Deutsch"));
		Assert.True(NGUIDriver.Click("Panel_Options/btnOK"));
		// Three frames let the restart run back to MainMenu; the MenuStart found afterwards must
		// be a new object, not the one kept from before.
		for (int i = 0; i < 3; i++) EngineHost.Frame();

		Assert.Equal(4, Settings.GET_GRAPHICS_LEVEL());
		Assert.False(Settings.GET_MUSIC_ENABLED());
		Assert.Equal("German", Settings.GET_LANG());
		Assert.False(vWinMainOptions.justChangedLanguage);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.NotSame(menu, Object.FindObjectOfType<MenuStart>());
		Assert.Empty(EngineHost.Exceptions);
	}
}
