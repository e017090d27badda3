using UnityEngine;

/// <summary>
/// Globals shared by the scenes, and the player's options kept in PlayerPrefs.
/// </summary>
public static class Settings
{
	// battle scene
	private static GAME_WORLD gameWorld;

	/// <summary>
	/// Set by GAME_WORLD.Start. The player's rank is noted at the same time, so the end screens can
	/// tell a level-up.
	/// </summary>
	public static GAME_WORLD GAMEWORLD {
		get { return gameWorld; }
		set {
			gameWorld = value;
			if (value != null)
				PLAYER_CURRENT_RANKING = CampaignManager.Instance.PlayerRanking.Rank;
		}
	}

	public static GAME_INTERFACE GLOBAL_CIM_GameArea;

	/// <summary>
	/// Rank of the player when the current battle started.
	/// </summary>
	public static int PLAYER_CURRENT_RANKING;

	public static bool PlayAgaistAI = true;

	// scenario to load in FieldMain
	public static string SCENARIO_CURRENT_NAME;
	public static bool SCENARIO_LOADSAVEDGAME;
	public static bool SCENARIO_LOADFROMUNDO;
	public static Scenario SCENARIO_FROMUNDO;
	public static Unit UnitFromUndo;

	// screen
	public static int ScreenWidth = 1024;
	public static int ScreenHeight = 768;
	public static int ScreenWidthHalf = 512;
	public static int ScreenHeightHalf = 384;
	public static int targetFrameRate = 60;

	// layers and tags
	public static int lmGUI_MAP = 1 << 8;
	public static int lmGUI_MAPBACK = 1 << 9;
	public static int lmGUI_DICE = 1 << 10;
	public static int lmBLASTPATTERN = 1 << 12;
	public static int[] iNLayers2D = new int[] { 5 };
	public static string[] strTags2D = new string[] { "NGUI" };
	public static string[] strTags3D = new string[] { "Unit" };
	/// <summary>
	/// Key of a unit in the 3D hit table, which holds the tags of strTags3D in upper case.
	/// </summary>
	public static string TAG_UNIT = "UNIT";

	// pieces on the board
	public static float units_posy_inf = 1f;
	public static float units_posy_tank = 1.25f;
	public static Vector3 ORDER_SPRITE_BASE_SCALE = new Vector3(3, 3, 1);
	public static Vector3 ORDER_SPRITE_BASE_SCALE_NATIONSYMBOL = new Vector3(2, 2, 1);

	// game switches
	public static float GAME_SETTINGS_BASEDELAYFORNEWTURNANIMATION = 2f;
	public static float GAME_SETTINGS_BASE_SENSITIVITY = 0.5f;
	public static bool GAME_SETTINGS_FIREANIMATIONIMMEDIATE = false;
	public static bool GAME_SETTINGS_SHOWACTIVEUNITSLIST = true;
	public static bool GAME_SETTINGS_SHOWCLINTWINDOW = true;
	public static bool GAME_SETTINGS_STOP_AT_AIFIRE = false;
	/// <summary>
	/// On: the computer's moves follow each other; off: each waits for a click.
	/// </summary>
	public static bool GAME_SETTINGS_STOP_AT_AISUPPLYMOVE = true;
	public static bool GAME_SETTINGS_USEBULLETS = true;

	// PlayerPrefs keys: set once the help window of a mode has been shown
	public static string GAME_SETTINGS_WINHELPPARAM = "WINHELP_STORY";
	public static string GAME_SETTINGS_WINHELPPARAM_CAMP = "WINHELP_CAMPAIGN";
	public static string GAME_SETTINGS_WINHELPPARAM_MP = "WINHELP_MULTIPLAYER";
	public static string GAME_SETTINGS_WINHELPPARAM_SKI = "WINHELP_SKIRMISH";

	// graphics
	public static bool QUALITY_RAIN = true;
	public static bool QUALITY_DUST = true;
	public static bool CANUSE_POINTLIGHTS = true;

	/// <summary>
	/// Rain shows only when the battle's weather has it and the rain option is on.
	/// </summary>
	public static bool isRaining()
	{
		return QUALITY_RAIN && GAMEWORLD.GAME_Model.gameState.isRaining;
	}

	public static void DebugLog(string msg)
	{
		Debug.Log(msg);
	}

	// options kept in PlayerPrefs
	private const string KEY_LANG = "SETTINGS_LANG";
	private const string KEY_MUSIC = "SETTINGS_MUSIC";
	private const string KEY_SOUNDS = "SETTINGS_SOUNDS";
	private const string KEY_DRAGSCROLL = "SETTINGS_DRAGSCROLL";
	private const string KEY_GRAPHICS = "SETTINGS_GRAPHICS";

	/// <summary>
	/// Sound levels run from 0 to MAX_SOUNDS_LEVEL, graphics levels from 0 (FAST) to 4 (FANTASTIC).
	/// </summary>
	public const int MAX_SOUNDS_LEVEL = 19;

	/// <summary>
	/// The column name in the labels file: "English", "German", "French".
	/// </summary>
	public static string GET_LANG()
	{
		return PlayerPrefs.GetString(KEY_LANG, "English");
	}

	public static void SET_LANG(string lang)
	{
		PlayerPrefs.SetString(KEY_LANG, lang);
	}

	public static bool GET_MUSIC_ENABLED()
	{
		return PlayerPrefs.GetInt(KEY_MUSIC, 1) == 1;
	}

	public static void SET_MUSIC_ENABLED(bool enabled)
	{
		PlayerPrefs.SetInt(KEY_MUSIC, enabled ? 1 : 0);
	}

	public static int GET_SOUNDS_LEVEL()
	{
		return PlayerPrefs.GetInt(KEY_SOUNDS, MAX_SOUNDS_LEVEL);
	}

	public static void SET_SOUNDS_LEVEL(int level)
	{
		PlayerPrefs.SetInt(KEY_SOUNDS, level);
	}

	public static bool GET_DRAGSCROLL_ENABLED()
	{
		return PlayerPrefs.GetInt(KEY_DRAGSCROLL, 1) == 1;
	}

	public static void SET_DRAGSCROLL_ENABLED(bool enabled)
	{
		PlayerPrefs.SetInt(KEY_DRAGSCROLL, enabled ? 1 : 0);
	}

	public static int GET_GRAPHICS_LEVEL()
	{
		return PlayerPrefs.GetInt(KEY_GRAPHICS, 2);
	}

	public static void SET_GRAPHICS_LEVEL(int level)
	{
		PlayerPrefs.SetInt(KEY_GRAPHICS, level);
	}
}
