/*
 * Leaderboard window showing online scores per campaign, per scenario or for world rankings. Show
 * calls Initialize, which finds the grids, resets the LeaderboardHook and builds one clickable
 * cell per campaign plus a WorldRank entry. A click runs SelectCampaign, which sets the scenario
 * toggles and calls FetchScores. That fills the player's own score cell, then asks the hook for
 * score rows (delivered to UpdateScoreList) and for the player's position (picked up by Update).
 * requestId ties each asynchronous result to the fetch that asked for it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Parse;
using System;

public class WinLeaderboard : UISmartPanel
{

	public GameObject PrefabCampaignCell;
	public GameObject PrefabScenarioCell;
	public GameObject PrefabScoreCell;

	UIGrid gridScrCampaigns;
	UIGrid gridScrScores;
	List<Campaign> campaigns;

	Campaign currentCampaign;

	bool IsInitialized;

	LeaderboardHook leaderboardHook;

	/// <summary>
	/// Incremented for every fetch; score callbacks carrying an older value are ignored.
	/// </summary>
	int requestId = 0;

	// Use this for initialization
	void Start()
	{
		requestId = 0;
	}

	public void Initialize()
	{
		gridScrCampaigns = FindChild<UIGrid>("gridScrCampaigns");
		gridScrScores = FindChild<UIGrid> ("gridScrScores");

		leaderboardHook = LeaderboardHook.FindWindow();
		// A negative ranking makes the next Update blank the player's rank label.
		leaderboardHook.Ranking = -10;

		UpdateCampaignList();
	}

	void Update ()
	{
		// The hook delivers the player's position by setting Ranking; null means nothing new, so
		// the value is consumed and reset here. It is zero-based: 0 shows as 1.
		if (leaderboardHook != null && leaderboardHook.Ranking != null)
		{
			var child = FindChild<UIWidget>("yourScoreCell");
			var rankLabel = child.transform.Find ("lblRank").GetComponent<UILabel>();
			rankLabel.text = (leaderboardHook.Ranking.Value < 0) ? string.Empty : (leaderboardHook.Ranking.Value + 1).ToString();

			leaderboardHook.Ranking = null;
		}
	}

	void OnSelectedCampaign()
	{
		// Campaign cells are named after their campaign, so the clicked button's name is the
		// campaign name.
		SelectCampaign(UIButton.current.name);
	}

    public void SelectCampaign(string campaignName, string scenarioIndex="All")
    {
        // campaignName must match a loaded campaign, as the result is used unchecked below.
        currentCampaign = this.campaigns.Find(x => campaignName == x.Name);

        Debug.Log("campaignName is " + campaignName);
        Debug.Log("currentCampaign is " + currentCampaign.Name);
        Debug.Log("scenarioIndex is " + scenarioIndex);

        FindChild<UIScrollView>("scrScenarios").gameObject.SetActive(true);

        var campaignToggle = gridScrCampaigns.transform.Find(campaignName);

        if (campaignToggle != null)
        {
            campaignToggle.GetComponent<UIToggle>().value = true;
        }

        // Sets the seven toggles scenarioCellAll and scenarioCell1 to scenarioCell6 so that only
        // the one named by scenarioIndex is on.
        int i = 0;
        while (i < 7)
        {
            string scenarioSuffix = (i == 0 ? "All" : i.ToString());
            FindChild<UIToggle>("scenarioCell" + scenarioSuffix).value = (scenarioIndex == scenarioSuffix);
            i++;
        }

        // World rankings have no scenarios, so the scenario list is hidden for them.
        FindChild<UIScrollView>("scrScenarios").gameObject.SetActive(currentCampaign.Name != "WorldRank");

        FetchScores();

    }

	private void UpdateScoreList(List<ParseObject> scores, string leaderboard, int requestId)
	{
        // A newer fetch has started since this request, so its result is dropped.
        if(requestId != this.requestId)
        {
            return;
        }

		if(gridScrScores == null)
		{
			return;
		}

		List<GameObject> gridChildren = new List<GameObject>() ;
		foreach(Transform child in gridScrScores.transform) 
		{
			gridChildren.Add(child.gameObject);
		}
		// DestroyImmediate removes the old cells at once, so the reposition below does not still
		// see them as a deferred Destroy would.
		gridChildren.ForEach((GameObject child) => { GameObject.DestroyImmediate(child); });
		gridScrScores.GetComponent<UIGrid>().repositionNow = true;
		gridScrScores.transform.parent.GetComponent<UIScrollView>().ResetPosition();

        // A null list means a fetch is pending: the grid stays empty and the loading label shows.
        FindChild<UILabel>("lblLoadingScores").enabled = (scores == null);

        if (scores == null)
        {
            return;
        }

        if (scores.Count > 0)
        {
            // World rankings hold Player objects and other boards hold score rows; a mismatched
            // first row belongs to the other kind of board and is skipped.
            if (leaderboard == "WorldRank" && scores[0].ClassName != "Player" ||
                leaderboard != "WorldRank" && scores[0].ClassName == "Player")
            {
                // refresh in progress
                return;
            }
        }

		int scoreIndex = 0;
		foreach(var scoreModel in scores)
		{
        	GameObject newChild = NGUITools.AddChild(gridScrScores.gameObject, PrefabScoreCell);

        	var widget = newChild.GetComponent<UIWidget>();
            var rankLabel = widget.transform.Find("lblRank").GetComponent<UILabel>();
        	var nameLabel = widget.transform.Find("lblPlayerName").GetComponent<UILabel>();
        	var scoreLabel = widget.transform.Find("lblScore").GetComponent<UILabel>();
        	var avatarTexture = widget.transform.Find("txtAvatar").GetComponent<UITexture>();
            var sprBackgroundSel = widget.transform.Find("sprBackgroundSel").GetComponent<UISprite>();

            // Ranks are numbered from 1 in the order rows arrive.
            rankLabel.text = (++scoreIndex).ToString();

            string id = string.Empty;
            int rankingPoints = 0;

            if (leaderboard != "WorldRank")
            {
                // Score rows reach their player through the user field; the player's rankingPoints
                // is optional and stays 0 when absent.
                ParseObject player = scoreModel.Get<ParseObject>("user");

                id = player.ObjectId;
                nameLabel.text = player.Get<string>("username");
                
                player.TryGetValue<int>("rankingPoints", out rankingPoints);
                
                // The format adds group separators: 12345 shows as 12,345.
                scoreLabel.text = scoreModel.Get<int>("score").ToString("#,##0");
            }
            else
            {
                id = scoreModel.ObjectId;
                rankingPoints = scoreModel.Get<int>("rankingPoints");

                scoreLabel.text = rankingPoints.ToString("#,##0");
                nameLabel.text = scoreModel.Get<string>("name");
            }
                
            avatarTexture.mainTexture = Ranking.GetRankingForPoints(rankingPoints).Texture;

            // The signed-in player's row gets black text with a white outline; every other row
            // hides its selection background.
            if (id == ScoreManager.Window.ParseUserObject.ObjectId)
            {
                rankLabel.color = nameLabel.color = scoreLabel.color = Color.black;
                rankLabel.effectColor = nameLabel.effectColor = scoreLabel.effectColor = Color.white;
            }
            else
            {
                sprBackgroundSel.gameObject.SetActive(false);
            }
		}

		gridScrScores.GetComponent<UIGrid>().repositionNow = true;
		gridScrScores.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}

	private void UpdateCampaignList()
	{
		List<GameObject> gridChildren = new List<GameObject>() ;
		foreach(Transform child in gridScrCampaigns.transform) 
		{
			gridChildren.Add(child.gameObject);
		}
		gridChildren.ForEach((GameObject child) => { GameObject.DestroyImmediate(child); });
		gridScrCampaigns.GetComponent<UIGrid>().repositionNow = true;

		// Campaigns are ordered by Order, then by Nationality descending, and a synthetic
		// WorldRank entry is put first.
		campaigns = XmlGameEntity.GetAllFromRepository<Campaign>().OrderBy(x => x.Order).ThenByDescending(x => x.Nationality).ToList();
		campaigns.Insert(0, new Campaign(){ Name = "WorldRank", Title =  "World Rankings" });

		Dictionary<string, string> iconsByNat = new Dictionary<string, string>()
		{
			{"GER", "ico_ge"},
			{"USA", "ico_us"},
			{"ENG", "ico_uk"},
		};

        foreach(var campaign in campaigns)
		{
			GameObject newChild = NGUITools.AddChild(gridScrCampaigns.gameObject, PrefabCampaignCell);
            newChild.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			UIWidget widget = newChild.GetComponent<UIWidget>();
			// The cell name is what OnSelectedCampaign reads and what SelectCampaign looks up to
			// set the toggle.
			widget.name = campaign.Name;

			var label = widget.transform.Find("lblTitle").GetComponent<UILabel>();
			label.text = campaign.Title;
			EventDelegate btnDelegate = new EventDelegate(this, "OnSelectedCampaign");
			widget.GetComponent<UIButton>().onClick.Add(btnDelegate);

			var sprNationality = widget.transform.Find("sprNationality").GetComponent<UISprite>();

			if (campaign.Name != "WorldRank")
			{
				// Each real campaign's Nationality must be GER, USA or ENG, or the dictionary
				// lookup throws.
				sprNationality.spriteName = iconsByNat[campaign.Nationality];
			}
			else
			{
				sprNationality.spriteName = "ico_startpos";
			}
		}

		gridScrCampaigns.GetComponent<UIGrid>().repositionNow = true;
		gridScrCampaigns.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}

	public void FetchScores()
	{
        // clear out what was there earlier, cancel earlier fetch progress if there was any
        requestId++;
        // Passing the id just incremented lets this clearing call through the stale-request check.
        UpdateScoreList(null, null, requestId);

        var currentScenarioToggle = UIToggle.GetActiveToggle(2);

        if (currentCampaign == null)
        {
            return;
        }
		
		string key = null;
        int currentPoints = 0;
		if (currentCampaign.Name == "WorldRank") {
            key = "WorldRank";
            currentPoints = CampaignManager.Instance.PlayerRankingPoints;
		} else if ( currentScenarioToggle != null && currentScenarioToggle.name != "scenarioCellAll") {
            // The last character of the toggle name is the scenario number: scenarioCell3 gives 3,
            // so index 2 into ScenarioSrcs.
            int scenarioIndex = int.Parse(currentScenarioToggle.name[currentScenarioToggle.name.Length-1].ToString()) - 1;
			string scenarioSrc = currentCampaign.ScenarioSrcs[scenarioIndex];
            key = scenarioSrc;
            currentPoints = CampaignManager.Instance.GetScenarioPoints(scenarioSrc);
		} else {
			key = currentCampaign.Name;
            currentPoints = CampaignManager.Instance.GetCampaignPoints(currentCampaign);
            // A campaign total of 0 counts as no score and is marked with Int32.MinValue.
            if (currentPoints == 0)
            {
                currentPoints = Int32.MinValue;
            }
		}

        // Without a valid score the cell shows None; outside world rankings no position is
        // requested, so the rank label keeps its placeholder.
        bool validScore = currentPoints != Int32.MinValue;
		var yourScoreCell = FindChild<UIWidget>("yourScoreCell");
		var yourScoreName = yourScoreCell.transform.Find ("lblPlayerName").GetComponent<UILabel>();
		yourScoreName.text = CampaignManager.Instance.PlayerName;
		var yourScoreRank = yourScoreCell.transform.Find ("lblRank").GetComponent<UILabel>();
		yourScoreRank.text = "...";
        var yourScoreScore = yourScoreCell.transform.Find("lblScore").GetComponent<UILabel>();
        yourScoreScore.text = validScore ? currentPoints.ToString() : "None";
        var avatarTexture = yourScoreCell.transform.Find("txtAvatar").GetComponent<UITexture>();
        avatarTexture.mainTexture = CampaignManager.Instance.PlayerRanking.Texture;

        if (currentCampaign.Name != "WorldRank")
        {
            DownloadScores(key);
            if (validScore)
            {
                leaderboardHook.GetCurrentRanking(key, currentPoints);
            }
        }
        else
        {
            Debug.Log("Requested scores for " + key);
            this.DownloadScores(key);
            // World rankings always request the player's position, valid score or not.
            leaderboardHook.GetCurrentRanking(key, currentPoints);
        }
	}

    public void DownloadScores(string leaderboard)
    {
        // The id is captured now so the callback is checked against the fetch that started it, not
        // against later ones.
        int currentRequestId = requestId;
        this.leaderboardHook.GetScores(leaderboard, x => UpdateScoreList(x, leaderboard, currentRequestId));	
    }

	public void Show()
	{
		// Each Show rebuilds the campaign list and resets the hook's ranking.
		Initialize();
		transform.Find("sprBlackener").GetComponent<UISprite>().enabled = true;

		TweenPosition posTween = GetComponent<TweenPosition>();
		// Clearing removes the callback Hide left behind, which would otherwise hide the blackener
		// when this opening tween ends.
		posTween.onFinished.Clear();
		posTween.PlayForward();
	}
	
	public void Hide()
	{
		TweenPosition posTween = GetComponent<TweenPosition>();
		// The blackener stays visible until the closing tween has finished.
		posTween.SetOnFinished(new EventDelegate(delegate() {
			transform.Find("sprBlackener").GetComponent<UISprite>().enabled = false;
		}));

		posTween.PlayReverse();
	}

}
