using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The scenario editor (scene ScenarioEditorFinalUser), played through its panels as the host plays them: buttons
// clicked, input fields typed, unit cards dragged from the deploy lists onto the map.
public class EditorTests
{
	// Screen points: the deploy list cards of each side (UI camera) and two squares of the 2x2 map (map camera).
	const float cardX = 350, card1Y = 460, card2Y = 260, mapY = 360, tile0X = 640, tile1X = 712;

	static void Click(string name)
	{
		Assert.True(NGUIDriver.Click(name), "no active button " + name);
		EngineHost.RunSeconds(1);
	}

	static void Type(string name, string text)
	{
		Assert.True(NGUIDriver.Type(name, text), "no active field " + name);
		EngineHost.Frame();
	}

	static GameState Edited { get { return ScenarioCreator.instance.editorScenario.GameState; } }

	// Start panel: single player, 6 rounds, German (or Allies) side, a 2x2 map.
	static void NewScenario(bool allies = false)
	{
		Play.Start("ScenarioEditorFinalUser");
		EngineHost.RunSeconds(1);
		Click("btnOK");
		if (allies) Click("chkAllies");
		Type("roundSlider", "0.5");
		Click("size4");
		Click("btnCreate");
	}

	// Step 2: one unit bought for each side; step 4: both deployed on the map.
	static void BuyAndDeploy(int germanCard = 0)
	{
		Click("btnForward");
		Click("btnGerUnits1");
		Click("buyCard(Clone)" + germanCard + "/sprite");
		Click("btnUsaUnits1");
		Click("buyCard(Clone)0/sprite");
		Click("btnForward");
		Click("btnDeploy1");
		TouchDriver.Drag(cardX, card1Y, tile0X, mapY);
		EngineHost.RunSeconds(1);
		Click("btnDeploy2");
		TouchDriver.Drag(cardX, card2Y, tile1X, mapY);
		EngineHost.RunSeconds(1);
	}

	// Step 5: a survive condition for the Germans whose consequence is their victory; forward opens mission info.
	static void WinBySurvivingAndOpenMissionInfo()
	{
		Click("btnForward");
		Type("conditionType", "SURVIVE");
		Click("check8");
		Click("btnOkSurvive");
		Click("btnForward");
	}

	static void SaveAs(string title)
	{
		Type("titleInput", title);
		Type("infoInput", "Hold the bridge.");
		Click("btnSaveMission");
		Type("saveInput", title);
		Click("btnOkSave");
	}

	[Fact]
	public void NewScenarioLaysOutTheMapTilesAndBuildsTheScenarioFromTheStartPanel()
	{
		NewScenario();

		GridManager[] tiles = Object.FindObjectsOfType<GridManager>();
		Assert.Equal(4, tiles.Length);
		Assert.All(tiles, t => Assert.True(t.CompareTag("Map3D") && t.gameObject.layer == 14));
		Assert.Equal(new[] { "C1-A" }, tiles.Select(t => t.GetMapTile().Src).Distinct());
		Assert.Equal(14, Edited.Map.Width);
		Assert.Equal(196, Edited.Squares.Length);
		Assert.Equal(6, Edited.LastTurn);
		Assert.Equal(PlayerSide.GERMAN, Edited.OwnSide);
		Assert.Equal(2, Edited.Armies.Length);
		Assert.False(MenuManager.instance.mapSizePanel.activeSelf);
		Assert.True(MenuManager.instance.mainPanel.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void MissionInfoSavesTheScenarioWhichLoadsBackIntoTheEditorAndPlaysInTheBattleScene()
	{
		NewScenario();
		BuyAndDeploy();
		WinBySurvivingAndOpenMissionInfo();
		Assert.True(MenuManager.instance.missionInfoPanel.activeSelf);
		SaveAs("Bridge");

		Assert.Empty(EngineHost.Exceptions);

		Application.LoadLevel("ScenarioEditorFinalUser");
		EngineHost.RunSeconds(1);
		Click("btnLoadScenario");
		Assert.Contains("fileLabel: Bridge", NGUIDriver.Show());
		Click("btnOkLoad");

		Assert.Equal("Bridge", ScenarioCreator.instance.editorScenario.Name);
		Assert.Equal("Hold the bridge.", ScenarioCreator.instance.editorScenario.Descr);
		Assert.Equal(Phase.ORDER, Edited.Phase);
		Assert.All(Edited.Units, u => Assert.NotNull(u.Square));
		Assert.Contains(Edited.ConditionSet.Conditions, c => c.Action == ConditionAction.SURVIVE && c.Consequences.Any(x => x.Action == ConsequenceAction.VICTORY));
		Assert.Equal(4, Object.FindObjectsOfType<GridManager>().Length);
		Assert.Empty(EngineHost.Exceptions);

		Application.LoadLevel("ScenarioEditorFinalUser");
		EngineHost.RunSeconds(1);
		Click("btnPlayScenario");
		try
		{
			Click("btnOkLoad");
			Assert.Equal("FieldMain", Application.loadedLevelName);
			Assert.Equal("Bridge", PanelQuickMenu.Scenario.Name);
			Assert.Equal(2, PanelQuickMenu.Scenario.GameState.Units.Count);
		}
		finally
		{
			// The battle scenario the editor hands on stays set until the main menu clears it.
			PanelQuickMenu.Scenario = null;
		}
	}

	// Step 4: a placed anti-tank gun tapped on the map opens the tool panel; rotate turns it a step, flip shows its
	// other side, delete takes it off the map and back into the deploy count.
	[Fact]
	public void ToolPanelRotatesFlipsAndDeletesAUnitTappedOnTheMap()
	{
		NewScenario();
		BuyAndDeploy(5);
		Unit gun = Edited.Armies[0].Units.Single();
		Assert.Equal("GE_PAK40", gun.Src);
		Assert.Equal(4, gun.Direction.DirectionValue);

		TouchDriver.Tap(tile0X, mapY);
		EngineHost.RunSeconds(1);
		Assert.True(MenuManager.instance.toolPanel.activeSelf);
		Assert.Same(GameState_Manager.instance.S_GameStateSelectItem, GameState_Manager.instance.CurrentState);
		Assert.Contains("nameItem: GE_PAK40", NGUIDriver.Show());

		Click("rotateButton");
		Assert.Equal(5, gun.Direction.DirectionValue);
		UnitSide shown = gun.CurrentSide;
		Click("flipButton");
		Assert.NotSame(shown, gun.CurrentSide);
		Click("deleteButton");

		Assert.Null(gun.Square);
		Assert.Equal("0 / 1", MenuManager.instance.deployGerCounter.text);
		Assert.DoesNotContain(Object.FindObjectsOfType<PositionableUnit>(), p => p.unitReference == gun);
		Assert.Same(GameState_Manager.instance.S_BasicGameStateActive, GameState_Manager.instance.CurrentState);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Step 4: the anti-tank gun's counter is longer than wide; a second rotate, from the odd facing the first one
	// left, turns it another step, and a third one after that.
	[Fact]
	public void ToolPanelRotatesALongCounterAgainFromAnOddFacing()
	{
		NewScenario();
		BuyAndDeploy(5);
		Unit gun = Edited.Armies[0].Units.Single();
		PositionableUnit shown = Object.FindObjectsOfType<PositionableUnit>().Single(p => p.unitReference == gun);
		Assert.NotEqual(shown.size.x, shown.size.y);

		TouchDriver.Tap(tile0X, mapY);
		EngineHost.RunSeconds(1);
		Click("rotateButton");
		Assert.Equal(5, gun.Direction.DirectionValue);
		Click("rotateButton");
		Assert.Equal(6, gun.Direction.DirectionValue);
		Click("rotateButton");
		Assert.Equal(7, gun.Direction.DirectionValue);
		Assert.False(shown.itemBusy);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Step 0: a map tile tapped opens its tool panel; rotate turns the tile a quarter and puts a new tile in its
	// place in the scenario's map.
	[Fact]
	public void ToolPanelRotatesATappedMapTileInTheScenarioMap()
	{
		NewScenario();
		MapTile old = ScenarioCreator.instance.mapTiles[0];

		TouchDriver.Tap(tile0X, mapY);
		EngineHost.RunSeconds(1);
		Assert.Same(GameState_Manager.instance.S_GameStateSelectMap, GameState_Manager.instance.CurrentState);
		Assert.Contains("nameItem: C1-A", NGUIDriver.Show());
		Click("rotateButton");
		Click("btnCloseTool");

		MapTile turned = ScenarioCreator.instance.mapTiles[0];
		Assert.NotSame(old, turned);
		Assert.Equal(1, turned.Rotation);
		Assert.Equal("C1-A", turned.Src);
		List<MapTile> inMap = Edited.Map.FindAll<MapTile>();
		Assert.Equal(4, inMap.Count);
		Assert.Contains(inMap, t => ReferenceEquals(t, turned));
		Assert.DoesNotContain(inMap, t => ReferenceEquals(t, old));
		Assert.Same(GameState_Manager.instance.S_BasicGameStateActive, GameState_Manager.instance.CurrentState);
		Assert.Empty(EngineHost.Exceptions);
	}

	static bool AtStep(int step) { return MenuManager.instance.buttonSets[step].activeSelf; }

	// Forward moves on only when the step's work is done: units bought for both sides, every unit placed, a
	// condition whose consequence is a victory; otherwise the step stays and the info log says what is missing.
	[Fact]
	public void ForwardStaysOnAStepUntilItsWorkIsDone()
	{
		NewScenario();
		Click("btnForward");
		Assert.True(AtStep(2));
		Click("btnForward");
		Assert.True(AtStep(2));
		Assert.Equal("You need to select at least one unit for each side.", InfoLogHandler.instance.logLabel.text);

		Click("btnGerUnits1");
		Click("buyCard(Clone)0/sprite");
		Click("btnUsaUnits1");
		Click("buyCard(Clone)0/sprite");
		Click("btnForward");
		Assert.True(AtStep(4));
		Click("btnDeploy1");
		TouchDriver.Drag(cardX, card1Y, tile0X, mapY);
		EngineHost.RunSeconds(1);
		Click("btnForward");
		Assert.True(AtStep(4));
		Assert.Equal("You need to deploy on map every unit.", InfoLogHandler.instance.logLabel.text);

		Click("btnDeploy2");
		TouchDriver.Drag(cardX, card2Y, tile1X, mapY);
		EngineHost.RunSeconds(1);
		Click("btnForward");
		Assert.True(AtStep(5));
		Assert.True(MenuManager.instance.victoryConditionPanel.activeSelf);
		Type("conditionType", "SURVIVE");
		Click("btnOkSurvive");
		Assert.Single(Edited.ConditionSet.Conditions);
		Click("btnForward");
		Assert.True(AtStep(5));
		Assert.False(MenuManager.instance.missionInfoPanel.activeSelf);
		Assert.Equal("You need to set up the victory condition.", InfoLogHandler.instance.logLabel.text);

		Click("btnEvent0");
		Click("check8");
		Click("btnOkSurvive");
		Assert.Single(Edited.ConditionSet.Conditions);
		Click("btnForward");
		Assert.False(AtStep(5));
		Assert.True(MenuManager.instance.missionInfoPanel.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A unit card dropped on a square another unit holds is not placed; the card stays in its list.
	[Fact]
	public void DeployRefusesASquareAnotherUnitHolds()
	{
		NewScenario();
		Click("btnForward");
		Click("btnGerUnits1");
		Click("buyCard(Clone)0/sprite");
		Click("btnUsaUnits1");
		Click("buyCard(Clone)0/sprite");
		Click("btnForward");
		Click("btnDeploy1");
		TouchDriver.Drag(cardX, card1Y, tile0X, mapY);
		EngineHost.RunSeconds(1);
		Click("btnDeploy2");
		TouchDriver.Drag(cardX, card2Y, tile0X, mapY);
		EngineHost.RunSeconds(1);

		Assert.NotNull(Edited.Armies[0].Units.Single().Square);
		Assert.Null(Edited.Armies[1].Units.Single().Square);
		Assert.Equal("0 / 1", MenuManager.instance.deployUsaCounter.text);
		Assert.Single(Object.FindObjectsOfType<PositionableUnit>());
		Assert.Empty(EngineHost.Exceptions);
	}

	// Mission info needs a title and a description before it saves.
	[Fact]
	public void MissionInfoWithoutATitleShowsWhatIsMissingAndDoesNotSave()
	{
		NewScenario();
		BuyAndDeploy();
		WinBySurvivingAndOpenMissionInfo();
		Type("titleInput", "");
		Type("infoInput", "Hold the bridge.");
		Click("btnSaveMission");

		Assert.False(MenuManager.instance.saveLoadPanel.activeSelf);
		Assert.Equal("You need to enter mission name and mission description.", InfoLogHandler.instance.logLabel.text);
		Assert.Empty(PlayerPrefsX.GetStringArray("SingleFilesToLoad"));
		Assert.Empty(EngineHost.Exceptions);
	}

	// Step 5: an eliminate condition (two German units destroy the one American) with two consequences, points for
	// the Germans and their victory, kept in the scenario's condition set and listed as the primary event.
	[Fact]
	public void EliminateConditionKeepsItsTargetsTurnsAndConsequences()
	{
		NewScenario();
		Click("btnForward");
		Click("btnGerUnits1");
		Click("buyCard(Clone)0/sprite");
		Click("buyCard(Clone)1/sprite");
		Click("btnUsaUnits1");
		Click("buyCard(Clone)0/sprite");
		Click("btnForward");
		Click("btnDeploy1");
		TouchDriver.Drag(cardX, card1Y, tile0X, mapY);
		EngineHost.RunSeconds(1);
		TouchDriver.Drag(cardX + 80, card1Y, tile0X - 30, mapY - 30);
		EngineHost.RunSeconds(1);
		Click("btnDeploy2");
		TouchDriver.Drag(cardX, card2Y, tile1X, mapY);
		EngineHost.RunSeconds(1);
		Click("btnForward");
		Type("conditionType", "ELIMINATE");
		Click("btnConsequences");
		Click("checkE6");
		Click("checkE8");
		Type("sliderPoints", "0.5");
		Click("btnOkEliminate");

		Condition cond = Edited.ConditionSet.Conditions.Single();
		Assert.Equal(ConditionAction.ELIMINATE, cond.Action);
		Assert.Equal(PlayerSide.GERMAN, cond.PlayerSide);
		Assert.Equal(Edited.Armies[0].Units.ToArray(), cond.Actors);
		Assert.Equal(new XmlGameEntity[] { Edited.Armies[1].Units.Single() }, cond.Targets);
		Assert.Equal(1, cond.TargetQuantity);
		Assert.Equal(new[] { 5 }, cond.Turns);
		Consequence points = cond.Consequences.Single(c => c.Action == ConsequenceAction.POINTS);
		Assert.Equal(50, points.Quantity);
		Assert.Equal(PlayerSide.GERMAN, points.PlayerSide);
		Assert.Equal(PlayerSide.GERMAN, cond.Consequences.Single(c => c.Action == ConsequenceAction.VICTORY).PlayerSide);
		Assert.Contains("event0: ELIMINATE (GERMAN)", NGUIDriver.Show());

		Click("btnForward");
		Assert.True(MenuManager.instance.missionInfoPanel.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Step 5: an aggressivity consequence keeps the amount set on its slider.
	[Fact]
	public void AggressivityConsequenceKeepsItsSliderAmount()
	{
		NewScenario();
		BuyAndDeploy();
		Click("btnForward");
		Type("conditionType", "ELIMINATE");
		Click("btnConsequences");
		Click("checkE7");
		Type("sliderAggress", "0.3");
		Click("btnOkEliminate");

		Consequence aggressivity = Edited.ConditionSet.Conditions.Single().Consequences.Single(c => c.Action == ConsequenceAction.AGGRESSIVITY);
		Assert.Equal(30, aggressivity.Quantity);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Multiplayer: 300 recruit points a side; at step 1 a platoon tile picked from each side's tile list goes into
	// that side's recruit box and army with its units, its cost off the side's points, and leaves the list.
	[Fact]
	public void RecruitTilesPickedForEachSideComeWithTheirUnitsAndCost()
	{
		Play.Start("ScenarioEditorFinalUser");
		EngineHost.RunSeconds(1);
		Click("chkMultiplayer");
		Click("btnOK");
		Click("size4");
		Click("btnCreate");
		Assert.True(Edited.IsMultiplayer);
		Assert.Equal(300, Edited.Armies[0].Points);
		Click("btnForward");
		Assert.True(AtStep(1));

		Click("btnRecTile1_1");
		Click("recruitCard(Clone)0/sprite");
		Assert.Equal("GE_TILE_PLATOON", Edited.Armies[0].RecruitmentTiles.Single(t => t.VisibleInEditor).Src);
		Assert.Equal(3, Edited.Armies[0].Units.Count);
		Assert.Equal(195, Edited.Armies[0].AvailablePoints);
		Assert.Equal("195", MenuManager.instance.recruitBoxPanelSide1.GetComponent<RecruitPanelHandler>().pointsLabel.text);
		Assert.Empty(MenuManager.instance.recruitList1_1Panel.GetComponentsInChildren<DraggableRecruit>());
		Click("btnRecTile2_1");
		Click("recruitCard(Clone)0/sprite");
		Assert.Equal("US_TILE_PLATOON", Edited.Armies[1].RecruitmentTiles.Single(t => t.VisibleInEditor).Src);
		Assert.Equal(300, Edited.Armies[0].Points);

		Click("btnForward");
		Assert.True(AtStep(4));
		Assert.Equal("0 / 3", MenuManager.instance.deployUsaCounter.text);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Step 4: with the item panel open the editor places items; an item card dragged onto the map stands on the
	// square it was dropped on and joins the scenario; tapped, its tool panel deletes it again.
	[Fact]
	public void ItemPanelPlacesAnItemOnTheMapThatTheToolPanelDeletes()
	{
		NewScenario();
		BuyAndDeploy();
		Click("btnItems");
		Assert.Same(GameState_Manager.instance.S_GameStatePositionItem, GameState_Manager.instance.CurrentState);
		TouchDriver.Drag(cardX, mapY, tile1X - 12, mapY - 30);
		EngineHost.RunSeconds(2);

		Item placed = Edited.FindAll<Item>(null, null, true).Single();
		Assert.Equal("ITEM_REX", placed.Src);
		Assert.NotNull(placed.Square);
		PositionableObject shown = Object.FindObjectsOfType<PositionableObject>().Single();
		Assert.Same(placed, shown.itemReference);

		TouchDriver.Tap("item3D(Clone)");
		EngineHost.RunSeconds(1);
		Assert.True(MenuManager.instance.toolPanel.activeSelf);
		Click("deleteButton");
		Assert.Empty(Edited.FindAll<Item>(null, null, true));
		Assert.Empty(Object.FindObjectsOfType<PositionableObject>());
		Assert.Empty(EngineHost.Exceptions);
	}

	// Multiplayer with points per unit: forward goes straight to the options step; an option bought for the
	// Germans goes into the box and, as a slot of the side's hidden tile, into the German army.
	[Fact]
	public void OptionsBoughtWithPointsPerUnitGoIntoTheSidesHiddenTile()
	{
		Play.Start("ScenarioEditorFinalUser");
		EngineHost.RunSeconds(1);
		Click("chkMultiplayer");
		Click("btnOK");
		Click("chkMultiPoints");
		Click("size4");
		Click("btnCreate");
		Click("btnForward");
		Assert.True(AtStep(3));

		Click("btnGerOptions");
		Click("optionCard(Clone)0/sprite");
		RecruitmentSlot slot = ScenarioCreator.instance.fakeGermanTile.FindAll<RecruitmentSlot>().Single();
		Assert.Equal("GE_OPT_ORDER", slot.RecruitmentOption.Src);
		Assert.Contains(Edited.Armies[0].FindAll<RecruitmentOption>(null, null, true), o => o.Src == "GE_OPT_ORDER");
		Assert.Single(MenuManager.instance.optionBoxPanelSide1.GetComponentsInChildren<BoughtOption>());
		Assert.Empty(EngineHost.Exceptions);
	}

	// Start panel: the side boxes hold one choice, so ticking Allies makes the Allies the scenario's own side; a
	// side picked in one popup leaves the other popup's list.
	[Fact]
	public void AlliesTickedOnTheStartPanelOwnTheNewScenario()
	{
		Play.Start("ScenarioEditorFinalUser");
		EngineHost.RunSeconds(1);
		Click("btnOK");
		Type("side1", "ENGLAND");
		Assert.Equal(new[] { "USA", "GERMANY" }, StartPanelHandler.instance.side2.items);
		Click("chkAllies");
		Assert.Contains("toggle chkGerman: off", NGUIDriver.Show());
		Click("size4");
		Click("btnCreate");

		Assert.Equal(PlayerSide.ALLIES, Edited.OwnSide);
		Assert.Equal(PlayerSide.GERMAN, Edited.DefaultWinner);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Step 0: a tile card of the map list dropped on a map tile puts that tile there; a house card of the building
	// list dropped on the map builds the house on the squares under it.
	[Fact]
	public void MapAndBuildingCardsDroppedOnTheMapChangeATileAndBuildAHouse()
	{
		NewScenario(true);
		Click("btnMap");
		TouchDriver.Drag(471, 443, tile0X, mapY);
		EngineHost.RunSeconds(1);
		Assert.Equal("B1", ScenarioCreator.instance.mapTiles[0].Src);
		Assert.Contains(Edited.Map.FindAll<MapTile>(), t => t.Src == "B1");

		Click("btnBuild");
		EngineHost.RunSeconds(1);
		TouchDriver.Drag(cardX, 443, 700, 340);
		EngineHost.RunSeconds(2);
		MapBuilding house = Edited.Map.FindAll<MapBuilding>().Single();
		Assert.Equal("HOUSE_A", house.Src);
		Assert.Same(house, Edited.GetMapSquareAt(MapPoint.FromMicro(18, 10)).Building);
		Assert.Same(house, Object.FindObjectsOfType<PositionableBuilding>().Single().buildingReference);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Step 1: the tile in the Allies box selected by its button opens the option counters; a counter picked and
	// tapped onto the tile's fourth area fills that slot.
	[Fact]
	public void OptionCounterPutOnASlotOfTheSelectedRecruitTile()
	{
		Play.Start("ScenarioEditorFinalUser");
		EngineHost.RunSeconds(1);
		Click("chkMultiplayer");
		Click("btnOK");
		Click("size4");
		Click("btnCreate");
		Click("btnForward");
		Click("btnRecTile2_1");
		Click("recruitCard(Clone)0/sprite");
		Click("selectButton");
		Assert.True(MenuManager.instance.counterPanel.activeSelf);
		Click("counterCard(Clone)6/sprite");
		TouchDriver.Tap("area4");
		EngineHost.RunSeconds(1);

		RecruitmentTile tile = Edited.Armies[1].RecruitmentTiles.Single(t => t.VisibleInEditor);
		Assert.Equal("US_RECRUT_VETERAN", tile.RecruitmentSlots[3].RecruitmentOption.Src);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Points per unit, step 3: the area panel paints squares for the side picked on it; closed, they are the
	// Allies army's deployment areas.
	[Fact]
	public void AreaPanelPaintsTheAlliesDeploymentAreas()
	{
		Play.Start("ScenarioEditorFinalUser");
		EngineHost.RunSeconds(1);
		Click("chkMultiplayer");
		Click("btnOK");
		Click("chkMultiPoints");
		Click("size4");
		Click("btnCreate");
		Click("btnForward");
		Click("btnArea");
		Click("btnAlliesArea");
		TouchDriver.Drag(606, 386, 746, 386);
		EngineHost.RunSeconds(1);
		Click("btnCloseArea");

		Assert.Equal(10, Edited.Armies[1].DeploymentAreas.Length);
		Assert.Empty(Edited.Armies[0].DeploymentAreas);
		Assert.Empty(EngineHost.Exceptions);
	}

	// Step 5: the points panel's OK makes one points condition a side, each the side's victory at the last turn.
	[Fact]
	public void PointsPanelMakesAPointsConditionForEachSide()
	{
		NewScenario();
		BuyAndDeploy();
		Click("btnForward");
		Type("conditionType", "POINTS");
		Click("btnOkPoints");

		Assert.Equal(new[] { PlayerSide.GERMAN, PlayerSide.ALLIES }, Edited.ConditionSet.Conditions.Select(c => c.PlayerSide));
		Assert.All(Edited.ConditionSet.Conditions, c => Assert.Equal(ConditionAction.POINTS, c.Action));
		Assert.All(Edited.ConditionSet.Conditions, c => Assert.Equal(c.PlayerSide, c.Consequences.Single(x => x.Action == ConsequenceAction.VICTORY).PlayerSide));
		Click("btnForward");
		Assert.True(MenuManager.instance.missionInfoPanel.activeSelf);
		Assert.Empty(EngineHost.Exceptions);
	}

	// A survive condition reopened from the event list shows the turns it was saved with and keeps them.
	[Fact]
	public void ReeditedSurviveConditionKeepsItsTurns()
	{
		NewScenario();
		BuyAndDeploy();
		Click("btnForward");
		Type("conditionType", "SURVIVE");
		Click("turn1");
		Click("btnOkSurvive");
		Assert.Equal(new[] { 0, 5 }, Edited.ConditionSet.Conditions.Single().Turns);
		Click("btnEvent0");
		Click("btnOkSurvive");

		Assert.Equal(new[] { 0, 5 }, Edited.ConditionSet.Conditions.Single().Turns);
		Assert.Empty(EngineHost.Exceptions);
	}
}
