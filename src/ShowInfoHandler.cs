using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the additional item or wall info when hovering with the mouse over an item or a wall segment.
/// </summary>
public class ShowInfoHandler : MonoBehaviour {
    /// <summary>
    /// The text label for the item's name.
    /// </summary>
    public UILabel nameLab;

    /// <summary>
    /// The text label for the unit's info.
    /// </summary>
    public UILabel infoLab;

    /// <summary>
    /// The text label for the skill's title (the "Skills:" text).
    /// </summary>
    public UILabel skillLab;

    /// <summary>
    /// The image for an item's sprite.
    /// </summary>
    public UISprite itemX;

    /// <summary>
    /// The front image for a unit's sprite.
    /// </summary>
    public UISprite itemFront;

    /// <summary>
    /// The back image for a unit's sprite.
    /// </summary>
    public UISprite itemBack;

    /// <summary>
    /// The game object containing an item's info, such as its name, its sprite, and additional information.
    /// </summary>
    public GameObject itemInfo;

    /// <summary>
    /// The list of skills for an item.
    /// </summary>
    public UIGrid skillList;

    /// <summary>
    /// Limit X size for an item or unit's sprite in the additional information window.
    /// </summary>
    public float limitXSize;

    /// <summary>
    /// Limit Y size for an item or unit's sprite in the additional information window.
    /// </summary>
    public float limitYSize;

    /// <summary>
    /// A test glow to high-light an item or unit's sprite.
    /// </summary>
    public GameObject glow;
    
    /// <summary>
    /// The temporary glow for the front of a unit.
    /// </summary>
    private GameObject tempGlow1;

    /// <summary>
    /// The temporary glow for the back of a unit.
    /// </summary>
    private GameObject tempGlow2;

    /// <summary>
    /// A general temporary glow.
    /// </summary>
    private GameObject tempGlow;

    /// <summary>
    /// Sets the texts to the item's name and info label.
    /// </summary>
    /// <param name="n">The item's name.</param>
    /// <param name="i">The item's info.</param>
    public void SetInfos(string n, string i) {
        this.nameLab.text = n;
        this.infoLab.text = i;
    }

    /// <summary>
    /// Sets all fields with the corresponding values of the item or unit selected.
    /// </summary>
    /// <param name="name">The item or unit's name.</param>
    /// <param name="nameBack">The item or unit's name for its back sprite.</param>
    /// <param name="at">The item or unit's atlas.</param>
    /// <param name="unitName">The item or unit's name.</param>
    /// <param name="info">The item or unit's additional information.</param>
    /// <param name="skills">The item or unit's skill list.</param>
    public void SetItemSprite(String name, String nameBack, String at, String unitName, String info, List<String[]> skills) {

        foreach(Transform child in skillList.transform) {
            GameObject.Destroy(child.gameObject);
        }
        skillList.transform.DetachChildren();
        nameLab.text = unitName;
        infoLab.text = info;

        itemX.enabled = true;
        // Enum.Parse is case-sensitive and throws ArgumentException if the atlas string is not an
        // AtlasEnum member name.
        itemX.atlas = InfoUnitsPanelHandler.instance.GetAtlas((AtlasEnum)System.Enum.Parse(typeof(AtlasEnum), at));
        itemX.spriteName = name;
        itemX.MakePixelPerfect();

        MonoBehaviour.print("HERE !");
        // A non-empty back name selects the two-sided display: front and back sprites are shown
        // and the single sprite is hidden. An empty string takes the single-sprite path.
        if (nameBack.Length > 0) {
            MonoBehaviour.print("HERE 2");
            itemFront.enabled = true;
            itemBack.enabled = true;
            itemX.enabled = false;

            itemFront.atlas = InfoUnitsPanelHandler.instance.GetAtlas((AtlasEnum)System.Enum.Parse(typeof(AtlasEnum), at));
            // The back atlas is looked up by appending "_BACK" to the front atlas name, so every
            // two-sided atlas needs a matching "<name>_BACK" enum member.
            itemBack.atlas = InfoUnitsPanelHandler.instance.GetAtlas((AtlasEnum)System.Enum.Parse(typeof(AtlasEnum), at + "_BACK"));
            itemFront.spriteName = name;
            itemFront.MakePixelPerfect();
            itemBack.spriteName = nameBack;
            itemBack.MakePixelPerfect();
            
            //limit check
            if(limitYSize!=0 && itemFront.localSize.y > limitYSize && itemFront.localSize.y >= itemFront.localSize.x) {
                float factor = limitYSize / itemFront.localSize.y;
                float temp = factor;
                itemFront.transform.localScale = new Vector3(temp, factor, 1f);
            } else if(limitXSize != 0 && itemFront.localSize.x > limitXSize && itemFront.localSize.x > itemFront.localSize.y) {
                float factor = limitXSize / itemFront.localSize.x;
                float temp = factor;
                itemFront.transform.localScale = new Vector3(factor, temp, 1f);
            }

            if(limitYSize != 0 && itemBack.localSize.y > limitYSize && itemBack.localSize.y >= itemBack.localSize.x) {
                float factor = limitYSize / itemBack.localSize.y;
                float temp = factor;
                itemBack.transform.localScale = new Vector3(temp, factor, 1f);
            } else if(limitXSize != 0 && itemBack.localSize.x > limitXSize && itemBack.localSize.x > itemBack.localSize.y) {
                float factor = limitXSize / itemBack.localSize.x;
                float temp = factor;
                itemBack.transform.localScale = new Vector3(factor, temp, 1f);
            }
            
            //glow effect
            if(tempGlow != null) {
                tempGlow.SetActive(false);
            }
            // The front and back glows are created once and then only re-enabled. Anchoring them
            // to the sprites with a 15 px margin lets them follow each sprite's size, and depth 11
            // sets their draw order.
            if(tempGlow1 == null) {
                //GLOW FRONT
                tempGlow1 = (GameObject)Instantiate(glow, transform.position, Quaternion.identity);
                tempGlow1.transform.parent = itemFront.transform.parent;
                UISprite temp = tempGlow1.GetComponent<UISprite>();
                temp.SetAnchor(itemFront.transform);
                temp.transform.localScale = new Vector3(1f, 1f, 1f);
                temp.depth = 11;
                temp.leftAnchor.absolute = -15;
                temp.rightAnchor.absolute = 15;
                temp.topAnchor.absolute = 15;
                temp.bottomAnchor.absolute = -15;

                //GLOW BACK
                tempGlow2 = (GameObject)Instantiate(glow, transform.position, Quaternion.identity);
                tempGlow2.transform.parent = itemBack.transform.parent;
                temp = tempGlow2.GetComponent<UISprite>();
                temp.SetAnchor(itemBack.transform);
                temp.transform.localScale = new Vector3(1f, 1f, 1f);
                temp.depth = 11;
                temp.leftAnchor.absolute = -15;
                temp.rightAnchor.absolute = 15;
                temp.topAnchor.absolute = 15;
                temp.bottomAnchor.absolute = -15;
            } else {
                tempGlow1.SetActive(true);
                tempGlow2.SetActive(true);
            }
        }
        else
        {
            MonoBehaviour.print("HERE 3");
            itemFront.enabled = false;
            itemBack.enabled = false;
            itemX.enabled = true;
            // A sprite taller than 360 is turned -90° about Z. localSize reports the unrotated
            // size, so the checks below still see the original width and height.
            if(itemX.localSize.y> 360) { //greater height, rotate by 90 degrees
                itemX.transform.rotation = Quaternion.Euler(0, 0, -90);
            }   else {
                itemX.transform.rotation = Quaternion.Euler(0, 0, 0);
            }
                
            //limit check for wall panel
            if (limitXSize!=0 && itemX.localSize.x > limitXSize) {
                float factor = limitXSize / itemX.localSize.x;
                float temp = factor;
                itemX.transform.localScale = new Vector3(factor, temp, 1f);
            }

            //glow effect
            if(tempGlow1!=null) {
                tempGlow1.SetActive(false);
                tempGlow2.SetActive(false);
            }
            if(tempGlow == null) {
                tempGlow = (GameObject)Instantiate(glow, transform.position, Quaternion.identity);
                tempGlow.transform.parent = itemBack.transform.parent;
                MonoBehaviour.print("SPRITE SIZE1  " + itemFront.localSize + " UUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUU");
                MonoBehaviour.print("SPRITE SIZE2  " + itemX.localSize.x + " " + itemX.localSize.y + "UUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUUU");
                MonoBehaviour.print("LOCAL POS " + itemX.transform.localPosition);
                UISprite temp = tempGlow.GetComponent<UISprite>();
                temp.transform.localScale = new Vector3(1f, 1f, 1f);
                temp.depth = 11;
                // SetDimensions takes width then height, so the glow's width comes from the
                // sprite's height and its height from the width, each plus 30 (15 per side). For
                // example, a 100×400 sprite gives a 430×130 glow, matching the sprite after its
                // 90° turn.
                temp.SetDimensions(Mathf.RoundToInt(itemX.localSize.y)+30, Mathf.RoundToInt(itemX.localSize.x) + 30);
                temp.transform.localPosition = itemX.transform.localPosition;
            }
            else {
                tempGlow.SetActive(true);
                UISprite temp = tempGlow.GetComponent<UISprite>();
                temp.transform.localPosition = itemX.transform.localPosition;
                temp.transform.localScale = new Vector3(1f, 1f, 1f);
                temp.depth = 11;
                temp.SetDimensions(Mathf.RoundToInt(itemX.localSize.y) + 30, Mathf.RoundToInt(itemX.localSize.x) + 30);
            }
            
        }

        //skill items
        foreach (String[] skill in skills) {
            GameObject gO = (GameObject)Instantiate(itemInfo, transform.position, Quaternion.identity);
            gO.transform.parent = skillList.transform;
            gO.transform.localScale = new Vector3(1f, 1f, 1f);
            InfoItem infoItem = gO.GetComponent<InfoItem>();
            infoItem.SetSkillItem(skill[0], skill[1]);
        }
        // Lays out the newly added skill rows in the grid.
        skillList.Reposition();
    }
}
