using UnityEngine;
using Xunit;

// Main menu navigation, quit confirmation and the options window's other branches, clicked as the host clicks them.
public class MenuTests
{
	// Each menu button loads its mode's scene (the main menu's buttons after the music fade); the story
	// buttons pick their story campaign first.
	[Fact]
	public void MenuButtonsLoadTheirModesScenes()
	{
		var cases = new[] {
			new[] { "MainMenu", "btnCampaign", "MainMenuCampaign2", null },
			new[] { "MainMenu", "btnSkirmish", "Skirmish", null },
			new[] { "MainMenu", "btnUSA", "CampaignStory", "USA_S" },
			new[] { "MainMenu", "btnGER", "CampaignStory", "GER_S" },
			new[] { "MainMenu", "btnEditor", "ScenarioEditorFinalUser", null },
			new[] { "MainMenu", "btnStore", "Store", null },
			new[] { "MainMenu", "btnInfoUnits", "InfoUnits", null },
			new[] { "MainMenu", "btnCredits", "Credits", null },
			new[] { "MainMenuCampaign2", "btnBack", "MainMenu", null } };
		foreach (string[] c in cases)
		{
			Play.Start(c[0]);
			EngineHost.QuitRequested = false;
			Assert.True(NGUIDriver.Click(c[1]), c[1]);
			Assert.Empty(EngineHost.Exceptions);
			if (c[3] != null) Assert.Equal(c[3], CampaignManager.Instance.PlayingCampaign.Src);
			EngineHost.RunSeconds(0.3f);
			Assert.Equal(c[2], Application.loadedLevelName);
		}
	}

	// Without a login the ranking button only says so and the online button opens the login window.
	[Fact]
	public void RankingAndOnlineWithoutLoginStayInTheMenu()
	{
		Play.Start("MainMenu");
		EngineHost.QuitRequested = false;
		MultiplayerManager.Instance.IsAuthenticated = false;
		MenuStart menu = Object.FindObjectOfType<MenuStart>();
		Assert.True(NGUIDriver.Click("btnRanking"));
		Assert.Equal("You must login to access the leaderboard", GameObject.Find("_PanelWinMessage/winMessage/lblMessage").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("_PanelWinMessage/winMessage").activeSelf);

		Assert.True(NGUIDriver.Click("btnMultiplayer"));
		EngineHost.RunSeconds(0.3f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.False(menu.Panel_Buttons.gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Esc asks before quitting: the confirmation with Yes/No shows, No closes it and the game goes on, Yes quits.
	[Fact]
	public void EscapeAsksForQuitConfirmation()
	{
		Play.Start("MainMenu");
		EngineHost.QuitRequested = false;

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();

		Assert.False(EngineHost.QuitRequested);
		Assert.Equal("Quit the game", GameObject.Find("lblTitle").GetComponent<UILabel>().text);
		GameObject question = GameObject.Find("lblMessageWithBtn");
		Assert.True(question.activeInHierarchy);
		Assert.Equal("Are you sure you want to quit to desktop?", question.GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("sprBtnYes").activeInHierarchy);
		Assert.True(NGUIDriver.Click("sprBtnNo"));
		Assert.False(question.activeInHierarchy);
		Assert.False(EngineHost.QuitRequested);

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.Frame();
		Assert.True(NGUIDriver.Click("sprBtnYes"));
		EngineHost.Frame();
		Assert.True(EngineHost.QuitRequested);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Options: OK keeps drag-scroll and sound volume, Back drops what was changed, reopening shows what is
	// stored, and Change player leaves the menu for the login window.
	[Fact]
	public void OptionsBackDropsChangesAndReopeningShowsTheStoredSettings()
	{
		Play.Start("MainMenu");
		MenuStart menu = Object.FindObjectOfType<MenuStart>();
		Assert.True(NGUIDriver.Click("btnOptions"));
		EngineHost.Frame();
		Assert.True(NGUIDriver.Click("chkScroll"));
		Assert.True(NGUIDriver.Type("glSliderSounds", "0.5"));
		Assert.True(NGUIDriver.Click("Panel_Options/btnOK"));
		EngineHost.Frame();
		Assert.False(Settings.GET_DRAGSCROLL_ENABLED());
		Assert.Equal(9, Settings.GET_SOUNDS_LEVEL());

		Assert.True(NGUIDriver.Type("glSliderGraphics", "1"));
		Assert.True(NGUIDriver.Click("chkScroll"));
		Assert.True(NGUIDriver.Click("Panel_Options/btnBack"));
		EngineHost.Frame();
		Assert.Equal(2, Settings.GET_GRAPHICS_LEVEL());
		Assert.False(Settings.GET_DRAGSCROLL_ENABLED());

		Assert.True(NGUIDriver.Click("btnOptions"));
		EngineHost.Frame();
		Assert.False(GameObject.Find("chkScroll").GetComponent<UIToggle>().value);
		Assert.Equal("Mouse over edges to Scroll Map", GameObject.Find("chkScroll").transform.Find("Label").GetComponent<UILabel>().text);
		Assert.Equal(0.5f, GameObject.Find("glSliderGraphics").GetComponent<UISlider>().value);
		Assert.Equal("Anonymous", GameObject.Find("txtName").GetComponent<UIInput>().value);

		Assert.True(NGUIDriver.Click("btnChangePlayer"));
		Assert.False(menu.Panel_Buttons.gameObject.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// The language picked from the options' list is the labels column loaded: the window shows its texts, and a
	// label that language leaves empty falls back to English.
	[Fact]
	public void PickedLanguageLoadsItsLabels()
	{
		Play.Start("MainMenu");
		try
		{
			Assert.True(NGUIDriver.Click("btnOptions"));
			EngineHost.Frame();
			Assert.True(NGUIDriver.Type("sprLangPopup", GameObject.Find("sprLangPopup").GetComponent<UIPopupList>().items[1]));
			Assert.True(NGUIDriver.Click("Panel_Options/btnOK"));
			for (int i = 0; i < 3; i++) EngineHost.Frame();
			Assert.True(NGUIDriver.Click("btnOptions"));
			EngineHost.Frame();

			Assert.Equal("GER_0", GameObject.Find("sprLangFlag").GetComponent<UISprite>().spriteName);
			Assert.Equal("0 Punkte", GameObject.Find("lblRankPoints").GetComponent<UILabel>().text);
			Assert.StartsWith("Nächster Rang bei ", GameObject.Find("lblRankPointsNext").GetComponent<UILabel>().text);
			Assert.Equal("Missed!", LabelTranslator.Translate("TARGET_MSG_NOHIT"));
			Assert.Empty(EngineHost.Exceptions);
		}
		finally { LabelTranslator.LoadLabels("English"); }
	}
}
