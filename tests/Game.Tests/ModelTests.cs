using System.Linq;
using Xunit;

// The game model (XmlGameEntity and its repository in src/Resources), through the game's own loading path.
public class ModelTests
{
	[Fact]
	public void RepositoryScenarioLoadsWithMapAndPlacedArmiesAndSurvivesAWriteAndReload()
	{
		// As GAME_MODEL.CreateScenario loads a named scenario.
		Scenario scenario = new Scenario { Src = "TORLETRO1" };
		GameState state = scenario.GameState;

		Assert.Equal("The House Across The Street", state.Map.Name);
		Assert.Equal(7 * 7, state.Squares.Length);
		Assert.Equal(new[] { PlayerSide.GERMAN, PlayerSide.ALLIES }, state.Armies.Select(x => x.PlayerSide));
		Assert.Equal(PlayerSide.GERMAN, state.OwnSide);
		Assert.Equal(Phase.ORDER, state.Phase);
		Unit panzer = state.Armies[0].FindFirst<Unit>(x => x.Name == "GE_PANZER_IV");
		Assert.Equal(new MapPoint(4, 1), panzer.Square.Position);
		Assert.Equal(2, panzer.Squares.Length);
		Assert.Same(panzer, state.GetUnitAt(new MapPoint(4, 1)));
		Assert.Equal(8, state.Units.Count(x => x.Square != null));

		// Written in full, as a game instance is (PanelMPBar), then read back into a new scenario.
		scenario.ShouldReferenceSrc = false;
		string xml = scenario.ToXmlString();
		Scenario reloaded = new Scenario();
		reloaded.LoadFromXml(xml);
		reloaded.ShouldReferenceSrc = false;

		Assert.Equal(xml, reloaded.ToXmlString());
		Assert.Equal("", reloaded.GameState.GetInternalDifference(state));
		Assert.Equal(state.Units.Select(x => x.Name + "@" + x.Square.Position), reloaded.GameState.Units.Select(x => x.Name + "@" + x.Square.Position));
		Unit reloadedPanzer = reloaded.GameState.GetUnitAt(new MapPoint(4, 1));
		Assert.Equal("GE_PANZER_IV", reloadedPanzer.Name);
		Assert.Same(reloadedPanzer, reloaded.GameState.GetUnitAt(panzer.Rear.Position));
	}

	[Fact]
	public void SrcTemplateFillsAUnitAndAnOverridingAttributeWinsAndIsAllThatIsWritten()
	{
		Unit unit = new Unit();
		unit.LoadFromXml("<UNIT DESCR=\"Ludwig, wounded.\" SRC=\"GE_HERO_LUDWIG\" />");

		Assert.True(unit.IsHero);
		Assert.Equal("GER", unit.Nationality);
		Assert.Equal(4, unit.FrontSide.Movements);
		Assert.Equal(3, unit.BackSide.Movements);
		Assert.Equal("Ludwig, wounded.", unit.Descr);
		Assert.Equal("<UNIT SRC=\"GE_HERO_LUDWIG\" DESCR=\"Ludwig, wounded.\" />", unit.ToXmlString());
	}

	[Fact]
	public void ReferencesResolveToTheLoadedEntitiesAlsoWhenTheTargetComesLater()
	{
		Scenario scenario = new Scenario { Src = "TORLETRO1" };
		GameState state = scenario.GameState;
		Condition eliminateGermans = state.ConditionSet.FindFirst<Condition>();
		Assert.Equal(state.Armies[0].FindAll<Unit>(), eliminateGermans.Targets);

		// The victory consequence names its condition on the game state, whose attributes are read before
		// its CONDITIONS children exist. The state is kept (backed up) as at the end of a turn.
		eliminateGermans.FindFirst<Consequence>().DoConsequence();
		state.DoBackup();
		Scenario reloaded = new Scenario();
		reloaded.LoadFromXml(scenario.ToXmlString());

		Condition reloadedCondition = reloaded.GameState.ConditionSet.FindFirst<Condition>();
		Assert.NotSame(eliminateGermans, reloadedCondition);
		Assert.Same(reloadedCondition, reloaded.GameState.WinnerCondition);
		Assert.Equal(PlayerSide.ALLIES, reloaded.GameState.Winner);
		Assert.Same(reloaded.GameState.Armies[0].FindFirst<Unit>(), reloadedCondition.Targets[0]);
	}

	[Fact]
	public void ACampaignInAnUnpaidPackIsLocked()
	{
		var campaigns = XmlGameEntity.GetAllFromRepository<Campaign>();
		Campaign inPackOne = campaigns.Find(x => x.Name == "USA_C01");
		Campaign baseGame = campaigns.Find(x => x.Name == "USA_C00");

		Assert.False(inPackOne.HasAllRequiredPacks());
		Assert.Equal(Campaign.CampaignState.BUY_TO_UNLOCK, inPackOne.Status);
		Assert.Equal(Campaign.CampaignState.UNLOCKED, baseGame.Status);
	}
}
