/*
 * Runs Parse leaderboard queries without blocking the frame. The request methods start queries and
 * keep their tasks in fields, and Update polls those tasks on Unity's main thread, copies results
 * into Ranking and Scores, and calls the stored callback. One instance persists across scene loads
 * and is found by its GameObject name. Queries target either Player objects ordered by
 * rankingPoints or Score objects of one named leaderboard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;
using Parse;

public class LeaderboardHook : MonoBehaviour
{
    public bool IsUpdating;
    ParseObject savedScoreObject;
    Task<int> getCurrentRanking;
    Task<IEnumerable<ParseObject>> getScores;
    /// <summary>
    /// Null while a ranking count is pending, -1 for the no-score sentinel, and otherwise the
    /// number of entries strictly above the given points.
    /// </summary>
    public int? Ranking;
    public List<ParseObject> Scores;
    Action<List<ParseObject>> onFoundScores;
    Action onUpdatedScore;
    /// <summary>
    /// Increases with each GetScores call, so only the newest query's continuation may hand over
    /// its task.
    /// </summary>
    int nRequest;

    void Start()
    {
        // The temporary name keeps FindWindow from finding this object itself, so a match means
        // another hook already exists and this duplicate is destroyed.
        name = GetType().Name + "_initializing";
        if (FindWindow() != null)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.name = GetType().Name;
            DontDestroyOnLoad(gameObject);
        }
        nRequest = 0;
    }

    public static LeaderboardHook FindWindow()
    {
        var window = GameObject.Find(typeof(LeaderboardHook).Name);
        if (window == null)
            return null;
        return window.GetComponent<LeaderboardHook>();
    }

    void Update()
    {
        // Each finished task is handled once and then cleared. A failed count leaves Ranking null.
        if (getCurrentRanking != null && getCurrentRanking.IsCompleted)
        {
            if (getCurrentRanking.Exception == null)
            {
                int count = getCurrentRanking.Result;
                Ranking = count;
            }
            getCurrentRanking = null;
        }
        if (getScores != null && getScores.IsCompleted)
        {
            if (getScores.Exception == null)
            {
                var result = getScores.Result;
                Scores = result.ToList();
                if (onFoundScores != null)
                    onFoundScores(Scores);
            }
            else if (onFoundScores != null)
            {
                onFoundScores(new List<ParseObject>());
            }
            getScores = null;
        }
    }

    public void GetScores(string leaderboard, Action<List<ParseObject>> onFoundScores)
    {
        Scores = null;
        Debug.Log("Getting Scores for " + leaderboard);

        ParseQuery<Parse.ParseObject> newQuery;
        if (leaderboard == "WorldRank")
        {
            newQuery = ParseObject.GetQuery("Player")
            .WhereExists("rankingPoints")
            .OrderByDescending("rankingPoints")
            .Limit(100);
        }
        else
        {
            newQuery = ParseObject.GetQuery("Score")
            .WhereEqualTo("leaderboard", leaderboard)
            .OrderByDescending("score")
            .Include("user")
            .Limit(100);
        }

        // The callback is replaced at once; the request counter stops an older, slower query from
        // delivering its results to this newer callback.
        this.onFoundScores = onFoundScores;
        int currentRequest = ++nRequest;
        // The continuation may run off the main thread, so it only stores the task; Update does
        // the Unity-side work.
        newQuery.FindAsync().ContinueWith((x) => { if (nRequest == currentRequest) getScores = x; });
    }

    public void GetCurrentRanking(string leaderboard, int points)
    {
        // int.MinValue is the no-score value from CampaignManager, so the ranking is set to -1
        // without querying.
        if (points <= int.MinValue)
        {
            Ranking = -1;
            return;
        }
        Ranking = null;

        ParseQuery<Parse.ParseObject> newQuery = null;
        if (leaderboard == "WorldRank")
        {
            newQuery = ParseObject.GetQuery("Player")
                .WhereExists("rankingPoints")
                .WhereGreaterThan("rankingPoints", points)
                .Limit(100);
        }
        else
        {
            newQuery = ParseObject.GetQuery("Score")
                .WhereEqualTo("leaderboard", leaderboard)
                .WhereGreaterThan("score", points)
                .Limit(100);
        }

        // A later call overwrites this field, and a count still pending from an earlier call is
        // then never read.
        getCurrentRanking = newQuery.CountAsync();
    }
}
