/*
 * Loads the shared textures used to draw unit counters into static fields and fills the table of
 * digit cells. cUnitNumbers reads all of these statics, so this constructor must run before any
 * counter is built. Running it again reloads every texture and refills the same table.
 */
using UnityEngine;

public class cUnitNumbersMain {
    /// <summary>
    /// Every texture is loaded from the "GAME_TEXTURES/" folder under its fixed name.
    /// </summary>
    public cUnitNumbersMain() {
        BaseFireMods1Life_LV_GER = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "BASE_FIRE_MODS1_LV_GER");
        BaseFireMods1Life_LV_US = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "BASE_FIRE_MODS1_LV_US");
        BaseFireMods1Life_GER = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "BASE_FIRE_MODS1_GER");
        BaseFireMods2Life_GER = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "BASE_FIRE_MODS2_GER");
        BaseFireMods1Life_US = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "BASE_FIRE_MODS1_US");
        BaseFireMods2Life_US = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "BASE_FIRE_MODS2_US");
        BaseFireMods3Ambush = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "BASE_FIRE_MODS_AMBUSH");
        NumbersSmall = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "NUMBERS_SMALLER_RENDERED");
        NumbersNormal = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "NUMBERS_NORMAL_RENDERED");
        NumbersNormalGreen = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "NUMBERS_NORMAL_RENDERED_GREEN");
        BaseDynamicArmor_US = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "FIREMOD_ARMOR_SPRITE_US");
        BaseDynamicArmor_GER = Utilities.ResourceLoader.GetTexture2D("GAME_TEXTURES/" + "FIREMOD_ARMOR_SPRITE_GER");
        // Entry k gives the column and row of a 64-pixel cell in a number sheet, and a counter
        // value k selects entry k. Index 10 is the cell drawn when a value is null.
        numCoords[0] = new Vector2(1, 1);
        numCoords[1] = new Vector2(0, 3);
        numCoords[2] = new Vector2(1, 3);
        numCoords[3] = new Vector2(2, 3);
        numCoords[4] = new Vector2(3, 3);
        numCoords[5] = new Vector2(0, 2);
        numCoords[6] = new Vector2(1, 2);
        numCoords[7] = new Vector2(2, 2);
        numCoords[8] = new Vector2(3, 2);
        numCoords[9] = new Vector2(0, 1);
        numCoords[10] = new Vector2(2, 1);
    }

    /// <summary>
    /// These are number sheets laid out as grids of 64-pixel cells that numCoords indexes into.
    /// </summary>
    public static Texture2D NumbersSmall = null;
    public static Texture2D NumbersNormal = null;
    public static Texture2D NumbersNormalGreen = null;

    /// <summary>
    /// These are base images that AssignNumbersAndName and DrawDynamicArmor copy before stamping
    /// digits onto them.
    /// </summary>
    public static Texture2D BaseFireMods1Life_GER = null;
    public static Texture2D BaseFireMods2Life_GER = null;
    public static Texture2D BaseFireMods1Life_LV_GER = null;
    public static Texture2D BaseFireMods1Life_US = null;
    public static Texture2D BaseFireMods1Life_LV_US = null;
    public static Texture2D BaseFireMods2Life_US = null;
    public static Texture2D BaseFireMods3Ambush = null;
    public static Texture2D BaseDynamicArmor_US = null;
    public static Texture2D BaseDynamicArmor_GER = null;

    /// <summary>
    /// These are pixel offsets in the counter texture where each 64-by-64 glyph is stamped,
    /// measured from the bottom-left corner.
    /// </summary>
    public static Vector2 vMOVE = new Vector2(18, 24);
    public static Vector2 vFIRE1 = new Vector2(102, 10);
    public static Vector2 vFIRE2 = new Vector2(156, 52);
    public static Vector2 vFIRE3 = new Vector2(208, 10);
    public static Vector2 vARMOR = new Vector2(154, 2);

    /// <summary>
    /// Holds 11 entries, so counter values from 0 to 10 are the only valid indices.
    /// </summary>
    public static Vector2[] numCoords = new Vector2[11];
}
