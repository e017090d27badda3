/*
 * Drives one tile in the recruitment panel: its sprite, collider, delete button, selection glow
 * and per-slot recruit areas. One of the SetOption overloads or SetTileFromLoad has to run first,
 * since these set the panel back-reference, the ID and the side. Apart from the sprite-name
 * overload, they also set the RecruitmentTile reference. Selecting toggles a glow anchored around
 * the tile and tells the panel and the menu. Deleting detaches the tile's map units and options
 * from the scenario, then asks the panel to remove and renumber tiles. Areas report their costs so
 * the panel can test new options against the available points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RecruitTileHandler : MonoBehaviour
{
  public UISprite tileSpriteName;
  public GameObject deleteButton;
  public UnitRecruitArea[] recruitAreas;
  public GameObject glowWindow;
  public UIButton selectButton;
  RecruitPanelHandler handler;
  /// <summary>
  /// Distinct unit types recorded by SetRecruitArea; a type is added once however many areas allow
  /// it.
  /// </summary>
  List<UnitEnum> unitTypes = new List<UnitEnum>();
  RecruitmentTile recTileReference;
  /// <summary>
  /// Position in the panel's list, updated through SetID when an earlier tile is removed.
  /// </summary>
  int tileID;
  bool isSelected;
  /// <summary>
  /// The glow exists only while selected, and the unselect methods test it rather than isSelected.
  /// </summary>
  GameObject tempGlow;
  public float scaleFactor = 0.5f;

  PlayerSide side;

  /// <summary>
  /// The UI event system sends OnClick when the tile's collider is clicked.
  /// </summary>
  void OnClick(){
    OnSelected();
  }

  public void OnSelectTileButton(){
    ControllerManager.instance.SetCurrentRecruitTile(this);
    OnSelected();
  }

  public void OnSelected(){
    if(!isSelected){
      print("IN SELECTED UNIT" + transform.name);
      handler.SelectOption(this);
      isSelected = true;
      // The glow is parented to the tile's parent and anchored to the sprite with a 15 unit margin
      // on each side, so it frames the tile at whatever scale the sprite was given.
      tempGlow = Instantiate(glowWindow, transform.position, Quaternion.identity) as GameObject;
      tempGlow.transform.parent = transform.parent;
      UISprite temp = tempGlow.GetComponent<UISprite>();
      temp.SetAnchor(tileSpriteName.transform);
      temp.transform.localScale = new Vector3(1,1,1);
      temp.leftAnchor.absolute = -15;
      temp.rightAnchor.absolute = 15;
      temp.topAnchor.absolute = 15;
      temp.bottomAnchor.absolute = -15;
      temp.color = new Color(0.2f,0.8f,0.1f);
      if(selectButton != null)
        selectButton.defaultColor = new Color(0.2f,0.8f,0.1f);
      print("TEST 0  " + unitTypes.Count);
      // Tiles with no recruit areas open no option panel.
      if(recruitAreas.Length != 0)
        MenuManager.instance.OnRecruitTile(recTileReference, tileID);

    }
    else{
      // On a second click, SelectOption gets the same tile again, which clears the panel's
      // selection.
      OnUnSelected();
      handler.SelectOption(this);
    }
  }

  /// <summary>
  /// Does nothing unless a glow exists. Otherwise it closes the option panel and clears the
  /// controller's tile, but leaves the panel's selection for the caller.
  /// </summary>
  public void OnUnSelected(){
    print("IN UNSELECT OPTION");
    if(tempGlow != null){
      MenuManager.instance.CloseOptionPanel();
      ControllerManager.instance.ClearRecruitTile();
      isSelected = false;
      if(selectButton != null)
        selectButton.defaultColor = new Color(1,1,1);
      Destroy(tempGlow);
    }
  }

  /// <summary>
  /// Unselects without closing the option panel, and clears the panel's selection directly.
  /// </summary>
  public void AutoUnSelected(){
    if(tempGlow != null){
      isSelected = false;
      Destroy(tempGlow);
      if(selectButton != null){
        selectButton.defaultColor = new Color(1,1,1);
      }
      handler.UnSelectOption();
    }
  }

  /// <summary>
  /// Same as AutoUnSelected, but the panel's selection is left untouched.
  /// </summary>
  public void TurnOffHighlight(){
    if(tempGlow != null){
      isSelected = false;
      Destroy(tempGlow);
      if(selectButton != null){
        selectButton.defaultColor = new Color(1,1,1);
      }
    }
  }

  /// <summary>
  /// Setup from a sprite name and explicit slot types; the atlas is chosen by side, with any side
  /// but GERMAN using the USA atlas.
  /// </summary>
  public void SetOption(string spriteName, PlayerSide sd, int ID, int cost, List<UnitEnum>[] recAreas, Vector2 panelSizeLimit, RecruitPanelHandler hand){
    tileSpriteName.enabled = true;
    side =  sd;
    if(sd == PlayerSide.GERMAN)
      tileSpriteName.atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileGER);

    else
      tileSpriteName.atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileUSA);
    tileSpriteName.spriteName = spriteName;
    tileSpriteName.MakePixelPerfect();
    // Sprites taller than the limit shrink uniformly: a 200-high sprite with a limit of 100 gets
    // scale 0.5 on both axes. A zero limit turns scaling off.
    if(panelSizeLimit.y != 0){
      if(tileSpriteName.localSize.y > panelSizeLimit.y){
        float factor = panelSizeLimit.y / tileSpriteName.localSize.y;
        float x = factor;
        tileSpriteName.transform.localScale = new Vector3(x, factor, 1);
      }
    }
    // The collider matches the drawn size, so a 300 by 200 sprite at scale 0.5 gets a 150 by 100
    // collider.
    BoxCollider temp = GetComponent<BoxCollider>();
    temp.size=new Vector3(tileSpriteName.localSize.x * tileSpriteName.transform.localScale.x, tileSpriteName.localSize.y * tileSpriteName.transform.localScale.y, 1);
    tileID = ID;

    handler = hand;
    deleteButton.SetActive(true);
    // recAreas[i] lists the unit types allowed in area i.
    for(int i = 0; i < recAreas.Length; i ++){
      foreach(UnitEnum t in recAreas[i]){
        SetRecruitArea(i, t);
      }
    }
  }

  /// <summary>
  /// On load, areas get their nationality before any option is placed, because
  /// AddOptionToAreaFromLoad writes into them. Slots with no option are skipped, and the slot index
  /// is used as the area index.
  /// </summary>
  public void SetTileFromLoad(RecruitmentTile recTile, int tileIndex, Vector2 panelSizeLimit, RecruitPanelHandler hand){
    tileSpriteName.enabled = true;
    side =  recTile.PlayerSide;
    if(recTile.PlayerSide == PlayerSide.GERMAN)
      tileSpriteName.atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileGER);

    else
      tileSpriteName.atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileUSA);

    foreach(UnitRecruitArea a in recruitAreas){

      if(recTile.PlayerSide == PlayerSide.GERMAN){
        a.SetArea(NationalityEnum.GER, this);
      }
      else{
        a.SetArea(NationalityEnum.USA, this);
      }
    }

    recTileReference = recTile;

    for(int i = 0; i < recTileReference.RecruitmentSlots.Count; i ++){

      if(recTileReference.RecruitmentSlots[i].RecruitmentOption != null){
        AddOptionToAreaFromLoad(i, recTileReference.RecruitmentSlots[i].RecruitmentOption);
      }

    }

    tileSpriteName.spriteName = recTile.Src;
    tileSpriteName.MakePixelPerfect();
    if(panelSizeLimit.y != 0){
      if(tileSpriteName.localSize.y > panelSizeLimit.y){
        float factor = panelSizeLimit.y / tileSpriteName.localSize.y;
        float x = factor;
        tileSpriteName.transform.localScale = new Vector3(x, factor, 1);
      }
    }
    BoxCollider temp = GetComponent<BoxCollider>();
    temp.size=new Vector3(tileSpriteName.localSize.x * tileSpriteName.transform.localScale.x, tileSpriteName.localSize.y * tileSpriteName.transform.localScale.y, 1);
    tileID = tileIndex;
    handler = hand;
    deleteButton.SetActive(true);

  }

  /// <summary>
  /// Same setup from a RecruitmentTile; it stores the reference but places no options.
  /// </summary>
  public void SetOption(RecruitmentTile recTile, int tileIndex, Vector2 panelSizeLimit, RecruitPanelHandler hand){
    print("SET OPTION "  + tileIndex);
    tileSpriteName.enabled = true;
    side =  recTile.PlayerSide;
    if(recTile.PlayerSide == PlayerSide.GERMAN)
      tileSpriteName.atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileGER);

    else
      tileSpriteName.atlas = MenuManager.instance.GetAtlas(AtlasEnum.RecruitTileUSA);
    print ("SET REFERENCE CCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCCC");
    recTileReference = recTile;
    tileSpriteName.spriteName = recTile.Src;
    tileSpriteName.MakePixelPerfect();
    if(panelSizeLimit.y != 0){
      if(tileSpriteName.localSize.y > panelSizeLimit.y){
        float factor = panelSizeLimit.y / tileSpriteName.localSize.y;
        float x = factor;
        tileSpriteName.transform.localScale = new Vector3(x, factor, 1);
      }
    }
    BoxCollider temp = GetComponent<BoxCollider>();
    temp.size=new Vector3(tileSpriteName.localSize.x * tileSpriteName.transform.localScale.x, tileSpriteName.localSize.y * tileSpriteName.transform.localScale.y, 1);
    tileID = tileIndex;

    print("IN SET HANDLREEEEEEEEEE^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
    handler = hand;
    deleteButton.SetActive(true);
    foreach(UnitRecruitArea a in recruitAreas){

      if(recTile.PlayerSide == PlayerSide.GERMAN){
        a.SetArea(NationalityEnum.GER, this);
      }
      else{
        a.SetArea(NationalityEnum.USA, this);
      }
    }
  }

  /// <summary>
  /// Map units and options are detached before the tile itself, and the panel is told last, by
  /// tileID, so it can remove and renumber.
  /// </summary>
  void OnDeleteTile(){
    if(tempGlow != null){
      isSelected = false;
      Destroy(tempGlow);
    }
    tileSpriteName.enabled = false;
    deleteButton.SetActive(false);
    var list = recTileReference.FindAll<Unit>(null, null, true);
		Map3dManager.instance.DeleteUnitsFromMap(list);

    if(recTileReference.RecruitmentOptions != null)
    foreach(RecruitmentOption unit in recTileReference.RecruitmentOptions){
        CounterPanelHandler.instance.RestoreItemRefresh(unit);
      unit.Detach(false);
    }
    recTileReference.Detach(false);
    handler.OnDeleteTile(tileID);

  }

  /// <summary>
  /// Removes by name every unit in each area with a nonzero cost; areas costing zero hold nothing
  /// to remove.
  /// </summary>
  public void DeleteUnits(){
    print("IN DELETE UNITS??");
    foreach(UnitRecruitArea ar in recruitAreas){
      if(recruitAreas.Length != 0){
        print ("IN LENGTH AREA");
        if(ar.GetAreaCost() != 0){
          print("IN DELETE");
          foreach(string s in ar.GetUnits()){
            MenuManager.instance.DeleteUnit(s);
          }
        }
        else{
          print("COST IS 0");
        }
      }
    }
  }

  public void DeleteOptionUnits(){

  }

  public void TurnOffContainer(){
    OnUnSelected();
    print("TURN OFF CONT " + tileID);
    tileSpriteName.enabled = false;
    deleteButton.SetActive(false);
  }

  public RecruitmentTile GetTileReference(){
    return recTileReference;
  }

  public List<UnitEnum> GetUnitsTypes(){
    return unitTypes;
  }

  /// <summary>
  /// One list of allowed types per area, in area order.
  /// </summary>
  public List<UnitEnum>[] GetRecruitAreas(){
    List<UnitEnum>[] temp = new List<UnitEnum>[recruitAreas.Length];
    for(int i = 0; i < temp.Length; i++){
      temp[i] = recruitAreas[i].GetAreaTypes();
    }
    return temp;
  }

  public Vector2 GetSpriteSize(){
    return tileSpriteName.localSize;
  }

  /// <summary>
  /// The side picks the nationality. Any side other than GERMAN or ALLIES adds nothing to the area,
  /// but the type is still recorded in unitTypes.
  /// </summary>
  public void SetRecruitArea(int ID, UnitEnum type){
    if(side == PlayerSide.GERMAN){
      recruitAreas[ID].AddAreaType(type, NationalityEnum.GER, this);
    }
    else if(side == PlayerSide.ALLIES){
      recruitAreas[ID].AddAreaType(type, NationalityEnum.USA, this);
    }
    if(!unitTypes.Contains(type))
      unitTypes.Add(type);
  }

  /// <summary>
  /// Editor path: shows the option, records it in the scenario, then refreshes the points. The load
  /// path instead calls DeleteItemFromUsedList.
  /// </summary>
  public void AddOptionToArea(int index, RecruitmentOption recOpt){
    print ("ADD OPT TO AREA " + index + "  " + recOpt.Name);
    recruitAreas[index].SetOption(recOpt);

    ScenarioCreator.instance.AddRecruitOption(recTileReference, index, recOpt);
    MenuManager.instance.UpdateRecruitPoints();
  }

  public void AddOptionToAreaFromLoad(int index, RecruitmentOption recOpt){
    print ("ADD OPT TO AREA " + index + "  " + recOpt.Name);
    recruitAreas[index].SetOption(recOpt);
    CounterPanelHandler.instance.DeleteItemFromUsedList(recOpt);

  }

  public void DeleteOptionFromArea(){

  }

  public int GetAreaCost(int index){
    return recruitAreas[index].GetAreaCost();
  }

  public PlayerSide GetRecruitSide(){
    return side;
  }

  /// <summary>
  /// Copies only areas with a nonzero cost, and copyAreas needs at least as many entries as
  /// recruitAreas.
  /// </summary>
  public void CopyRecruitAreas(UnitRecruitArea[] copyAreas){
    for(int i = 0; i < recruitAreas.Length; i++){
      print("IN COPY???");
      if(copyAreas[i].GetAreaCost() != 0){
        print("COPY AREA " + i);
        recruitAreas[i].SetOption(copyAreas[i].GetAreaCost(), copyAreas[i].optionSprite.spriteName, copyAreas[i].GetUnitType(), copyAreas[i].GetUnits());
      }
    }
  }

  public void SetID(int newID){
    tileID = newID;
  }

  public void HighLightAreas(UnitEnum type){
    foreach(UnitRecruitArea a in recruitAreas){
      if(a.unitTypes.Contains(type))
        a.HighlightArea();
    }
  }

  /// <summary>
  /// Slot i is tested against area i, so the slots and areas must line up one to one.
  /// </summary>
  public void HighLightAreas(RecruitmentOption recOpt){
    for(int i = 0; i < recTileReference.RecruitmentSlots.Count; i ++){
      if(recOpt.IsCompatibleWith(recTileReference.RecruitmentSlots[i]))
        recruitAreas[i].HighlightArea();
    }
  }

  public void HighLightOFF(){
    foreach(UnitRecruitArea a in recruitAreas){
        a.HighlightAreaOFF();
    }
  }
}
