/*
 * Holds the skirmish menu's settings per map width and the saved skirmish progress. Best scores
 * live in one nullable int array of nMapsPerWidth * nWidths entries, indexed by width *
 * nMapsPerWidth + map and serialized to a PlayerPrefs string. The getters rebuild that array on
 * each read, and SetSkirmishWin writes the whole array back. Unlock, completion and ranking checks
 * all derive from which entries are non-null. The static LastTurn, PointsGroup, VictoryPoints and
 * selection indices carry the menu's choices into game setup.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using LinqTools;

/// <summary>
/// Skirmish menu: selection of the map, the side and the armies before starting a battle.
/// </summary>
public partial class PanelQuickMenu : MonoBehaviour
{
    public Color GermanColor;
    public Color UsColor;

    public static int PointsForSideObjective = 150;

    public static int[] PointsForCompleted = new int[] { 5000, 8000, 10000 };

    public static int nMapsPerWidth = 4;
    public static int nWidths = 3;

    /// <summary>
    /// There is one entry per map width set; its index is the width index used by every per-width
    /// array and by the MapContainer buttons.
    /// </summary>
    public Vector2[] mapDimensions = new Vector2[]{
		new Vector2(1, 2),
		new Vector2(2, 2),
		new Vector2(3, 2)
	};

    /// <summary>
    /// These are key names passed to Input.GetKey; each key's position in the array is the
    /// direction number that GoToDirection takes.
    /// </summary>
    private string[] directions = new string[] {
                                    "up", "right", "down", "left"
    };

    private int currentMapButton = -1;
    private int currentSideButton = -1;
    private int currentMapSelectedIndex = -1;

    /// <summary>
    /// Holds one army index per side, indexed by the side number from CurrentSide.
    /// </summary>
    private int[] currentArmyIndex = { -1, -1 };

    public bool useEnglishTimeFormat = false;

    private List<XmlNode>[] XmlNodesForWidth;
    private Map[] MapsForWidth;

    public MapPreviewer mapPreviewer;

    public GameObject mapPreviewerContainer;
    public GameObject mapPreviewerPrefab;

    float lastChange;

    Vector2 scrollDirection = Vector2.zero;

    UILabel lblMapTitle;

    /// <summary>
    /// Contains the best score of each map, null when the map has not been won yet.
    /// </summary>
    public static int?[] SkirmishWins
    {
        get
        {
            string wins = SkirmishWinsString;
            if (string.IsNullOrEmpty(wins))
                return new int?[nMapsPerWidth * nWidths];
            return XmlGameEntity.GetXmlAttribute(wins, null, typeof(int?[]), null) as int?[];
        }
        set
        {
            SkirmishWinsString = XmlGameEntity.GetXmlRepresentation(value);
        }
    }

    /// <summary>
    /// One array for the score of each map
    /// </summary>
    public static string SkirmishWinsString
    {
        get
        {
            return PlayerPrefs.GetString("SkirmishWins", null);
        }
        set
        {
            PlayerPrefs.SetString("SkirmishWins", value);
        }
    }
    public static int? GetSkirmishWinCountForWidth(int nWidth)
    {
        int result = 0;
        for (int nMap = 0; nMap < nMapsPerWidth; nMap++)
        {
            if (GetSkirmishWin(nMap, nWidth) != null)
                result ++;
        }
        return result;
    }
    public static int? GetSkirmishWin(int nMap, int nWidth)
    {
        // Width 1, map 2 maps to entry 4 * 1 + 2 = 6.
        return SkirmishWins[nMapsPerWidth * nWidth + nMap];
    }
    public static int? SetSkirmishWin(int nMap, int nWidth, int value)
    {
        // The array is read, one entry is changed and the whole array is stored again, because the
        // property returns a freshly parsed array on each read.
        int?[] thisSkirmishWins = SkirmishWins;
        thisSkirmishWins[nMapsPerWidth * nWidth + nMap] = value;
        SkirmishWins = thisSkirmishWins;
        return value;
    }
    public static bool IsUnlocked(int nWidth)
    {
        int?[] thisSkirmishWins = SkirmishWins;
        // A width is unlocked when every map of all smaller widths has a score. Width 0 has no
        // earlier maps, so the loop does nothing and width 0 is always unlocked.
        for (int n = 0; n < nWidth * nMapsPerWidth; n++)
        {
            if (thisSkirmishWins[n] == null)
            {
                return false;
            }
        }
        return true;
    }
    public static bool IsCompleted(int width)
    {
        for (int nMap = 0; nMap < nMapsPerWidth; nMap++)
        {
            if (GetSkirmishWin(nMap, width) == null)
                return false;
        }
        return true;
    }
    public static int GetSkirmishRankingPoints()
    {
        int rankingPoints = 0;
        // Only an unbroken run of completed widths starting from the first counts. Widths 0 and 1
        // complete with 2 not gives 5000 + 8000 = 13000, while an incomplete width 0 gives 0
        // whatever follows.
        for (int w = 0; w < nWidths; w++)
        {
            if (IsCompleted(w))
            {
                rankingPoints += PointsForCompleted[w];
            }
            else
            {
                break;
            }
        }
        return rankingPoints;
    }
    public static int GetSkirmishWinSum()
    {
        int sum = 0;
        foreach (var w in SkirmishWins)
        {
            if (w != null)
            {
                sum += w.Value;
            }
        }
        return sum;
    }

    public int TimeOfDay
    {
        get
        {
            // The slider's 0..1 value is scaled to 0..11, shifted down by 2 and wrapped into
            // 0..11: value 0 gives -2, then 10. The setter inverts this, so 10 becomes (24 % 12) /
            // 11 = 0.
            int result = (int)(GameObject.Find("hourSlider").GetComponent<UISlider>().value * 11) - 2;
            result = (12 + result) % 12;
            return result;
        }
        set
        {
            GameObject.Find("hourSlider").GetComponent<UISlider>().value = ((12 + value + 2) % 12) / 11f;
        }
    }

    public static bool hasLoadedMaps = true;

    public GameObject prefab;
    private int nFrame = 0;
    public List<GameObject> cubes;

    /// <summary>
    /// Indexed by width: the purchase gold, victory points and last turn for each map size.
    /// </summary>
    public static int[] ArmyPointsForMapWidth = { 180, 290, 400 };

    public static int[] VictoryPointsForMapWidth = { 1000, 2000, 3000 };

    public static int[] TurnsForMapWidth = { 4, 6, 8 };

    public static int PointsGroup;

    public static int VictoryPoints;

    public static int LastTurn;

    public GameObject winHelp;
    private void OpenWinHelp()
    {
        // The help is shown only once, because the key's presence marks that it was already
        // opened.
        var hasShownHelp = PlayerPrefs.HasKey(Settings.GAME_SETTINGS_WINHELPPARAM_SKI.ToString());
        if (!hasShownHelp)
        {
            winHelp.gameObject.SetActive(true);
            PlayerPrefs.SetString(Settings.GAME_SETTINGS_WINHELPPARAM_SKI.ToString(), "OK");
        }
    }

    public static Scenario Scenario { get; set; }

    public static int MapIndex = 0;

    public static int WidthIndex = 0;

    public static int SideIndex = 0;

    static public int MAX_ITEMS_COUNT = 3;
    static public int MIN_ITEMS_DROP_Y = 3;
    static public int MAX_ITEMS_DROP_Y = 6;
    static public float REX_PROBABILITY = 0.2f;

    public static bool IsBlocked = false;
};
