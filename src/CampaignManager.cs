/*
 * Keeps the player's campaign, scenario, story-mode and multiplayer progress in Unity PlayerPrefs,
 * under keys built from a fixed prefix plus a scenario or campaign name. A lazily created
 * singleton holds the campaign and scenario being played, and most overloads that take an object
 * fall back to those when given null. SaveProgress is the central write path: after a turn or game
 * end it either snapshots the running scenario or records points, objectives, prizes and story
 * advancement. The read helpers below then derive completion, campaign totals and ranking points
 * from those stored entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CampaignManager
{
    public string LeaderboardPrefix = "lead_";

    public static int[] PointsForKills = new int[] { 50, 100, 200, 250 };
    public static int[] GoldForKills = new int[] { 5, 10, 20, 25 };
    public static int PointsForSideObjective = 500;
    public static int PointsForVictory = 1000;

    /// <summary>
    /// Each prefix is joined to a name, so one scenario or campaign owns several independent keys.
    /// Story mode reuses the ScenarioPoints_ and ScenarioPrizes_ prefixes with the campaign name,
    /// not a scenario name.
    /// </summary>
    public static string ScenarioPrefix = "Scenario_";
    public static string ScenarioObjectivePrefix = "ScenarioObj_";
    public static string ScenarioPrizesPrefix = "ScenarioPrizes_";
    public static string CampaignLastPointsPrefix = "CampaignLastPoints_";
    public static string ScenarioPointsPrefix = "ScenarioPoints_";
    public static string StoryScenarioPrefix = "ScenarioStory_";
    public static string StoryCampaignPrefix = "CampaignStory_";

    public static string PlayerMultiplayerPointsKey = "Player_MultiplayerPoints";
    public static string PlayerMultiplayerWinsKey = "Player_MultiplayerWins";

    private static string DefaultName = "Anonymous";

    private int playerMultiplayerPoints = 0;

    private int playerMultiplayerWins = 0;

    public string Nationality { get; set; }

    public Campaign.CampaignMode CampaignMode { get; set; }

    /// <summary>
    /// Falls back to the fixed anonymous name whenever ScoreManager reports no previous login.
    /// </summary>
    public string PlayerName
    {
        get
        {
            return ScoreManager.Window.HasLastLogin ? ScoreManager.Window.LoginLastId : DefaultName;
        }
    }

    /// <summary>
    /// A nonzero value is served from the field; zero is treated as not loaded, so a stored zero is
    /// re-read from PlayerPrefs on every access.
    /// </summary>
    public int PlayerMultiplayerPoints
    {
        get
        {
            if (this.playerMultiplayerPoints != 0)
                return playerMultiplayerPoints;
            else
            {
                // Writes an explicit zero the first time, so the key exists afterwards even if the
                // player never earns multiplayer points.
                if (!PlayerPrefs.HasKey(PlayerMultiplayerPointsKey))
                    PlayerPrefs.SetInt(PlayerMultiplayerPointsKey, 0);
                return playerMultiplayerPoints = PlayerPrefs.GetInt(PlayerMultiplayerPointsKey);
            }
        }
        set
        {
            playerMultiplayerPoints = value;
            PlayerPrefs.SetInt(PlayerMultiplayerPointsKey, value);
        }
    }

    public int PlayerMultiplayerWins
    {
        get
        {
            if (playerMultiplayerWins != 0)
                return playerMultiplayerWins;
            else
            {
                if (!PlayerPrefs.HasKey(PlayerMultiplayerWinsKey))
                    PlayerPrefs.SetInt(PlayerMultiplayerWinsKey, 0);
                return playerMultiplayerWins = PlayerPrefs.GetInt(PlayerMultiplayerWinsKey);
            }
        }
        set
        {
            playerMultiplayerWins = value;
            PlayerPrefs.SetInt(PlayerMultiplayerWinsKey, value);
        }
    }

    /// <summary>
    /// Sums every campaign's stored points, the skirmish points from PanelQuickMenu and the
    /// multiplayer points; PlayerRanking maps this total through Ranking.GetRankingForPoints.
    /// </summary>
    public int PlayerRankingPoints
    {
        get
        {
            return GetAllCampaignsPoints() + PanelQuickMenu.GetSkirmishRankingPoints() + PlayerMultiplayerPoints;
        }
    }

    public Ranking PlayerRanking
    {
        get
        {
            return Ranking.GetRankingForPoints(PlayerRankingPoints);
        }
    }

    public Campaign PlayingCampaign { get; set; }

    public Scenario PlayingScenario { get; set; }

    private static CampaignManager instance;

    /// <summary>
    /// Created on first access and reused afterwards; the other methods read PlayingCampaign and
    /// PlayingScenario through it.
    /// </summary>
    public static CampaignManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new CampaignManager();
            }
            return instance;
        }
    }

    /// <summary>
    /// Clears both the saved story campaign and the saved next scenario, so GetStoryModeCampaign
    /// and GetStoryModeScenario fall back to fresh objects afterwards.
    /// </summary>
    public void AbandonStory(string campaign)
    {
        string key = StoryCampaignPrefix + campaign;
        if (PlayerPrefs.HasKey(key))
            PlayerPrefs.DeleteKey(key);

        key = StoryScenarioPrefix + campaign;
        if (PlayerPrefs.HasKey(key))
            PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// With no argument the campaign being played is abandoned; a null PlayingCampaign would then
    /// fail on campaign.Name.
    /// </summary>
    public void AbandonStory(Campaign campaign = null)
    {
        if (campaign == null)
            campaign = CampaignManager.Instance.PlayingCampaign;
        AbandonStory(campaign.Name);
    }

    public void AbandonScenario(string scenario)
    {
        string key = ScenarioPrefix + scenario;
        if (PlayerPrefs.HasKey(key))
            PlayerPrefs.DeleteKey(key);
    }

    public void AbandonScenario(Scenario scenario = null)
    {
        if (scenario == null)
            scenario = CampaignManager.Instance.PlayingScenario;
        AbandonScenario(scenario.Name);
    }

    public int GetScenarioObjectives(Scenario scenario = null)
    {
        if (scenario == null)
            scenario = CampaignManager.Instance.PlayingScenario;
        return GetScenarioObjectives(scenario.Name);
    }

    /// <summary>
    /// Returns -1 when nothing is stored, so a first win's objective count (zero or more) always
    /// passes the comparison in SaveProgress.
    /// </summary>
    public int GetScenarioObjectives(string scenarioName)
    {
        string key = ScenarioObjectivePrefix + scenarioName;
        return PlayerPrefs.GetInt(key, -1);
    }

    public int GetScenarioPoints(Scenario scenario = null)
    {
        if (scenario == null)
            scenario = CampaignManager.Instance.PlayingScenario;
        return GetScenarioPoints(scenario.Name);
    }

    public void SetScenarioObjectives(Scenario scenario, int reachedObjectives)
    {
        SetScenarioObjectives(scenario.Name, reachedObjectives);
    }

    public void SetScenarioObjectives(string scenarioName, int reachedObjectives)
    {
        string key = ScenarioObjectivePrefix + scenarioName;
        PlayerPrefs.SetInt(key, reachedObjectives);
    }

    public void DeleteCampaignLastPoints(string scenarioName)
    {
        string key = CampaignLastPointsPrefix + scenarioName;
        PlayerPrefs.DeleteKey(key);
    }

    /// <summary>
    /// True only once SetCampaignLastPoints has written a value, because the getter reports
    /// int.MinValue for a missing key.
    /// </summary>
    public bool HasCampaignLastPoints(string scenarioName)
    {
        return GetCampaignLastPoints(scenarioName) > int.MinValue;
    }

    public int GetCampaignLastPoints(string scenarioName)
    {
        string key = CampaignLastPointsPrefix + scenarioName;
        return PlayerPrefs.GetInt(key, int.MinValue);
    }

    public void SetCampaignLastPoints(string scenarioName, int points)
    {
        string key = CampaignLastPointsPrefix + scenarioName;
        PlayerPrefs.SetInt(key, points);
    }

    /// <summary>
    /// int.MinValue marks a scenario that has never been won; GetCampaignPoints skips it and
    /// GetCampaignLastCompletedScenario stops at it.
    /// </summary>
    public int GetScenarioPoints(string scenarioName)
    {
        string key = ScenarioPointsPrefix + scenarioName;
        return PlayerPrefs.GetInt(key, int.MinValue);
    }

    public void SetScenarioPoints(string scenarioName, int points)
    {
        string key = ScenarioPointsPrefix + scenarioName;
        PlayerPrefs.SetInt(key, points);
    }

    public string GetScenarioPrizes(Scenario scenario = null)
    {
        if (scenario == null)
            scenario = CampaignManager.Instance.PlayingScenario;
        return GetScenarioPrizes(scenario.Name);
    }

    /// <summary>
    /// Null means no prizes were ever stored for this name.
    /// </summary>
    public string GetScenarioPrizes(string scenarioName)
    {
        string key = ScenarioPrizesPrefix + scenarioName;
        return PlayerPrefs.GetString(key, null);
    }

    public void SetScenarioPrizes(string scenarioName, string prizes)
    {
        string key = ScenarioPrizesPrefix + scenarioName;
        PlayerPrefs.SetString(key, prizes);
    }

    /// <summary>
    /// Looks up each entry of ScenarioSrcs and adds only stored values, so unplayed scenarios count
    /// as zero instead of int.MinValue.
    /// </summary>
    public int GetCampaignPoints(Campaign campaign)
    {
        int points = 0;
        var scenarioPoints = campaign.ScenarioSrcs.Select(x => Instance.GetScenarioPoints(x));
        foreach (int subPoints in scenarioPoints)
        {
            if (subPoints != int.MinValue)
                points += subPoints;
        }
        return points;
    }

    /// <summary>
    /// Returns the index of the last completed scenario, or -1 when none is completed.
    /// </summary>
    public int GetCampaignLastCompletedScenario(Campaign campaign)
    {
        int last = 0;
        // Story mode stores the index of the next scenario as a string under the campaign name.
        // For example, a stored "3" gives 2 and an empty value gives -1.
        if (campaign.Mode == Campaign.CampaignMode.STORY)
        {
            string prizes = GetScenarioPrizes(campaign.Name);
            int lastPrized = string.IsNullOrEmpty(prizes) ? 0 : int.Parse(prizes);
            last = lastPrized - 1;
        }
        else
        {
            // Scans in order and stops at the first scenario without stored points. With four
            // scenarios and points for only the first two, the result is 1.
            for (; last < campaign.ScenarioSrcs.Length; last++)
            {
                if (GetScenarioPoints(campaign.ScenarioSrcs[last]) == int.MinValue)
                    return last - 1;
            }
        }
        // Reached only when every scenario has points, so the result is then ScenarioSrcs.Length,
        // which IsCampaignCompleted also accepts.
        return last;
    }

    /// <summary>
    /// An empty or null nationality matches every campaign; only completed campaigns with a
    /// non-null Prize contribute.
    /// </summary>
    public RecruitmentTile[] GetAchievedPrizes(string nationality = null)
    {
        return (from x in XmlGameEntity.GetAllFromRepository<Campaign>(false, true)
                where x.Prize != null && (string.IsNullOrEmpty(nationality) || nationality == x.Nationality) && Instance.IsCampaignCompleted(x)
                select x.Prize).ToArray();
    }

    /// <summary>
    /// Completed means the last completed index reaches the final scenario's index. For a
    /// four-scenario campaign, a result of 3 or 4 qualifies.
    /// </summary>
    public bool IsCampaignCompleted(Campaign campaign)
    {
        return GetCampaignLastCompletedScenario(campaign) >= campaign.ScenarioSrcs.Length - 1;
    }

    public int GetAllCampaignsPoints()
    {
        List<Campaign> campaigns = XmlGameEntity.GetAllFromRepository<Campaign>(false);
        int points = 0;
        foreach (Campaign campaign in campaigns)
        {
            points += GetCampaignPoints(campaign);
        }
        return points;
    }

    /// <summary>
    /// Without a saved story scenario, a new one is built from the first source of the story
    /// campaign, which itself may be freshly built from the name.
    /// </summary>
    public Scenario GetStoryModeScenario(string campaignName)
    {
        string scenarioKey = StoryScenarioPrefix + campaignName;
        string scenarioValue = PlayerPrefs.GetString(scenarioKey);
        if (string.IsNullOrEmpty(scenarioValue))
        {
            return new Scenario
            {
                Src = GetStoryModeCampaign(campaignName).ScenarioSrcs[0]
            };
        }
        Scenario scenario = new Scenario();
        scenario.LoadFromXml(scenarioValue);
        return scenario;
    }

    public void SaveStoryModeScenario(Campaign campaign, Scenario scenario)
    {
        string key = StoryScenarioPrefix + campaign.Name;
        string value = scenario.ToXmlString();
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// Without saved XML, the campaign is created from its name as Src rather than loaded from
    /// PlayerPrefs.
    /// </summary>
    public Campaign GetStoryModeCampaign(string campaignName)
    {
        string campaignKey = StoryCampaignPrefix + campaignName;
        string campaignValue = PlayerPrefs.GetString(campaignKey);
        if (string.IsNullOrEmpty(campaignValue))
        {
            return new Campaign
            {
                Src = campaignName
            };
        }
        Campaign campaign = new Campaign();
        campaign.LoadFromXml(campaignValue);
        return campaign;
    }

    public void SaveStoryModeCampaign(Campaign campaign)
    {
        string key = StoryCampaignPrefix + campaign.Name;
        string value = campaign.ToXmlString();
        PlayerPrefs.SetString(key, value);
    }

    /// <summary>
    /// Returns true when something new was written: a better score or, outside story mode, a
    /// snapshot of a game in progress.
    /// </summary>
    public bool SaveProgress(Scenario scenario = null)
    {
        bool ret = false;

        if (scenario == null)
            scenario = CampaignManager.Instance.PlayingScenario;
        // A tutorial is processed only when its recorded winner is the own side; otherwise nothing
        // is written.
        if (scenario.GameState.IsTutorial)
        {
            if (scenario.GameState.Winner != scenario.GameState.OwnSide)
                return ret;
        }

        GameState gameState = scenario.GameState;
        if (scenario.IsStoryMode)
        {
            if (gameState.IsGameOver)
            {
                if (gameState.Winner == gameState.OwnSide)
                {
                    // Store gold earned & new scenario
                    Army ownArmy = gameState.OwnArmy;
                    // The scenario's gold is added to the campaign purse and appended to the
                    // per-scenario history before the campaign total is compared.
                    PlayingCampaign.Gold += ownArmy.TotalGoldEarned;
                    List<int> totalGoldEarned = PlayingCampaign.GoldEarned.ToList();
                    totalGoldEarned.Add(ownArmy.TotalGoldEarned);
                    PlayingCampaign.GoldEarned = totalGoldEarned.ToArray();

                    int currentGoldEarned = PlayingCampaign.TotalGoldEarned;
                    // The best story total is kept under the campaign name. A missing entry is
                    // int.MinValue, so the first win always stores its total.
                    int pointsDone = GetScenarioPoints(PlayingCampaign.Name);
                    ret = currentGoldEarned > pointsDone;
                    if (ret)
                        SetScenarioPoints(PlayingCampaign.Name, currentGoldEarned);

                    // IndexOf yields -1 for an unknown name, which makes the next index 0.
                    int nextScenario = Array.IndexOf(PlayingCampaign.ScenarioSrcs, scenario.Name) + 1;
                    instance.PlayingCampaign.CurrentScenarioIndex = nextScenario;
                    // The progress marker only moves forward. On the first win of scenario 0, the
                    // last completed index is -1, so "1" is stored; replaying an earlier scenario
                    // leaves a higher marker untouched.
                    if (nextScenario > GetCampaignLastCompletedScenario(PlayingCampaign))
                        SetScenarioPrizes(PlayingCampaign.Name, nextScenario.ToString());

                    // After the final scenario the story save is cleared instead of creating a
                    // next scenario.
                    if (nextScenario >= PlayingCampaign.ScenarioSrcs.Length)
                    {
                        AbandonStory();
                    }
                    else
                    {
                        Scenario newScenario = new Scenario
                        {
                            Src = PlayingCampaign.ScenarioSrcs[nextScenario]
                        };
                        Army newArmy = newScenario.GameState.OwnArmy;

                        // Destroyed units become dead; units that are neither dead nor wounded are
                        // turned back to their front side; this scenario's kills are added to the
                        // running kill stats, index by index.
                        foreach (Unit killedUnit in ownArmy.Units)
                        {
                            if (killedUnit.IsDestroyed)
                                killedUnit.IsDead = true;
                            if (!killedUnit.IsDead && !killedUnit.IsWounded)
                                killedUnit.CurrentSide = killedUnit.FrontSide;
                            for (int i = 0; i < killedUnit.KillStats.Length; i++)
                            {
                                killedUnit.KillStats[i] += killedUnit.Kills[i];
                            }
                        }

                        // Own recruitment tiles, including the updated units, are moved into the
                        // next scenario's army.
                        foreach (RecruitmentTile survivedRecruitmentTile in ownArmy.RecruitmentTiles)
                        {
                            newArmy.AddChild(survivedRecruitmentTile, false);
                        }

                        // The backup is taken before saving, so the stored next scenario starts
                        // from this carried-over state.
                        newScenario.GameState.DoBackup();

                        SaveStoryModeCampaign(PlayingCampaign);
                        SaveStoryModeScenario(PlayingCampaign, newScenario);
                        ScoreManager.Window.SynchronizeCurrentUser();
                    }
                }
                else
                {
                    // On a loss the campaign's gold total is kept as the last result, and then the
                    // story save is cleared.
                    SetCampaignLastPoints(PlayingCampaign.Name, PlayingCampaign.TotalGoldEarned);
                    AbandonStory();
                }
            }
            else
            {
                // An unfinished story game overwrites the saved next-scenario entry with the
                // current state.
                SaveStoryModeScenario(PlayingCampaign, scenario);
            }
            return ret;
        }

        string key = ScenarioPrefix + scenario.Name;
        string prizesKey = ScenarioPrizesPrefix + scenario.Name;
        if (gameState.IsGameOver)
        {
            // A finished game always deletes its in-progress snapshot, whether it was won or lost.
            AbandonScenario(scenario);
            if (gameState.Winner == gameState.OwnSide)
            {
                // Store points
                int newPoints = gameState.OwnArmy.TotalWinPoints;
                // Outside story mode, the best win points are kept per scenario; an unset entry is
                // int.MinValue, so any first win is stored.
                int oldPoints = this.GetScenarioPoints(scenario);
                ret = newPoints > oldPoints;
                if (ret)
                    this.SetScenarioPoints(scenario.Name, newPoints);

                // Mark Fulfilled Side Objective/s
                bool hasSideObjectives = gameState.ConditionSet.Conditions.Any(x => x.Consequences.Any(y => y.Action == ConsequenceAction.SIDE_OBJECTIVE));
                var reachedObjectives = gameState.OwnArmy.ReachedSideObjectives;
                // Objectives and prizes are rewritten only when this win reached at least as many
                // side objectives as the best stored run.
                int objectives = GetScenarioObjectives(scenario);
                if (reachedObjectives.Count() >= objectives)
                {
                    // A scenario without side objectives records 1 instead of 0, so its count
                    // still differs from the -1 meaning "never won".
                    SetScenarioObjectives(scenario, hasSideObjectives ? reachedObjectives.Count() : 1);

                    // Save Prizes
                    List<string> prizes = new List<string>();
                    foreach (var gainedSideObjective in reachedObjectives)
                    {
                        // Collects the names of recruitment options from own-side SIDE_OBJECTIVE
                        // consequences of each reached objective.
                        foreach (var consequence in gainedSideObjective.Consequences.Where(x => x.PlayerSide == gameState.OwnSide && x.Action == ConsequenceAction.SIDE_OBJECTIVE))
                        {
                            prizes.AddRange(consequence.FindAll<RecruitmentOption>().Select(x => x.Name));
                        }
                    }
                    string prizesValue = XmlGameEntity.GetXmlRepresentation(prizes.ToArray());
                    PlayerPrefs.SetString(prizesKey, prizesValue);
                }
                ScoreManager.Window.SynchronizeCurrentUser();
            }
        }
        else
        {
            // A game in progress is always saved, so the result is true.
            ret = true;
            string value = scenario.ToXmlString();
            PlayerPrefs.SetString(key, value);
            Debug.Log("Saving scenario as " + value);
        }
        return ret;
    }

    public string GetSavedScenarioString(string scenarioName)
    {
        string scenarioKey = ScenarioPrefix + scenarioName;
        if (PlayerPrefs.HasKey(scenarioKey))
        {
            return PlayerPrefs.GetString(scenarioKey);
        }
        return null;
    }

    public Scenario GetSavedScenario(string scenarioName)
    {
        string scenarioValue = GetSavedScenarioString(scenarioName);
        Scenario scenario = null;
        if (scenarioValue != null)
        {
            scenario = new Scenario();
            scenario.LoadFromXml(scenarioValue);
        }
        return scenario;
    }

    /// <summary>
    /// Replaces the playing scenario with a fresh one and seeds it with the prizes recorded for the
    /// previous scenario of the campaign; a story-mode scenario is left untouched.
    /// </summary>
    public void StartNewScenario(string scenarioName = null, Campaign campaign = null)
    {
        if (campaign == null)
            campaign = CampaignManager.Instance.PlayingCampaign;

        // The check uses the scenario being played before it is replaced.
        if (CampaignManager.Instance.PlayingScenario.IsStoryMode)
            return;

        if (scenarioName == null)
            scenarioName = CampaignManager.Instance.PlayingScenario.Name;
        CampaignManager.Instance.PlayingScenario = new Scenario
        {
            Src = scenarioName
        };

        // The previous index is one below the scenario's position. Position 0 or an unknown name
        // gives -1 or -2, so no prizes are added.
        int lastScenarioIndex = Array.IndexOf(campaign.ScenarioSrcs, scenarioName) - 1;
        if (lastScenarioIndex >= 0)
        {
            // The previous scenario's name is taken from ShallowScenarios at the same index used
            // in ScenarioSrcs.
            string prevPrizesValue = Instance.GetScenarioPrizes(campaign.ShallowScenarios[lastScenarioIndex].Name);
            if (!string.IsNullOrEmpty(prevPrizesValue))
            {
                // Each comma-separated entry is taken as one recruitment option source.
                string[] prizes = prevPrizesValue.Split(new char[] { ',' });
                // Prizes go into the first own-army tile hidden from the editor; if there is no
                // such tile, the prizes are dropped.
                RecruitmentTile hiddenButCoreTile = Instance.PlayingScenario.GameState.OwnArmy.RecruitmentTiles.Find(x => !x.VisibleInEditor);
                if (hiddenButCoreTile != null)
                {
                    foreach (string prize in prizes)
                    {
                        RecruitmentSlot slot = new RecruitmentSlot();
                        hiddenButCoreTile.AddChild(slot, false);
                        slot.AddChild(new RecruitmentOption()
                        {
                            Src = prize
                        }, false);
                    }
                }
            }
        }

        // The backup captures the new scenario after the prizes were added.
        Instance.PlayingScenario.GameState.DoBackup();
    }
}
