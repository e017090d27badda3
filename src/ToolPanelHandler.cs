using System;
using UnityEngine;

/// <summary>
/// Shows options for selected maps, items and walls in the option menu scale.
/// </summary>
public class ToolPanelHandler : MonoBehaviour {
    /// <summary>
    /// The preview image in the option menu.
    /// </summary>
    public UISprite spritePreview;

    /// <summary>
    /// The name label of the selected map, item or wall in the option menu.
    /// </summary>
    public UILabel nameItem;

    /// <summary>
    /// The rotate button in the option menu.
    /// </summary>
    public GameObject rotateButton;

    /// <summary>
    /// The delete button in the option menu.
    /// </summary>
    public GameObject deleteButton;

    /// <summary>
    /// The flip button in the option menu.
    /// </summary>
    public GameObject flipButton;

    /// <summary>
    /// The Predetermined scale factor for the preview image.
    /// </summary>
    public float scaleFactor = 0.5f;

    /// <summary>
    /// The predetermined limit size for the preview image.
    /// </summary>
    public float limitXSize;

    /// <summary>
    /// The map selected.
    /// </summary>
    private GridManager mapSelected;

    /// <summary>
    /// The item selected.
    /// </summary>
    private PositionableItem itemSelected;

    /// <summary>
    /// The Raycast hit position.
    /// </summary>
    private Vector3 tempHitPos;

    void Start() {
         
    }

    /// <summary>
    /// Sets the option menu with a map's sprite, name and hit position.
    /// </summary>
    /// <param name="map">The selected map.</param>
    /// <param name="hitPos">The Raycast hit position.</param>
    /// <param name="name">The selected map's name.</param>
    /// <param name="atlas">The selected map's atlas.</param>
    /// <param name="sprite">The selected map's sprite filename.</param>
    /// <param name="en">The tool selected.</param>
    public void SetOptions(GridManager map, Vector3 hitPos, String name, UIAtlas atlas, String sprite, ToolEnum en) {
        // Rotate is always offered for a map. Only the Map tool hides delete and flip; other
        // tools keep those buttons as they were.
        rotateButton.SetActive(true);
        switch (en) {
            case ToolEnum.Map:
                deleteButton.SetActive(false);
                flipButton.SetActive(false);
                break;
        }
        print("PREVIWE TEXT NAME MAP" + name);
        spritePreview.atlas = atlas;
        spritePreview.spriteName = sprite;
        mapSelected = map;        
        nameItem.text = name;
        tempHitPos = hitPos;
    }

    /// <summary>
    /// Sets the option menu with an item or wall's sprite, name and hit position.
    /// </summary>
    /// <param name="pItem">The selected item, unit or wall.</param>
    /// <param name="hitPos">The Raycast hit position.</param>
    /// <param name="name">The selected item's name.</param>
    /// <param name="atlas">The selected item's atlas.</param>
    /// <param name="sprite">The selected item's sprite filename.</param>
    /// <param name="en">The tool selected.</param>
    public void SetOptions(PositionableItem pItem, Vector3 hitPos, String name, UIAtlas atlas, String sprite, ToolEnum en) {
        // Delete is switched on only for the Item tool; other tools keep its previous state.
        switch (en) {
            case ToolEnum.Item:
                deleteButton.SetActive(true);
                break;
        }
       rotateButton.SetActive(true);
       flipButton.SetActive(true);
       PositionableBuilding wall;
       // A direct cast throws InvalidCastException on a type mismatch, and the catch absorbs it.
       // Each block therefore acts only for its own item kind. A null item casts to null and is
       // skipped by the null check.
       try {
           wall = (PositionableBuilding)pItem;
           if (wall != null) {
               flipButton.SetActive(false);
           }
       } catch (Exception e) {
           Debug.Log("Cast not possible");
       }
        
       PositionableUnit posUnit;
       try {
           posUnit = (PositionableUnit)pItem;
           if (posUnit != null) {
               // Infantry units cannot be rotated.
               if (posUnit.unitReference.UnitType == UnitType.INFANTRY) {
                   rotateButton.SetActive(false);
               }
               // The atlas is chosen by nationality code. An unknown code keeps the preview's
               // previous atlas.
               if (posUnit.unitReference.Nationality == "GER") {
                   spritePreview.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
               } else if (posUnit.unitReference.Nationality == "USA") {
                   spritePreview.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);
               } else if (posUnit.unitReference.Nationality == "GE2") {
                   spritePreview.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGE2);
               } else if (posUnit.unitReference.Nationality == "ENG") {
                   spritePreview.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitENG);
               }
           
               spritePreview.spriteName = posUnit.unitReference.FrontSide.Texture_Editor;    
               nameItem.text = posUnit.unitReference.Name;
            
               //limit check
               spritePreview.MakePixelPerfect();
               // Scale is reset to 1 before fitting, and the longer side is then scaled to
               // limitXSize. Smaller sprites are enlarged as well. For example, 80×40 with a limit
               // of 60 gives 0.75.
               spritePreview.transform.localScale = new Vector3(1F, 1F, 1F);
               if (spritePreview.localSize.x >= spritePreview.localSize.y) {
                   float factor = limitXSize / spritePreview.localSize.x;
                   float temp = factor;
                   spritePreview.transform.localScale = new Vector3(factor, temp, 1f);
               } else {
                   float temp = limitXSize / spritePreview.localSize.y;
                   spritePreview.transform.localScale = new Vector3(temp, temp, 1f);
               }
           }
        } catch (Exception e) {
           Debug.Log("Cast not possible");
        }
        
        PositionableObject posObj;
        try {
            posObj = (PositionableObject)pItem;
            if (posObj != null) {
                rotateButton.SetActive(false);
                flipButton.SetActive(false);
            }
            // These lines sit outside the null check, so a null item throws NullReferenceException
            // here and is caught. An object's sprite name is its item name.
            spritePreview.atlas = MenuManager.instance.GetAtlas(AtlasEnum.Item);
            spritePreview.spriteName = posObj.itemReference.Name;
            nameItem.text = posObj.itemReference.Name;
        } catch (Exception e) {
            Debug.Log("Cast not possible");
        }

        print("PREVIWE TEXT NAME ITEM" + name + "POS " + hitPos);
        itemSelected = pItem;
        tempHitPos = hitPos;
    }

    /// <summary>
    /// Rotates the player's selected map, item or wall in relation to its hit position.
    /// </summary>
    public void OnRotateButton() {
        // A selected map takes priority over a selected item.
        if (mapSelected != null) {
            mapSelected.SetRotation(tempHitPos);
        } else if (itemSelected != null) {
            print("IN ITEM SELECTED");
            itemSelected.OnRotate();
        }
    }
    
    /// <summary>
    /// Flips the unit the player selected.
    /// </summary>
    public void OnFlipButton() {
        if (itemSelected != null) {
            itemSelected.GetComponent<PositionableUnit>().OnFlip();
        }
    }

    /// <summary>
    /// Deletes the item player's selected.
    /// </summary>
    public void OnDeleteButton() {
        if (itemSelected != null) {
            itemSelected.OnDelete();
            // The tool panel is closed after a delete, because the item no longer exists.
            MenuManager.instance.OnCloseTool();
        }
    }

    /// <summary>
    /// Sends a OnUnselectItem to the player's selected item.
    /// </summary>
    public void ResetItem() {
        if (itemSelected != null) {
            print ("IN RESET ITEM NOT NULL");
            // Only PositionableObject items are told they were unselected.
            PositionableObject objSelect = itemSelected.GetComponent<PositionableObject>();
            if (objSelect != null) {
                objSelect.OnUnselectItem();
            }
            itemSelected = null;
        }
    }

    /// <summary>
    /// Resets all the referenced map and item in this script.
    /// </summary>
    public void ResetValues() {
        print("CAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAANCEL VAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAALUES");
        // The map's highlight is cleared before its reference is dropped.
        if (mapSelected != null) {
            mapSelected.HighLight(false);
        }
        mapSelected = null;

        if (itemSelected != null) {
            PositionableObject objSelect = itemSelected.GetComponent<PositionableObject>();
            if (objSelect != null) {
                objSelect.OnUnselectItem();
            }
            itemSelected = null;
        }
    }
}
