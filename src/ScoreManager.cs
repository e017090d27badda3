/*
 * Keeps local score progress in PlayerPrefs and campaign state in step with Score records and a
 * user account on the Parse backend. SynchronizeAfterLogin records the current login, and wipes
 * local scores first when that login differs from the stored one. SynchronizeCurrentUser then logs
 * in, or signs up, and queries that user's Score objects. SynchronizeRemoteScores merges those
 * objects with GetLocalScores and saves changed objects in one batch. Parse task callbacks
 * re-enter this class through ThreadManager tasks, and ParseUserObject is the shared state that
 * decides whether a login or a query runs next.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Parse;
using UnityEngine;
using System.Linq;

public class ScoreManager : MonoBehaviour
{
	/// <summary>
	/// Finds the GameObject named ScoreManager, or creates it with this component and keeps it
	/// across scene loads, so callers share one instance; the name lookup runs on every access.
	/// </summary>
	public static ScoreManager Window
	{
		get
		{
			GameObject gameObject = GameObject.Find("ScoreManager");
			if (gameObject == null)
			{
				gameObject = new GameObject("ScoreManager");
				gameObject.AddComponent<ScoreManager>();
				DontDestroyOnLoad(gameObject);
			}
			return gameObject.GetComponent<ScoreManager>();
		}
	}
	
	/// <summary>
	/// Backed by PlayerPrefs with a null default, so an unset key yields null, which HasLastLogin
	/// reads as no previous login.
	/// </summary>
	public String LoginLastId
	{
		get
		{
			return PlayerPrefs.GetString("Login_LastID", null);
		}
		set
		{
			PlayerPrefs.SetString("Login_LastID", value);
		}
	}
	
	public String LoginLastPassword
	{
		get
		{
			return PlayerPrefs.GetString("Login_LastPassword", null);
		}
		set
		{
			PlayerPrefs.SetString("Login_LastPassword", value);
		}
	}
	/// <summary>
	/// Persisted as an int flag; any nonzero stored value reads as true.
	/// </summary>
	public Boolean PlayerRefusedAuthentication
	{
		get
		{
			return PlayerPrefs.GetInt("Login_PlayerRefusedAuthentication", 0) != 0;
		}
		set
		{
			PlayerPrefs.SetInt("Login_PlayerRefusedAuthentication", value? 1 : 0);
		}
	}
	
	public Boolean IsAuthenticated
	{
		get
		{
			return MultiplayerManager.Instance.IsAuthenticated;
		}
	}
	
	public Boolean HasLastLogin
	{
		get
		{
			return !String.IsNullOrEmpty(LoginLastId);
		}
	}
	/// <summary>
	/// Null until a Parse login or signup completes; SynchronizeCurrentUser uses it to choose
	/// between logging in and querying scores.
	/// </summary>
	public ParseUser ParseUserObject
	{
		get;
		set;
	}
	
	/// <summary>
	/// Returns false when there are no main params or no serial number. When a different login was
	/// stored, local scores are deleted and the method calls itself; LoginLastId now equals
	/// mp.login, so that second pass takes the else branch and recursion stops there. Both branches
	/// clear ParseUserObject so the next sync logs in afresh.
	/// </summary>
	public Boolean SynchronizeAfterLogin()
	{
		MainParams mp = MultiplayerManager.Instance.MainParams;
		
		// No login. Don't try to synchronize 
		if (mp == null || String.IsNullOrEmpty(mp.serialNum))
		{
			return false;
		}
		
		// Has a previous login, but it's different than the current one
		if (HasLastLogin && LoginLastId != mp.login)
		{
			Debug.Log("Synchronizing after deleting everything");
			DeleteAllScores();
			LoginLastId = mp.login;
			LoginLastPassword = mp.password;
			ParseUserObject = null;
			SynchronizeAfterLogin();
		}
		else
		{
			Debug.Log("Synchronizing For User " + mp.login);
			LoginLastId = mp.login;
			LoginLastPassword = mp.password;
			ParseUserObject = null;
			SynchronizeCurrentUser();
		}
		
		return true;
	}
	
	/// <summary>
	/// Returns false only when no login is stored; otherwise it starts asynchronous work and
	/// returns true before that work finishes, so the result does not report success.
	/// </summary>
	public Boolean SynchronizeCurrentUser()
	{
		 
		if(String.IsNullOrEmpty(LoginLastId))
		{
			return false;
		}
		
		string username = LoginLastId;
		
		if (ParseUserObject == null)
		{
			
		// If logged out, we reset the session and must find the user
			Debug.Log("ParseObject is null. Searching for " + username);
			try
			{
				// The password is built from the username with a fixed prefix, the same way as at
				// signup below, so both places must build it identically for later logins to work.
				ParseUser.LogInAsync(username, "PASSWORD_PREFIX_PLACEHOLDER" + username).ContinueWith(x => {
					// Log in exceptions will be caught here
					if(x.IsCompleted){
						if (x.Exception == null) {
							ParseUserObject = ParseUser.CurrentUser;
							// Re-queues this method after a successful login; with ParseUserObject
							// now set, that run takes the query branch.
							ThreadManager.AddTask(new ThreadManager.ThreadManagerTask(() => {SynchronizeCurrentUser(); }));
						}
						else 
						{
							Debug.Log("Exception! Maybe there's no user?");
							// An OtherCause error anywhere among the flattened exceptions is taken
							// to mean the account does not exist; any other failure ends the
							// attempt after the log line.
							bool noUser = x.Exception.Flatten().InnerExceptions.Any ( ex => ex is ParseException && ((ex as ParseException).Code == ParseException.ErrorCode.OtherCause));
							if(noUser)
							{
								Debug.Log("YEP! No user. Creating it");
								ThreadManager.AddTask(new ThreadManager.ThreadManagerTask(() => {
									var user = new ParseUser () {
										Username = username,
										Password = "PASSWORD_PREFIX_PLACEHOLDER" + username
									};
									// New users start these counters at zero because
									// SynchronizeRemoteScores later reads them with Get<int>.
									user["rankingPoints"] = 0;
									user["multiplayerWins"] = 0;
									user["multiplayerPoints"] = 0;
									user["resolution"] = Screen.currentResolution.width.ToString() + "x" + Screen.currentResolution.height.ToString() + " at " + Screen.currentResolution.refreshRate.ToString();
									user["language"] = Application.systemLanguage.ToString();
									user["deviceModel"] = SystemInfo.deviceModel.ToString();
									user["OS"] = SystemInfo.operatingSystem.ToString();
									// Other fields can be set just like with ParseObject
				
									user.SignUpAsync().ContinueWith(u => {
										// A failed signup is not retried and leaves
										// ParseUserObject null.
										if(u.IsCompleted && u.Exception == null)
										{
											Debug.Log("CREATED NEW USER!!!");
											ThreadManager.AddTask(new ThreadManager.ThreadManagerTask(() => {SynchronizeCurrentUser(); }));	
										}
									});
								}));
							}
						}
					}
				});
			} catch (Exception e)
			{
				// This only catches exceptions thrown while starting the login call; failures
				// inside the task surface through x.Exception instead.
				Debug.Log("Exception while accessing parse. No connection? " + e.ToString());
			}
		}
		else
		{
			// Fetches every Score object whose user pointer is this user and hands the results to
			// SynchronizeRemoteScores through ThreadManager; a failed query leads to no further
			// call.
			ParseQuery<ParseObject> query = ParseObject.GetQuery("Score")
			  .WhereEqualTo("user", ParseUserObject);
			query.FindAsync().ContinueWith(x => {
			   if(x.IsCompleted && x.Exception == null)
				{	
					IEnumerable<ParseObject> results = x.Result;
					ThreadManager.AddTask(new ThreadManager.ThreadManagerTask(() => {
						SynchronizeRemoteScores(results); 
					}));
				}
			});
		}
		return true;
	}
	
	/// <summary>
	/// Returns at once when no user is set, since the new objects and ACLs below reference
	/// ParseUserObject.
	/// </summary>
	public void SynchronizeRemoteScores(IEnumerable<ParseObject> remoteScores)
	{
		if (ParseUserObject == null)
		{
			return;
		}
		List<ParseObject> scoreList = new List<ParseObject>();
		Dictionary<String, ScoreEntry> scores = GetLocalScores();
		Debug.Log("Synchronizing Remote Scores");
		foreach (ParseObject sc in remoteScores)
		{
			String leaderboard = sc.Get<String>("leaderboard");
			int score = sc.Get<int>("score");
			// Example: local 120 against remote 100 copies the local score, prizes and objectives
			// onto the remote object for upload. Local 80 against remote 100, a tie, or no local
			// entry instead writes the remote values into local storage.
			if (scores.ContainsKey(leaderboard) && scores[leaderboard].Score > score )
			{
				sc["score"] = scores[leaderboard].Score;
				sc["prizes"] = scores[leaderboard].Prizes;
				sc["objectives"] = scores[leaderboard].Objectives;
				
				Debug.Log("Adding a new score to update remotely!");
				scoreList.Add(sc);
			} else
			{
				// Campaign entries match neither type check, so a remote campaign score that is
				// not lower leaves local state unchanged.
				if (sc.Get<int>("type") == (int)ScoreEntryType.SCENARIO)
				{
					CampaignManager.Instance.SetScenarioPoints(leaderboard, score);
					CampaignManager.Instance.SetScenarioObjectives(leaderboard, sc.Get<int>("objectives"));
					CampaignManager.Instance.SetScenarioPrizes(leaderboard, sc.Get<String>("prizes"));
				}
				else if (sc.Get<int>("type") == (int)ScoreEntryType.SKIRMISH)
				{
					// it doesn't have a serialize local key
					if (sc.ContainsKey("prizes"))
						PanelQuickMenu.SkirmishWinsString = sc.Get<String>("prizes");
				}
			}
			//remove those that were already up to date
			if(scores.ContainsKey(leaderboard))
				scores.Remove(leaderboard);
		}
		
		
		// any scores remaining are supposed to be uploaded
		foreach(KeyValuePair<String, ScoreEntry> entry in scores)
		{
			// Each leaderboard still left in the local dictionary had no remote record, so a new
			// Score object is built for it, readable by everyone and writable only by this user.
			ParseObject sc = new ParseObject("Score");
			sc["user"] = ParseUserObject;
			sc["username"] = ParseUserObject["username"];
			sc["leaderboard"] = entry.Value.Name;
			
			sc["score"] = entry.Value.Score;
			sc["type"] = (int)entry.Value.Type;
			sc["objectives"] = entry.Value.Objectives;
			// Campaign entries never set Prizes, so null is saved as an empty string.
			sc["prizes"] = String.IsNullOrEmpty(entry.Value.Prizes)? string.Empty : entry.Value.Prizes;
			sc.ACL = new ParseACL();
			sc.ACL.PublicReadAccess = true;
			sc.ACL.PublicWriteAccess = false;
			sc.ACL.SetWriteAccess(ParseUserObject, true);
			Debug.Log("Adding a new score to update remotely!");
			scoreList.Add(sc);
		}
		
		Boolean updateUser = false;
		// Check values
		int remoteMultiplayerPoints = ParseUserObject.Get<int>("multiplayerPoints");
		// Points and wins only rise: the larger of the local and remote values is kept on both
		// sides, and only a higher local value marks the user for saving.
		if (CampaignManager.Instance.PlayerMultiplayerPoints > remoteMultiplayerPoints)
		{
			ParseUserObject["multiplayerPoints"] = CampaignManager.Instance.PlayerMultiplayerPoints;
			updateUser = true;
		} else if (CampaignManager.Instance.PlayerMultiplayerPoints < remoteMultiplayerPoints)
		{
			CampaignManager.Instance.PlayerMultiplayerPoints = remoteMultiplayerPoints;
		}
		
		int remoteMultiplayerWins = ParseUserObject.Get<int>("multiplayerWins");
		if (CampaignManager.Instance.PlayerMultiplayerWins > remoteMultiplayerWins)
		{
			ParseUserObject["multiplayerWins"] = CampaignManager.Instance.PlayerMultiplayerWins;
			updateUser = true;
		} else if (CampaignManager.Instance.PlayerMultiplayerWins < remoteMultiplayerWins)
		{
			CampaignManager.Instance.PlayerMultiplayerWins = remoteMultiplayerWins;
		}
		
		// Ranking points take the local value whenever the two differ, even when the remote value
		// is higher.
		if (CampaignManager.Instance.PlayerRankingPoints != ParseUserObject.Get<int>("rankingPoints"))
		{
			ParseUserObject["rankingPoints"] = CampaignManager.Instance.PlayerRankingPoints;
			updateUser = true;
		}
		
		if (updateUser)
		{
			// The user object is saved in the same batch as the scores.
			scoreList.Add(ParseUserObject);
		}
		
		// An open ranking window is refreshed with the merged values before the upload has run.
		vWinRanking win = vWinRanking.GetWindow();
		if (win != null)
		{
			win.UpdateValues();
		}
		
		// Upload modified scores to parse
		if (scoreList.Count > 0)
		{
			// SaveAllAsync is started without a continuation, so nothing here observes whether it
			// succeeds.
			ParseObject.SaveAllAsync(scoreList);
		}
	}
	
	/// <summary>
	/// Clears the points, objectives and prizes keys of each scenario that GetLocalScores returns,
	/// then resets skirmish wins and the multiplayer counters. Ranking points are not reset. Only
	/// scenarios of campaigns with positive points are listed, and that limits which keys are
	/// removed.
	/// </summary>
	public void DeleteAllScores()
	{
		Dictionary<String, ScoreEntry> scores = GetLocalScores();
		
		foreach(KeyValuePair<String, ScoreEntry> entry in scores)
		{
			if (entry.Value.Type == ScoreEntryType.SCENARIO)
			{
				// delete ALL progress
				PlayerPrefs.DeleteKey(CampaignManager.ScenarioPointsPrefix + entry.Key);
				PlayerPrefs.DeleteKey(CampaignManager.ScenarioObjectivePrefix + entry.Key);
				PlayerPrefs.DeleteKey(CampaignManager.ScenarioPrizesPrefix + entry.Key);
			}
		}
		PanelQuickMenu.SkirmishWinsString = null;
		CampaignManager.Instance.PlayerMultiplayerPoints = 0;
		CampaignManager.Instance.PlayerMultiplayerWins = 0;
	}
	
	/// <summary>
	/// Builds one entry per leaderboard name. These are each campaign with positive points, then
	/// its scenarios with stored points, then a Skirmish entry when win data exists. For a
	/// duplicate name the first entry is kept, and the scenarios of a zero-point campaign are
	/// skipped.
	/// </summary>
	public Dictionary<String, ScoreEntry> GetLocalScores()
	{
		Debug.Log("Getting Local Scores");
		Dictionary<String, ScoreEntry> scores = new Dictionary<String, ScoreEntry>();
		// Campaigns
		List<Campaign> allCampaigns = XmlGameEntity.GetAllFromRepository<Campaign>(true, false);
		foreach(Campaign campaign in allCampaigns)
		{
			int campaignPoints = CampaignManager.Instance.GetCampaignPoints(campaign);
			if (campaignPoints > 0)
			{
				String key = campaign.Name;
				if(!scores.ContainsKey(key))
				{
					scores.Add(key, new ScoreEntry(){
						Type = ScoreEntryType.CAMPAIGN,
						Name = key,
						Score = campaignPoints
					});
				}
				// Scenarios
				foreach (String scenario in campaign.ScenarioSrcs)
				{
					int scenarioPointsPrizesObjectives = CampaignManager.Instance.GetScenarioPoints(scenario);
					// Int32.MinValue marks a scenario with no stored points, so a real score of
					// zero is still included.
					if (scenarioPointsPrizesObjectives != Int32.MinValue)
					{
						int scenarioObjectives = CampaignManager.Instance.GetScenarioObjectives(scenario);
						String scenarioPrizes = CampaignManager.Instance.GetScenarioPrizes(scenario);
						if (String.IsNullOrEmpty(scenarioPrizes))
							scenarioPrizes = String.Empty;  //it's not nullable
						
						key = scenario;
						if (!scores.ContainsKey(key))
						{
							scores.Add(key, new ScoreEntry(){
								Type = ScoreEntryType.SCENARIO,
								Name = key,
								Score = scenarioPointsPrizesObjectives,
								Objectives = scenarioObjectives,
								Prizes = scenarioPrizes
							});
						}
					}
				}
			}
		}
		// Skirmish
		if (!String.IsNullOrEmpty(PanelQuickMenu.SkirmishWinsString))
		{
			String key = "Skirmish";
			// Dictionary.Add throws on a duplicate key, so no campaign or scenario may be named
			// Skirmish.
			scores.Add(key, new ScoreEntry(){
								Name = key,
								Score = PanelQuickMenu.GetSkirmishWinSum(),
								Type = ScoreEntryType.SKIRMISH,
								Prizes = PanelQuickMenu.SkirmishWinsString
								});
		}
		return scores;
	}
}
