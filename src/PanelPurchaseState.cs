/*
 * Holds a snapshot of a purchase panel's gold, army and panel recruitment tiles and options,
 * damage markers and selected slot, and formats them into a multi-line debug string.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/*
 * Represents a snapshot of a game's `PanelPurchase` instance.
 */
public struct PanelPurchaseState
{
	public int Gold { get; set; }

	public List<RecruitmentTile> ArmyRecruitmentTiles { get; set; }

	public List<RecruitmentOption> ArmyRecruitmentOptions { get; set; }

	public List<RecruitmentTile> RecruitmentTiles { get; set; }

	public List<RecruitmentOption> RecruitmentOptions { get; set; }

	public List<int[]> DamageMarkers { get; set; }

	public RecruitmentSlot SelectedSlot { get; set; }

    /// <summary>
    /// All four recruitment lists must be non-null here, since calling Select on a null list
    /// throws.
    /// </summary>
    public override string ToString()
    {
        string recTiles = string.Join(",", RecruitmentTiles.Select(x => x.Name).ToArray());
        string recOpts = string.Join(",", RecruitmentOptions.Select(x => x.Name).ToArray());
        string armyRecTiles = string.Join(",", ArmyRecruitmentTiles.Select(x => x.Name).ToArray());
        // Only army options may hold null entries; each one prints as NULL instead of a name.
        string armyRecOpts = string.Join(",", ArmyRecruitmentOptions.Select(x => x != null ? x.Name : "NULL").ToArray());

        string frmt = "[PanelPurchaseStoryBackup: Gold={0}\n ArmyRecruitmentTiles={1}\n ArmyRecruitmentOptions={2}\n RecruitmentTiles={3}\n RecruitmentOptions={4}\n DamageMarkers={5}\n SelectedSlot={6}]";
        return string.Format(frmt, Gold, armyRecTiles, armyRecOpts, recTiles, recOpts, string.Empty, this.SelectedSlot);
    }
}
