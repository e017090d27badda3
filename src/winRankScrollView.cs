/*
 * Fills a scrolling grid of rank rows from Ranking data and can scroll the player's own row into
 * the center of view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class winRankScrollView : vNguiWindow
{
	public UIGrid grid;
	
	public static string Name = "winRankScrollView";
	private GameObject goCurrentRank;
	private void Start()
	{
		Panel = transform.GetComponent<UIPanel>();
		Show();
	}
	
	public void Show()
	{
		int i = 1;
		// Rows map to ranks in child order: the first child shows rank 1, the second rank 2, and
		// so on.
		foreach ( Transform obj in grid.transform )
		{
			Ranking ranking = Ranking.GetRanking(i);
			
			UILabel lblRank= obj.FindChild("lblRank").GetComponent<UILabel>();
			lblRank.text = ranking.Rank.ToString();
			UITexture texture = obj.FindChild("Texture").GetComponent<UITexture>();
			texture.mainTexture = ranking.Texture;
			UILabel lblName = obj.FindChild("lblName").GetComponent<UILabel>();
			lblName.text = ranking.Name.ToString();
			
			
			// With the player at rank 3, rows 1 and 2 show Unknown with the UNKNOWN image and a
			// white label, row 3 turns yellow and is remembered, and rows 4 onwards get a green
			// rank label.
			if (CampaignManager.Instance.PlayerRanking.Rank == i)
			{
				goCurrentRank = obj.gameObject;
				lblName.color = Color.yellow;
				lblRank.color = Color.yellow;
			}else{
				if (CampaignManager.Instance.PlayerRanking.Rank > i)
				{
					texture.mainTexture = (Texture)Resources.Load("RANKING_IMG/UNKNOWN");
					lblName.text = "Unknown";
					lblRank.color = Color.white;
				}else {
					lblRank.color = new Color(0.0f, 0.7490196f, 0.0f);
				}
			}
			
			i++;
		}
	}
	
	public void GotoCurrentRank()
	{
		// Nothing happens unless Show found a row matching the player's rank.
		if (goCurrentRank != null)
			StartCoroutine(routine_centeritem(goCurrentRank));
	}
	
	private IEnumerator routine_centeritem(GameObject go)
	{
		// Centering runs only after a 1.5 second wait and then the end of a frame.
		yield return new WaitForSeconds(1.5f);
		yield return new WaitForEndOfFrame();
		UICenterOnChild script = grid.GetComponent<UICenterOnChild>();
		script.CenterOn(go.transform);
		
	}
	
	public override void Button_Click()
	{
		
	}
	
	public void Close()
	{
		
	}
	
	public override string GetType()
	{
		return "winRankScrollView";
	}
	
}
