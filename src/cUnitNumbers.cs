/*
 * Builds a per-unit counter image at runtime and shows it on the unit's "go_firemodsNew" child.
 * AssignNumbersAndName copies a base texture chosen by side, unit type and hit state, then stamps
 * digit glyphs from the shared number sheets at fixed pixel offsets. It wraps the result in a
 * sprite and sets the unit's name label. DrawDynamicArmor builds a separate armor sprite that adds
 * a bonus to the defense value. The textures and tables come from static fields of
 * cUnitNumbersMain, so that constructor must have run before any instance is created.
 */
using UnityEngine;
using System.IO;

public class cUnitNumbers {
    private cGameUnit Unit;
    public GameObject goFireMods;
    public GameObject mainTexture;
    public GameObject armortexture;


    public cUnitNumbers(cGameUnit u) {
        Unit = u;
        AssignNumbersAndName();
    }

    /// <summary>
    /// The base texture is chosen in this order: a unit with no valid weapon gets the ambush base;
    /// a non-infantry unit gets the LV base; infantry gets the second base if the current side is
    /// hit, and the first otherwise. Only ALLIES and GERMAN are handled; any other side leaves
    /// baseTexture null, and the width read below throws.
    /// </summary>
    public void AssignNumbersAndName() {
        bool isEnemy = true;
        bool canRevealAmbush = true;
        if (Unit.unit.PlayerSide == Settings.GAMEWORLD.GAME_Model.gameState.OwnSide)
            isEnemy = false;
        Texture2D baseTexture = null;
        if (Unit.unit.PlayerSide == PlayerSide.ALLIES) {
            if (!Unit.HasAtLeasetOneValidWeapon())
                baseTexture = cUnitNumbersMain.BaseFireMods3Ambush;
            else {
                if (Unit.unit.UnitType != UnitType.INFANTRY)
                    baseTexture = cUnitNumbersMain.BaseFireMods1Life_LV_US;
                else {
                    if (Unit.unit.CurrentSide.Hit == true) {
                        baseTexture = cUnitNumbersMain.BaseFireMods2Life_US;
                    } else {
                        baseTexture = cUnitNumbersMain.BaseFireMods1Life_US;
                    }
                }
            }
        } else if (Unit.unit.PlayerSide == PlayerSide.GERMAN) {
            if (!Unit.HasAtLeasetOneValidWeapon())
                baseTexture = cUnitNumbersMain.BaseFireMods3Ambush;
            else {
                if (Unit.unit.UnitType != UnitType.INFANTRY)
                    baseTexture = cUnitNumbersMain.BaseFireMods1Life_LV_GER;
                else {
                    if (Unit.unit.CurrentSide.Hit == true) {
                        baseTexture = cUnitNumbersMain.BaseFireMods2Life_GER;
                    } else {
                        baseTexture = cUnitNumbersMain.BaseFireMods1Life_GER;
                    }
                }
            }
        }

        // The shared static base is copied into a new texture, so stamping digits never changes a
        // texture that other units reuse. GetPixels32 and GetPixel require the source textures to
        // be readable.
        Texture2D texNew = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.RGBA32, false);
        Color32[] pixelsMOD = baseTexture.GetPixels32();
        texNew.SetPixels32(pixelsMOD);
        texNew.Apply();

        // The value picks a cell in a sheet of 64-pixel squares. For example, a movement of 3
        // gives numCoords[3] = (2, 3), so the glyph is read from pixels 128 to 191 across and 192
        // to 255 up. A value above 10 is outside numCoords and throws.
        int idxMove = Unit.unit.CurrentSide.Movements;
        int ixSprite = (int)cUnitNumbersMain.numCoords[idxMove].x * 64;
        int iySprite = (int)cUnitNumbersMain.numCoords[idxMove].y * 64;

        for (int ix = 0; ix < 64; ix++) {
            for (int iy = 0; iy < 64; iy++) {
                Color c = cUnitNumbersMain.NumbersNormal.GetPixel(ix + ixSprite, iySprite + iy);
                // Only nearly opaque glyph pixels are copied, so the base texture shows through
                // around each digit.
                if (c.a > 0.9f) {
                    MySetPixel(ref texNew, ix, iy, c, cUnitNumbersMain.vMOVE, isEnemy);
                }
            }
        }


        // canRevealAmbush is always true, so this is true only when Ambush has a value and that
        // value is true.
        bool isAmbush = Unit.unit.CurrentSide.Ambush.HasValue && Unit.unit.CurrentSide.Ambush.Value == canRevealAmbush;

        // For a unit in ambush, or one with no usable weapons, only the movement number is drawn,
        // and the attack and defense values are skipped.
        if (!isAmbush && Unit.unit.UsableWeapons.Count > 0) {
            // The values are boxed. A null value draws the glyph at index 10, and any other value
            // must be a boxed int, or the cast throws InvalidCastException.
            object val = Unit.unit.UsableWeapons[0].AttackValues[0];
            if (val == null)
                idxMove = 10;
            else
                idxMove = (int)val;

            ixSprite = (int)cUnitNumbersMain.numCoords[idxMove].x * 64;
            iySprite = (int)cUnitNumbersMain.numCoords[idxMove].y * 64;
            for (int ix = 0; ix < 64; ix++) {
                for (int iy = 0; iy < 64; iy++) {
                    Color c = cUnitNumbersMain.NumbersSmall.GetPixel(ix + ixSprite, iySprite + iy);
                    if (c.a > 0.9f) {
                        MySetPixel(ref texNew, ix, iy, c, cUnitNumbersMain.vFIRE1, isEnemy);
                    }
                }
            }

            val = Unit.unit.UsableWeapons[0].AttackValues[1];
            if (val == null)
                idxMove = 10;
            else
                idxMove = (int)val;

            ixSprite = (int)cUnitNumbersMain.numCoords[idxMove].x * 64;
            iySprite = (int)cUnitNumbersMain.numCoords[idxMove].y * 64;
            for (int ix = 0; ix < 64; ix++) {
                for (int iy = 0; iy < 64; iy++) {
                    Color c = cUnitNumbersMain.NumbersSmall.GetPixel(ix + ixSprite, iySprite + iy);
                    if (c.a > 0.9f) {
                        MySetPixel(ref texNew, ix, iy, c, cUnitNumbersMain.vFIRE2, isEnemy);
                    }
                }
            }

            val = Unit.unit.UsableWeapons[0].AttackValues[2];
            if (val == null)
                idxMove = 10;
            else
                idxMove = (int)val;

            ixSprite = (int)cUnitNumbersMain.numCoords[idxMove].x * 64;
            iySprite = (int)cUnitNumbersMain.numCoords[idxMove].y * 64;
            for (int ix = 0; ix < 64; ix++) {
                for (int iy = 0; iy < 64; iy++) {
                    Color c = cUnitNumbersMain.NumbersSmall.GetPixel(ix + ixSprite, iySprite + iy);
                    if (c.a > 0.9f) {
                        MySetPixel(ref texNew, ix, iy, c, cUnitNumbersMain.vFIRE3, isEnemy);
                    }
                }
            }


            // The defense value uses the normal-size sheet, like movement. The three attack values
            // use the small sheet.
            val = Unit.unit.CurrentSide.DefenseValues[0];
            if (val == null)
                idxMove = 10;
            else
                idxMove = (int)val;
            ixSprite = (int)cUnitNumbersMain.numCoords[idxMove].x * 64;
            iySprite = (int)cUnitNumbersMain.numCoords[idxMove].y * 64;
            for (int ix = 0; ix < 64; ix++) {
                for (int iy = 0; iy < 64; iy++) {
                    Color c = cUnitNumbersMain.NumbersNormal.GetPixel(ix + ixSprite, iySprite + iy);
                    if (c.a > 0.9f) {
                        MySetPixel(ref texNew, ix, iy, c, cUnitNumbersMain.vARMOR, isEnemy);
                    }
                }
            }

        }
        // SetPixel changes only the CPU copy, so this single Apply uploads all the stamped digits
        // to the GPU at once.
        texNew.Apply();

        // This and the other FindChild lookups throw if the named child is missing, because
        // .gameObject is read from a null result.
        goFireMods = Unit.DraggableObject.transform.FindChild("go_firemodsNew").gameObject;
        goFireMods.SetActive(true);

        mainTexture = goFireMods.transform.FindChild("MainTexture").gameObject;
        mainTexture.SetActive(true);
        SpriteRenderer sr1 = mainTexture.GetComponent<SpriteRenderer>();
        Bounds bounds = sr1.bounds;

        // The pivot (0, 0) anchors the sprite at its bottom-left corner, and 100 texture pixels
        // make one world unit.
        sr1.sprite = Sprite.Create(texNew, new Rect(0, 0, texNew.width, texNew.height), new Vector2(0.0f, 0.0f), 100.0f, 0, SpriteMeshType.Tight);

        mainTexture.transform.localPosition = new Vector3(-15.8f, 0.1f, -2.4f);


        // The name label is set only for infantry and jeeps. The two colors are RGB components
        // scaled from 0–255 to 0–1: a green tint for ALLIES and a blue-grey tint otherwise.
        if (Unit.unit.UnitType == UnitType.INFANTRY) {

            GameObject goPanel = Unit.gameObject.transform.FindChild("Panel_unitname").gameObject;
            UILabel labo = goPanel.GetComponentInChildren<UILabel>();
            labo.text = this.Unit.unit.Descr;
            if (this.Unit.unit.PlayerSide == PlayerSide.ALLIES)
                labo.color = new Color(185f / 255f, 208f / 255f, 153f / 255f);
            else
                labo.color = new Color(180f / 255f, 193f / 255f, 205f / 255f);

        } else if (Unit.unit.isJeep) {
            GameObject goPanel = Unit.gameObject.transform.FindChild("Panel_unitname").gameObject;
            if (goPanel != null) {
                UILabel labo = goPanel.GetComponentInChildren<UILabel>();
                if (labo != null) {
                    labo.text = this.Unit.unit.Descr;
                    if (this.Unit.unit.PlayerSide == PlayerSide.ALLIES)
                        labo.color = new Color(185f / 255f, 208f / 255f, 153f / 255f);
                    else
                        labo.color = new Color(180f / 255f, 193f / 255f, 205f / 255f);
                }
            }


        }
        // Stored here so DrawDynamicArmor can reuse it; that method needs this call to have run
        // first.
        armortexture = goFireMods.transform.FindChild("Armor").gameObject;

        // The counter is built fully before this check, so a unit in ambush gets a ready texture
        // that stays hidden until goFireMods is enabled.
        if (Unit.isInAmbush()) {
            goFireMods.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Moves the glyph pixel by the field offset; for example, with vMOVE = (18, 24), the glyph
    /// pixel (0, 0) lands at (18, 24).
    /// </summary>
    private void MySetPixel(ref Texture2D texNew, int i, int j, Color c, Vector2 v, bool isEnemy) {
        texNew.SetPixel(i + (int)v.x, j + (int)v.y, c);
    }

    /// <summary>
    /// Does nothing for non-infantry units or for a bonus of zero or less. Any side other than
    /// ALLIES uses the German base texture.
    /// </summary>
    public void DrawDynamicArmor(int bonus) {
        if (Unit.unit.UnitType == UnitType.INFANTRY && bonus > 0) {
            Texture2D BaseTexture = null;
            if (Unit.unit.PlayerSide == PlayerSide.ALLIES) {
                BaseTexture = cUnitNumbersMain.BaseDynamicArmor_US;
            } else {
                BaseTexture = cUnitNumbersMain.BaseDynamicArmor_GER;
            }

            Texture2D texNew = new Texture2D(BaseTexture.width, BaseTexture.height, TextureFormat.RGBA32, false);
            Color32[] pixelsMOD = BaseTexture.GetPixels32();
            texNew.SetPixels32(pixelsMOD);
            texNew.Apply();

            object val = Unit.unit.CurrentSide.DefenseValues[0];
            int idxMove = 0;
            // The bonus is added to the defense value before the lookup. For example, a defense of
            // 2 with a bonus of 1 gives numCoords[3] = (2, 3). A sum above 10 is outside numCoords
            // and throws.
            if (val == null)
                idxMove = 10;
            else
                idxMove = (int)val + bonus;
            int ixSprite = (int)cUnitNumbersMain.numCoords[idxMove].x * 64;
            int iySprite = (int)cUnitNumbersMain.numCoords[idxMove].y * 64;
            for (int ix = 0; ix < 64; ix++) {
                for (int iy = 0; iy < 64; iy++) {
                    Color c = cUnitNumbersMain.NumbersNormalGreen.GetPixel(ix + ixSprite, iySprite + iy);
                    if (c.a > 0.9f) {
                        // Unlike the main counter, the glyph is written with no offset, at the
                        // bottom-left of the armor texture.
                        texNew.SetPixel(ix, iy, c);
                    }
                }
            }

            texNew.Apply();
            SpriteRenderer sr1 = armortexture.GetComponent<SpriteRenderer>();
            Bounds bounds = sr1.bounds;

            sr1.sprite = Sprite.Create(texNew, new Rect(0, 0, texNew.width, texNew.height), new Vector2(0.0f, 0.0f), 100.0f, 0, SpriteMeshType.Tight);
            armortexture.transform.localPosition = new Vector3(-9.41f, 0.1f, -2.29f);
        }

    }
}
