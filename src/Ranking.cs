/*
 * Ranking tiers read from RANKING entries, each with a point threshold and an image. All tiers are
 * loaded once into a static list sorted by ascending Points, which both lookups index into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Ranking : XmlGameEntity
{
	[XmlGameProperty]
	public int Rank { get; set; }

	[XmlGameProperty]
	public long Points { get; set; }

	[XmlGameProperty]
	public string Image { get; set; }

	[XmlGameProperty]
	public Texture Texture
	{
		get
		{
			if (this.texture == null)
			{
				this.texture = Resources.Load<Texture>("RANKING_IMG/" + this.Image);
			}

			return this.texture;
		}
	}

	Texture texture;

	static List<Ranking> rankings;
	public static List<Ranking> Rankings
	{
		get
		{
			if (rankings == null)
			{
				rankings = XmlGameEntity.GetAllFromRepository<Ranking>().ToList();
				rankings.Sort((x, y) => x.Points.CompareTo(y.Points));
			}
			return rankings;
		}
	}

	public static Ranking GetRankingForPoints(int points)
	{
		foreach (Ranking rank in Rankings)
		{
			// Returns the first tier whose threshold exceeds points: with thresholds 0, 100, 500,
			// 50 points gives the 100 tier; totals at or above the top threshold get the last
			// tier.
			if (points < rank.Points)
			{
				return rank;
			}
		}

		return rankings.Last();
	}

	public static Ranking GetRanking(int rank)
	{
		// Rank 1 is the highest tier: with 3 tiers, rank 1 is index 2 and rank 3 is index 0.
		return Rankings[Rankings.Count - rank];
	}

	/// <summary>
	/// The XML child tags that BaseGameEntity understands. We override this because we don't currently support PlayerActions
	/// </summary>
	/// <value>The xml child tags.</value>
	static HashSet<string> xmlChildTags = new HashSet<string>()
	{
	};

	public override HashSet<string> XmlChildTags
	{
		get
		{
			return xmlChildTags;
		}
	}

	public override string XmlTag
	{
		get
		{
			return "RANKING";
		}
	}
}
