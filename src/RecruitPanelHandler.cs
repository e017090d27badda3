/*
 * Manages the list of recruitment tiles for one player side in the scenario being edited. The
 * TurnOnOptionNewSlot overloads pick a prefab by slot count (4, 3 or 0) and parent it under
 * listFather. They name it with the running actualIndex, ask the list to Reposition, and hand
 * setup to the new RecruitTileHandler. Tiles call back into the panel to select, delete and check
 * point costs, and the points label turns green or red-orange depending on whether a cost fits
 * totalPoints. Deleting removes the tile and renumbers the later ones so each tile's ID keeps
 * matching its list position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RecruitPanelHandler : MonoBehaviour
{
  public UILabel pointsLabel;
  public GameObject[] recruitAreas;
  public UnitRecruitArea[] areas;
  public UISprite[] units;
  public GameObject newOption_4Slots;
  public GameObject newOption_3Slots;
  public GameObject newOption_0Slots;
  public GameObject listFather;
  public Vector2 panelSizeLimit;
  public PlayerSide currentPanelSide;
  /// <summary>
  /// Tiles in display order. A tile's position here is the ID it was given, and ShiftOptions keeps
  /// that true after a removal.
  /// </summary>
  List<RecruitTileHandler> recruitTiles = new List<RecruitTileHandler>();
  /// <summary>
  /// The area last turned on by OnTurnUnitArea, kept so the next call can switch it off first.
  /// </summary>
  UnitRecruitArea actualArea;
  /// <summary>
  /// Live tile count: it is raised on each append and lowered on each delete, so it is also the
  /// list index and name number of the next appended tile.
  /// </summary>
  int actualIndex;
  /// <summary>
  /// Set and cleared by SelectOption; the area query methods read it, so a tile must be selected
  /// before they are called.
  /// </summary>
  RecruitTileHandler tileSelected;
  /// <summary>
  /// Budget that costs are checked against. Only SetRecruitPoints changes it; UpdateRecruitPoint
  /// only rewrites the label.
  /// </summary>
  int totalPoints = 60;
  int arrayMaxSize = 3;

  void Start(){
    // Armies is indexed by the numeric value of currentPanelSide to find this panel's army.
    UpdateRecruitPoint(ScenarioCreator.instance.editorScenario.GameState.Armies[(int)currentPanelSide].AvailablePoints);

  }

  public void SetRecruitPoints(int p){
    totalPoints = p;
    pointsLabel.text = p.ToString();
  }

  public void UpdateRecruitPoint(int update){
    print("UPDATE COST " + update);
    pointsLabel.text = update.ToString();
  }

  public void TurnOnOption(int index, string spriteName, int cost, string[] units){
  }

  /// <summary>
  /// Builds a tile from a sprite name and explicit slot type lists; recAreas.Length chooses between
  /// the 4, 3 and 0 slot prefabs.
  /// </summary>
  public void TurnOnOptionNewSlot(string spriteName, PlayerSide side, int cost, List<UnitEnum>[] recAreas){
    GameObject temp;
    if(recAreas.Length == 4){
      temp = Instantiate(newOption_4Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else if(recAreas.Length == 3){
      temp = Instantiate(newOption_3Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else if(recAreas.Length == 0){
      temp = Instantiate(newOption_0Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else{
      temp = null;
    }
    // Parenting under the list container lets its Reposition call lay the new tile out with the
    // others.
    temp.transform.parent = listFather.transform;
    // Index 7 gives "<prefab name>7" and index 12 gives "<prefab name>x12".
    if(actualIndex < 10)
      temp.name += actualIndex.ToString();
    else
      temp.name = temp.name + "x" + actualIndex.ToString();

    // Setting transform.parent keeps the world scale, so the local scale is reset to match its
    // siblings.
    temp.transform.localScale = new Vector3(1,1,1);
    listFather.SendMessage("Reposition");
    // The Add must come first, since recruitTiles[actualIndex] is only valid when actualIndex
    // equals the list count before the Add.
    recruitTiles.Add(temp.GetComponent<RecruitTileHandler>());
    recruitTiles[actualIndex].SetOption(spriteName, side, actualIndex, cost, recAreas, panelSizeLimit, this);
    // Registers the tile with the scenario, then refreshes the label from the army's points as the
    // scenario now reports them.
    ScenarioCreator.instance.AddRecruitTile(new RecruitmentTile(){Src = spriteName});
    UpdateRecruitPoint(ScenarioCreator.instance.editorScenario.GameState.Armies[(int)currentPanelSide].AvailablePoints);
    actualIndex ++;
  }

  /// <summary>
  /// Builds the RecruitmentTile from the sprite name alone and lets its RecruitmentSlots count
  /// choose the prefab. The index goes in front of the name here (3 gives "3&lt;prefab name&gt;"),
  /// which is the form ShiftOptions rewrites by dropping the first character.
  /// </summary>
  public void TurnOnOptionNewSlot(string spriteName){
    RecruitmentTile rt = new RecruitmentTile(){Src = spriteName};
    GameObject temp;
    if(rt.RecruitmentSlots.Count == 4){
      temp = Instantiate(newOption_4Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else if(rt.RecruitmentSlots.Count == 3){
      temp = Instantiate(newOption_3Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else if(rt.RecruitmentSlots.Count == 0){
      temp = Instantiate(newOption_0Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else{
      temp = null;
    }
    temp.transform.parent = listFather.transform;
    if(actualIndex < 10)
      temp.name = actualIndex.ToString() + temp.name;
    else
      temp.name = "x" + actualIndex.ToString() + temp.name;

    temp.transform.localScale = new Vector3(1,1,1);
    listFather.SendMessage("Reposition");
    recruitTiles.Add(temp.GetComponent<RecruitTileHandler>());
    recruitTiles[actualIndex].SetOption(rt, actualIndex, panelSizeLimit, this);
    ScenarioCreator.instance.AddRecruitTile(rt);
    UpdateRecruitPoint(ScenarioCreator.instance.editorScenario.GameState.Armies[(int)currentPanelSide].AvailablePoints);
    actualIndex ++;
  }

  /// <summary>
  /// Rebuilds a tile from a loaded RecruitmentTile. It does not register the tile with the scenario
  /// again; instead it removes the matching entry from the menu's list by nationality and name.
  /// </summary>
  public void TurnOnOptionNewSlot(RecruitmentTile recTile){
    GameObject temp;
    if(recTile.RecruitmentSlots.Count == 4){
      temp = Instantiate(newOption_4Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else if(recTile.RecruitmentSlots.Count == 3){
      temp = Instantiate(newOption_3Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else if(recTile.RecruitmentSlots.Count == 0){
      temp = Instantiate(newOption_0Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else{
      temp = null;
    }
    temp.transform.parent = listFather.transform;
    if(actualIndex < 10)
      temp.name += actualIndex.ToString();
    else
      temp.name = temp.name + "x" + actualIndex.ToString();

    temp.transform.localScale = new Vector3(1,1,1);
    // DontRequireReceiver keeps SendMessage from logging an error when nothing on listFather
    // handles Reposition.
    listFather.SendMessage("Reposition", UnityEngine.SendMessageOptions.DontRequireReceiver);
    print ("ADD NEW CONTAINER *******************************************************************");
    recruitTiles.Add(temp.GetComponent<RecruitTileHandler>());
    recruitTiles[actualIndex].SetTileFromLoad(recTile, actualIndex, panelSizeLimit, this);
    MenuManager.instance.DeleteRecruitTileFromList(recTile.Nationality, recTile.Name);
    actualIndex ++;
  }

  /// <summary>
  /// Replaces the tile at an existing index instead of appending, so actualIndex is not advanced
  /// and index must be below recruitTiles.Count.
  /// </summary>
  public void TurnOnOptionNewSlot(int index, string spriteName, PlayerSide side, int cost, List<UnitEnum>[] recAreas){
    print("INDEX IS " + index + "LENGTH " + recruitTiles.Count);
    GameObject temp;
    if(recAreas.Length == 4){
      temp = Instantiate(newOption_4Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else if(recAreas.Length == 3){
      temp = Instantiate(newOption_3Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else if(recAreas.Length == 0){
      temp = Instantiate(newOption_0Slots, listFather.transform.position, Quaternion.identity) as GameObject;
    }
    else{
      temp = null;
    }
    temp.transform.parent = listFather.transform;
    if(index < 10)
      temp.name += index.ToString();
    else
      temp.name = temp.name + "x" + index.ToString();

    temp.transform.localScale = new Vector3(1,1,1);
    listFather.SendMessage("Reposition");
    recruitTiles[index] = temp.GetComponent<RecruitTileHandler>();
    recruitTiles[index].SetOption(spriteName, side, index, cost, recAreas, panelSizeLimit, this);
  }

  public void TurnOffOption(int index){
    recruitTiles[index].enabled = false;
    recruitAreas[index].SetActive(false);
  }

  /// <summary>
  /// The tile's current cost is added back because replacing its contents frees those points. With
  /// totalPoints 10, a current cost of 20 and a new cost of 25, 25 &lt;= 30 passes.
  /// </summary>
  public bool QueryOnContainer(int index, int cost){
    if(cost <= totalPoints + recruitTiles[index].GetTileReference().Cost)
      return true;
    else{
      // A failed check turns the label red-orange until QueryOFF restores green.
      pointsLabel.color = new Color(1,0.2f,0);
      return false;
    }
  }

  /// <summary>
  /// A tile not yet placed refunds nothing, so the cost must fit totalPoints alone.
  /// </summary>
  public bool QueryOnNewContainer(int cost){
    if(cost <= totalPoints)
      return true;
    else{
      pointsLabel.color = new Color(1,0.2f,0);
      return false;
    }
  }

  public void QueryOFF(int index){
    pointsLabel.color = new Color(0,0.7f,0.1f);
  }

  public void QueryOFF(){
    pointsLabel.color = new Color(0,0.7f,0.1f);
  }

  /// <summary>
  /// Unselects whichever tile is selected, returns this tile's entry to the menu list by
  /// nationality and sprite name, then removes the tile from the panel.
  /// </summary>
  public void OnDeleteTile(int ID){
    print("IN DELETE OPTION " + ID + " ACTUAL INDEX " + actualIndex);
    if(tileSelected != null){
      tileSelected.OnUnSelected();
      MenuManager.instance.RestoreRecruitTileInList(recruitTiles[ID].GetTileReference().Nationality, recruitTiles[ID].tileSpriteName.spriteName, true);
      tileSelected = null;
    }
    else {
      MenuManager.instance.RestoreRecruitTileInList(recruitTiles[ID].GetTileReference().Nationality, recruitTiles[ID].tileSpriteName.spriteName, true);
    }
    // After the decrement, actualIndex is the new count. A smaller ID means later tiles exist and
    // must be shifted and renumbered. Example: with 3 tiles, deleting ID 1 leaves 2 and 1 < 2
    // calls ShiftOptions(1), while deleting ID 2 fails 2 < 2 and destroys the tile directly.
    actualIndex --;
    if(ID < actualIndex)
      ShiftOptions(ID);
    else {
      Destroy(recruitTiles[ID].gameObject);
      recruitTiles.RemoveAt(ID);
      // Destroy only takes effect at the end of the frame, so Reposition is delayed to avoid
      // laying out the removed tile.
      Invoke("RepositionPanel", 0.025f);
    }
    UpdateRecruitPoint(ScenarioCreator.instance.editorScenario.GameState.Armies[(int)currentPanelSide].AvailablePoints);
  }

  /// <summary>
  /// Keeps a single area on: the previous one is switched off before the new one receives b.
  /// </summary>
  public void OnTurnUnitArea(int index, bool b){
    print("IN TURN AREA " + index);
    if(actualArea == null){
      areas[index].OnTurn(b);
      actualArea = areas[index];
    }
    else{
      actualArea.OnTurn(false);
      areas[index].OnTurn(b);
      actualArea = areas[index];
    }
  }

  /// <summary>
  /// Like QueryOnContainer, but refunds the selected tile's current cost for that area, and also
  /// marks the area as affordable or not.
  /// </summary>
  public bool QueryOnUnitArea(int index, int cost){
    if(cost <= totalPoints + tileSelected.GetAreaCost(index)){
      pointsLabel.color = new Color(0.3f, 0.8f,0);
      tileSelected.recruitAreas[index].OnQueryCost(true);
      return true;
    }
    else{
      pointsLabel.color = new Color(0.8f, 0.3f,0);
      tileSelected.recruitAreas[index].OnQueryCost(false);
      pointsLabel.color = new Color(1,0.2f,0);
      return false;
    }
  }

  /// <summary>
  /// Applies an affordability result computed by the caller to the label color and the area's
  /// marker.
  /// </summary>
  public void QueryOnArea(int index, bool enoughPoint){
    if(enoughPoint){
      pointsLabel.color = new Color(0.3f, 0.8f,0);

    }

    else{
      pointsLabel.color = new Color(0.8f, 0.3f,0);

    }
    tileSelected.recruitAreas[index].OnQueryCost(enoughPoint);
  }

  public void QueryAreaOff(int index){
    tileSelected.recruitAreas[index].OnQueryOFF();
    pointsLabel.color = new Color(0,0.7f,0.1f);
  }

  public void OnAddOptionToTile(int index, RecruitmentOption recOpt){
    if(tileSelected != null)
      tileSelected.AddOptionToArea(index, recOpt);
  }

  /// <summary>
  /// Shifts by rebuilding: from tile i onward, each tile is destroyed and replaced by a tile built
  /// from the next tile's reference, which gets that tile's areas copied in. The loop stops at the
  /// first following tile whose sprite is disabled.
  /// </summary>
  void ShiftOptions(int i, int old){

    int cont = i;
    for(print("CONT IS " + i); cont + 1 < recruitTiles.Count && recruitTiles[cont + 1].tileSpriteName.enabled; cont ++){
      Destroy(recruitTiles[cont].gameObject);
      TurnOnOptionNewSlot(recruitTiles[cont + 1].GetTileReference());
      UpdateRecruitPoint(ScenarioCreator.instance.editorScenario.GameState.Armies[(int)currentPanelSide].AvailablePoints);
      recruitTiles[cont].CopyRecruitAreas(recruitTiles[cont + 1].recruitAreas);
      recruitTiles[cont + 1].DeleteUnits();
      print("IN WHILE " + cont);

    }
    Destroy(recruitTiles[cont].gameObject);
    recruitTiles.RemoveAt(cont);
    Invoke("RepositionPanel", 0.025f);

  }

  /// <summary>
  /// Removes tile i, then renumbers each following tile with an enabled sprite: its leading name
  /// character becomes the new index and SetID updates its ID. Example: with tiles 0, 1 and 2 and i
  /// = 1, "2&lt;name&gt;" becomes "1&lt;name&gt;" with ID 1.
  /// </summary>
  void ShiftOptions(int i){

    int cont = i;
    print("CONT IS " + i);
    Destroy(recruitTiles[cont].gameObject);
    recruitTiles.RemoveAt(cont);
    for(; cont < recruitTiles.Count && recruitTiles[cont].tileSpriteName.enabled; cont ++){
      recruitTiles[cont].name = recruitTiles[cont].name.Substring(1);
      recruitTiles[cont].name = cont.ToString() + recruitTiles[cont].name;
      recruitTiles[cont].SetID(cont);
    }
    Invoke("RepositionPanel", 0.025f);

  }

  void RepositionPanel(){
    listFather.SendMessage("Reposition");
  }

  /// <summary>
  /// Clicking the selected tile again clears the selection; any other tile replaces it.
  /// </summary>
  public void SelectOption(RecruitTileHandler opt){
    if(tileSelected == null)
      tileSelected = opt;
    else if(tileSelected != opt)
      tileSelected = opt;
    else
      tileSelected = null;
  }

  public void UnSelectOption(){
    tileSelected = null;
  }

  public void SetPanelSide(PlayerSide sd){
    currentPanelSide = sd;
  }
}
