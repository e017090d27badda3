/*
 * Builds and runs the scene for one scenario loaded from the game model: the map, both armies,
 * building and item objects, ambient music and the mission briefing. `StartNewScenario`,
 * `LoadSavedScenario` and `LoadScenarioFromUndo` each get a Scenario from the model and pass it to
 * `CreateScenarioObjects`, which must run before any other method here because it sets the map
 * manager, both armies and the item and building lists. After that, turn changes, unit and item
 * lookups, repositioning and the frozen-unit markers all work on that shared state. Mission texts
 * come from the scenario's victory and side-objective conditions, which are turned into a type and
 * then into translated, colour-tagged strings.
 */
#region cites

using System.Xml;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

#endregion

/// <summary>
/// Holds the scene state of one running scenario, linking the game model's data objects to the
/// GameObjects that show them.
/// </summary>
public class GAME_SCENARIO
{
	/// <summary>
	/// Owner world, used for the game model, the camera and effects managers, the player slots and
	/// the two armies.
	/// </summary>
	public GAME_WORLD gameworld;
	/// <summary>
	/// Scene items filled in by `CreateScenarioObjects`; `GetItem`, `GetUnitByUnitInBothArmies` and
	/// the reposition methods search this list.
	/// </summary>
	public List<cGameItem> Items = new List<cGameItem>();
	/// <summary>
	/// Scene buildings, including the hidden ones created for buildings whose parent is a map tile,
	/// so `GetBuilding` finds those too.
	/// </summary>
	public List<cGameBuilding> Buildings = new List<cGameBuilding>();

	public string NAME;
	/// <summary>
	/// Taken from the main camera in `CreateScenarioObjects`; it supplies the prefabs and the
	/// grid-to-world position conversions.
	/// </summary>
	public vMapManager MapManager;
    private Camera mainCamera;

	public cArmyList ArmyList;
	private cArmyLoader ArmyLoader;

	public Scenario scenario;
	public cMissionInfo MissionInfoAtStart;
	private XmlDocument _xmlUnitData;
	/// <summary>
	/// Frozen-unit marker effects from the last `SetupFrozenUnitsInfo` call, kept so the next call
	/// can hide them first.
	/// </summary>
	private GameObject[] goFrozen;
	/// <summary>
	/// Army built for the own side (index 0); `a2` is the enemy army (index 1). Both are set only
	/// by `CreateScenarioObjects`.
	/// </summary>
	private cArmy a1;
    private cArmy a2;

    /// <summary>
    /// Turn index, toggled between 0 and 1 by `ChangeTurn`.
    /// </summary>
    public int idx;

	
    public GAME_SCENARIO(GAME_WORLD gw)
    {
        // Needs an object tagged MainCamera when constructed; `FindGameObjectWithTag` returns null
        // if there is none, and the `GetComponent` call then throws.
        this.mainCamera = (Camera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(Camera));
        gameworld = gw;
    }

    /// <summary>
    /// Loads the unit data XML on first access and caches it; if the loader returns null, it is
    /// tried again on the next access.
    /// </summary>
    public XmlDocument xmlUnitData
    {
        get
        {
            // Evaluates and assigns value
            if (_xmlUnitData == null)
            {
                _xmlUnitData = XMLLoader.LoadXML("UNIT_DATA");
            }
            return _xmlUnitData;
        }
    }

    /// <summary>
    /// Forwards to the model's current game state; this is the state that `FindConditions` and
    /// `GetCompleteMissionDescription` read.
    /// </summary>
    public GameState gs
    {
        get
        {
            return gameworld.GAME_Model.gameState;
        }
    }


    public cArmy OwnArmy
    {
        get
        {
            return gameworld.OwnArmy;
        }
    }

    public cArmy EnemyArmy
    {
        get
        {
            return gameworld.EnemyArmy;
        }
    }




    #region Turns

	/// <summary>
	/// Flips `idx` (0 becomes 1, and any other value becomes 0), resets every unit of both armies,
	/// then turns the camera to the own army's base direction.
	/// </summary>
	public void ChangeTurn()
	{
		if (idx == 0)
		{
			idx = 1;
		}
		else
		{
			idx = 0;
		}
		
		foreach (cGameUnit u in OwnArmy.Units)
		{
			u.unit.Reset();
		}
		
		foreach (cGameUnit u in EnemyArmy.Units)
		{
			u.unit.Reset();
		}
		
		gameworld.CIM.cameraScript.ChangeDirection(OwnArmy.BaseDirection, this);
	}


	/// <summary>
	/// Linear search for the scene item wrapping the given model item; returns the first match or
	/// null.
	/// </summary>
	public cGameItem GetItem(Item i)
	{
		foreach (cGameItem gi in Items)
		{
			if (gi.item == i)
			{
				return gi;
			}
		}
		return null;
	}



	/// <summary>
	/// Linear search for the scene building wrapping the given model building; returns the first
	/// match or null.
	/// </summary>
	public cGameBuilding GetBuilding(MapBuilding b)
	{
		foreach (cGameBuilding gb in Buildings)
		{
			if (gb.building == b)
			{
				return gb;
			}
		}
		return null;
	}
	
	#endregion

	public void StartNewScenario(string scenarioName)
	{
		Scenario s = gameworld.GAME_Model.CreateScenario(scenarioName);
		CreateScenarioObjects(s);
	}

	public void LoadSavedScenario(string fileName)
	{
		Scenario s = gameworld.GAME_Model.LoadSavedScenario(fileName);
		CreateScenarioObjects(s);
	}

	public void LoadScenarioFromUndo()
	{
		Scenario s = gameworld.GAME_Model.LoadScenarioFromUndo();
		CreateScenarioObjects(s);
	}

    /// <summary>
    /// Counts units with nationality ENG, compared without regard to case, across all units, and
    /// counts units on the ALLIES side. Returns "uk" only when the ENG count is greater than half
    /// the allied count, using integer division; for example, 7 allied units give a threshold of 3,
    /// so 4 ENG units give "uk" and 3 give "us".
    /// </summary>
    public string GetMainAlliesNationality()
    {
        int ukQ = 0;
        int totQ = 0;
        for (int i=0;i< gameworld.GAME_Scenario.gs.Units.Count;i++)
        {
            if (gameworld.GAME_Scenario.gs.Units[i].Nationality.ToUpper()=="ENG")
            {
                ukQ++;
            }
            if (gameworld.GAME_Scenario.gs.Units[i].PlayerSide == PlayerSide.ALLIES)
            {
                totQ++;
            }
        }
        Debug.Log("UK " + ukQ);
        Debug.Log(" tot " + totQ);
        int totInferior = totQ / 2;
        if (ukQ>totInferior)
        {
            return "uk";
        }
        return "us";
    }

	/// <summary>
	/// Builds every scene object for the scenario. The order matters: map before armies, armies and
	/// players before the post-load update, items before sticky-bomb updates, and units before the
	/// frozen markers and mission info.
	/// </summary>
	public void CreateScenarioObjects(Scenario s)
	{

		scenario = s;


		// If it is a multiplayer game
		if (s.GameState.IsMultiplayer && MultiplayerManager.Instance.PlayingScenario != null)
        {
			// In multiplayer the own side comes from the logged-in player's entry in the games
			// list, whose Side is one higher than the PlayerSide value (Side 1 maps to enum value
			// 0). `Find` returns null if the login is not in the list, and reading `player.Side`
			// then throws.
			GameState gs = s.GameState;
			GamesListPlayers player = MultiplayerManager.Instance.PlayingGamesList.Players.Find(x => x.Name == MultiplayerManager.Instance.MainParams.login);
			gs.OwnSide = (PlayerSide)(player.Side - 1);

			// Do actions we need for action we went do (maybe we try to recconnect after some turns)
			if (gs.ActionsQueue.Actions.Any(x => x.PlayerSide == gs.OwnSide))
				gs.ActionsQueue.DoActions(false);
		}





		// The map manager must be a component on the main camera; the map is loaded from the game
		// state before the armies are built, because army creation uses its unit, tank and jeep
		// prefabs.
		MapManager = (vMapManager)(mainCamera.transform.GetComponent(typeof(vMapManager)));
		MapManager.LoadScenarioMap_NEW(scenario.GameState);

        MapManager.Effect_ActivateRain(Settings.isRaining());

        ArmyList = new cArmyList();
		ArmyList.LoadArmyList();

		ArmyLoader = new cArmyLoader(ArmyList);



        // `OwnSide.Value` throws if the game state has no own side set.
        PlayerSide playerSide = Settings.GAMEWORLD.GAME_Model.gameState.OwnSide.Value;
		int npcUnitQ = 0;

        PlayerSide ownPlayer = playerSide;
		npcUnitQ = 0;
		// The own army gets index 0 and no NPC count; the enemy army below gets index 1 and an NPC
		// count of 4.
		a1 = ArmyLoader.CreateArmy_NEW3(scenario, ownPlayer, npcUnitQ, 0, this, MapManager.PREFAB_UNIT_1, MapManager.PREFAB_TANK_1, MapManager.PREFAB_JEEP_1,this.gameworld);
		
		PlayerSide enemyPlayer = playerSide.Enemy();
		npcUnitQ = 4;
		a2 = ArmyLoader.CreateArmy_NEW3(scenario, enemyPlayer, npcUnitQ, 1, this, MapManager.PREFAB_UNIT_1, MapManager.PREFAB_TANK_1, MapManager.PREFAB_JEEP_1,this.gameworld);

        // Each army is linked to the other as its enemy before the player slots are filled and the
        // post-load unit updates run.
        a1.EnemyArmy = a2;
		a2.EnemyArmy = a1;

        // Player slot 0 always holds the own army and slot 1 the enemy army.
        gameworld.PLAYERS[0] = new cPlayer(a1,playerSide,0);
        gameworld.PLAYERS[1] = new cPlayer(a2, playerSide.Enemy(),1);
		

		ArmyLoader.ApplyPostLoadUnitUpdate(a1);
		ArmyLoader.ApplyPostLoadUnitUpdate(a2);



		// CREO OGGETTI CASE
		GameObject go;

		MapBuilding[] buildings = scenario.GameState.Buildings;

		go = null;
		
		int b=0;
		// Buildings whose parent is not a map tile get a visible textured object; tile-parented
		// ones get the same placement but no material and are deactivated. `b` counts every
		// building, so each object's name suffix is its index in the state's array.
		foreach (MapBuilding building in buildings)
		{
			if (!(building.Parent is MapTile))
			{
			// PEZZI MURI ANGOLI EDIFICI UN UNICO PEZZO
			go = (GameObject)UnityEngine.Object.Instantiate(MapManager.PREFAB_BUILDING);
			// An explicit GO size wins; otherwise the footprint is scaled by 1.075 and width and
			// height swap on odd rotations. For example, width 2, height 3 and rotation 1 give a
			// scale of (3.225, 1, 2.15).
			if (building.GO_WIDTH > 0 && building.GO_HEIGHT>0)
			{
				go.transform.localScale = new Vector3(building.GO_WIDTH, 1, building.GO_HEIGHT);
			}
			else
			{
				go.transform.localScale = new Vector3(1.075f * (building.Rotation % 2 == 0 ? building.Width : building.Height), 1, 1.075f * (building.Rotation % 2 == 0 ? building.Height : building.Width));
			}

			// The conversion takes (y, x). A building spans 2 micro cells per map cell, so the far
			// corner is 2*(size-1) micro cells away; for a width of 3 that is x+4. The object is
			// centred between both corners, keeps the prefab's height, and shifts x by
			// (width-1)*0.3, which is 0.6 for a width of 3.
			Vector3 pos = MapManager.GetWorldPosition_Square(building.Position.Micro_y, building.Position.Micro_x);
			int xx = building.Position.Micro_x + 2 * (building.Width - 1);
			int yy = building.Position.Micro_y + 2 * (building.Height - 1);

			Vector3 pos2 = MapManager.GetWorldPosition_Square(yy, xx);
			
			Vector3 mid = (pos + pos2) / 2;
			Vector3 temp = go.transform.position;
			mid.y = temp.y;
			mid.x = mid.x + ((building.Width - 1) * 0.3f);
			go.transform.position = mid;
			
			// Each rotation step adds 90 degrees to the prefab's own yaw.
			int offset = 90 * (building.Rotation);
			Vector3 eul = go.transform.eulerAngles;
			eul.y = eul.y + offset;
			go.transform.rotation = Quaternion.Euler(eul);

			// The material is loaded by the building's texture name from Resources.
			go.transform.renderer.material = (Material)Resources.Load("GAME_MATERIALS/" + building.Texture);
			
			go.gameObject.name = "BUILDING_" + building.Src +"_"+ b.ToString();
			cGameBuilding gb = NGUITools.AddMissingComponent<cGameBuilding>(go);
			gb.building = building;

				gb.SetupDamageMarker();
			
			Buildings.Add(gb);
			}else{
				// temporary wired objects added as buildings
				go = (GameObject)UnityEngine.Object.Instantiate(MapManager.PREFAB_BUILDING);
				// Tile-parented objects are scaled from width and height without the rotation
				// swap.
				if (building.GO_WIDTH > 0 && building.GO_HEIGHT>0)
				{
					go.transform.localScale = new Vector3(building.GO_WIDTH, 1, building.GO_HEIGHT);
				}
				else
				{
					go.transform.localScale = new Vector3(1.075f * (building.Width ), 1, 1.075f * (building.Height));
				}
				
				Vector3 pos = MapManager.GetWorldPosition_Square(building.Position.Micro_y, building.Position.Micro_x);
				int xx = building.Position.Micro_x + 2 * (building.Width - 1);
				int yy = building.Position.Micro_y + 2 * (building.Height - 1);
				
				Vector3 pos2 = MapManager.GetWorldPosition_Square(yy, xx);
				
				Vector3 mid = (pos + pos2) / 2;
				Vector3 temp = go.transform.position;
				mid.y = temp.y;
				mid.x = mid.x + ((building.Width - 1) * 0.3f);
				go.transform.position = mid;
				
				int offset = 90 * (building.Rotation);
				Vector3 eul = go.transform.eulerAngles;
				eul.y = eul.y + offset;
				go.transform.rotation = Quaternion.Euler(eul);

				go.transform.renderer.material = null;
				
				go.gameObject.name = "BUILDING_" + building.Src +"_"+ b.ToString();
				cGameBuilding gb = NGUITools.AddMissingComponent<cGameBuilding>(go);
				gb.building = building;
				gb.SetupDamageMarker();
				Buildings.Add(gb);
				// Still added to `Buildings` and given a damage marker, but inactive, so they
				// never show.
				go.SetActive(false);
			}
			
			b++;
		}
		

		



				

		// CREO ITEM - NPC
		
		int idMesh = 0;
		// `idItem` advances for every item, including ones with no square, so names keep the
		// item's index in the state's list.
		int idItem = 0;
        foreach (Item item in scenario.GameState.Items)
		{
            // Only items placed on a square get a scene object; the others are absent from
            // `Items`.
            if (item.Square != null)
            {
				go = (GameObject)UnityEngine.Object.Instantiate(MapManager.PREFAB_ITEM);
                string path = "GAME_MATERIALS/MAT_ITEM_" + item.Name;
				// Material looked up as MAT_ITEM_ plus the item's name.
				Material m = (Material)Resources.Load(path, typeof(Material));
				go.transform.renderer.material = m;
                Vector3 pos = MapManager.GetWorldPosition_Item(item.Square.Position.Micro_y, item.Square.Position.Micro_x);
				go.transform.position = pos;
				
				go.gameObject.name = item.Name +"_"+ idItem.ToString();
                cGameItem gameItem = NGUITools.AddMissingComponent<cGameItem>(go);
                gameItem.item = item;
                Items.Add(gameItem);
				
                // Items with movements also get a `cGameUnit`, set up as an NPC from the item
                // treated as a Unit, and linked both ways with the scene item, so they can be
                // found as units.
                if (item.Movements > 0)
                {
                    // ITEM CON SFERA - inizializzo il GameUnit per il contenitore
                    cGameUnit gameUnit = null;
                    go.AddComponent(typeof(cGameUnit));
                    gameUnit = (cGameUnit)go.GetComponent(typeof(cGameUnit));
                    Unit unit = item;
                    gameUnit.SetupNPCItem(1000 + idMesh, unit, null, Settings.GAMEWORLD, 4, 4);
					gameItem.gameUnit = gameUnit;
                    gameUnit.parentItem = gameItem;

                }
            }

			idItem++;


		}

		// Snaps every active item onto its square and reassigns its owner before the unit updates
		// below.
		RepositionItems();

		// Only non-NPC units of each army get their sticky bombs refreshed.
		foreach (cGameUnit gameUnit in a1.Units)
		{
            if (!gameUnit.unit.IsNpc)
            {
                // not yet setted in build
                gameUnit.UpdateStickyBombs(null);// can go to the house
			}
		}

		foreach (cGameUnit gameUnit in a2.Units)
		{
            if (!gameUnit.unit.IsNpc)
            {
                // not yet setted in build
                gameUnit.UpdateStickyBombs(null);// can go to the house
			}
		}

		SetupFrozenUnitsInfo();
		
		MapManager.HIDE_PREFABS();

		idItem = (int)gameworld.GAME_Model.gameState.OwnSide.Value;

		// metto musichetta
        if (!Settings.isRaining())
        {
            // Picks one of the ambient tracks, each with its own volume. The integer
            // `Random.Range` excludes the upper bound, so it yields 1 to 4 and, after the
            // decrement, an index of 0 to 3. The clamps keep the index inside the arrays.
            int types = 5;
            string[] arr = new string[types];
            arr[0] = "Country_meadow_ambience_aftern";
            arr[1] = "Explosions_distant_battlefield";
            arr[2] = "war_battlefront_ambience_4";
            arr[3] = "S011409918_gunfire_distant";
            arr[4] = "S049532996_warfare";
            float[] volumes = new float[types];
            volumes[0] = 1f;
            volumes[1] = 1f;
            volumes[2] = 0.5f;
            volumes[3] = 0.75f;
            volumes[4] = 0.75f;
            int idx = UnityEngine.Random.Range(1, types);
            idx--;
            if (idx < 0){ idx = 0; }
            if (idx > types - 1) { idx = types - 1; }
            string sel = arr[idx];
            Utilities.soundManager.PlayMusic("BASIC", sel, 0f, 2f, volumes[idx]);
        }
        else
        {
            // When raining, a single rain track is played instead.
            Utilities.soundManager.PlayMusic("BASIC", "S008891572_thunder_rain", 0f, 2f, 0.5f);
        }

		

		// The briefing is computed once the whole scene exists and kept as the mission info at
		// start.
		MissionInfoAtStart = GetMissionInfo();
		
		gameworld.CIM.EffectsManager.PlaceSmoke();
    }
	


	/// <summary>
	/// Hides any markers from a previous call, then counts frozen units in both armies and requests
	/// that many frozen-target panels. The fill loops visit `a1` then `a2` with the same test as
	/// the count, so the counter `c` ends exactly at the number of panels requested. With no frozen
	/// units, the old markers stay hidden and `goFrozen` keeps the old array.
	/// </summary>
	public void SetupFrozenUnitsInfo()
	{
		if (goFrozen != null && goFrozen.Length>0)
		{
			foreach(GameObject go in goFrozen)
			{
				go.gameObject.SetActive(false);
			}
		}
		int frozenUnitsQ = 0;
		foreach (cGameUnit gu in a1.Units)
		{
			if (gu.unit.IsFrozen)
			{
				frozenUnitsQ++;
			}
		}
		foreach (cGameUnit gu in a2.Units)
		{
			if (gu.unit.IsFrozen)
			{
				frozenUnitsQ++;
			}
		}
		if (frozenUnitsQ > 0)
		{
			goFrozen = gameworld.CIM.EffectsManager.GetEffects(frozenUnitsQ, eEffectTypes.Panel_TARGET_FROZEN);
			int c = 0;
			foreach (cGameUnit gu in a1.Units)
			{
				if (gu.unit.IsFrozen)
				{
					goFrozen[c].gameObject.transform.position = gu.transform.position;
					goFrozen[c].gameObject.SetActive(true);
					c++;
				}
			}
			foreach (cGameUnit gu in a2.Units)
			{
				if (gu.unit.IsFrozen)
				{
					goFrozen[c].gameObject.transform.position = gu.transform.position;
					goFrozen[c].gameObject.SetActive(true);
					c++;
				}
			}

		}
	}


	/// <summary>
	/// Returns a new, unparented item object for a sticky bomb, textured for the side opposite the
	/// defender: GER when the defender is ALLIES, US otherwise. The caller owns the object and
	/// places it.
	/// </summary>
	public GameObject GetNewStickyBomb(PlayerSide defenderSide)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(MapManager.PREFAB_ITEM);

		string colType = "STICKYBOMB_";
		if (defenderSide == PlayerSide.ALLIES)
		{
			colType = "STICKYBOMB_GER";
		}
		else
		{
			colType = "STICKYBOMB_US";
		}


		string path = "GAME_MATERIALS/MAT_ITEM_" + colType;
		Material m = (Material)Resources.Load(path, typeof(Material));
		go.transform.renderer.material = m;
		return go;
	}

	
	/// <summary>
	/// Null square gives null. The own army is searched before the enemy army, so a unit of the own
	/// army is returned if both match. With `checkTankRear`, the lookup also matches the rear
	/// squares of tanks.
	/// </summary>
	public cGameUnit GetUnitBySquareInBothArmies(MapSquare ms, bool checkTankRear)
	{

		if (ms == null) { return null; }

        cGameUnit ngu=null;

        // use this to specify if I am checking a unit that is dropping cargo to the square (tank rear)
		// then it has to be another person
		if (!checkTankRear)
		{
			ngu = OwnArmy.GetUnitByArea(ms);
			if (ngu != null)
			{
				return ngu;
			}
			
			ngu = EnemyArmy.GetUnitByArea(ms);
			return ngu;

		}
		else
		{
			ngu = OwnArmy.GetUnitByArea_AlsoRearOfTanks(ms);
			if (ngu != null)
			{
				return ngu;
			}
			
			ngu = EnemyArmy.GetUnitByArea_AlsoRearOfTanks(ms);
			return ngu;

		}



	}

	/// <summary>
	/// Searches the own army, then the enemy army, then, if asked, the scene items. The item loop
	/// does not stop at a match, so the last matching item's `gameUnit` is returned, and that is
	/// null for items that were not given a unit.
	/// </summary>
	public cGameUnit GetUnitByUnitInBothArmies(Unit u,bool searchItemsToo=false)
	{
		
		
		cGameUnit ngu = null;
		
			ngu = OwnArmy.GetUnitByUnit(u);
			if (ngu != null) { return ngu; }
			
			ngu = EnemyArmy.GetUnitByUnit(u);
		if (ngu == null && searchItemsToo)
		{
			foreach (cGameItem gi in Items)
			{
				if (gi.item == u)
				{
					ngu = gi.gameUnit;
				}
			}
		}

		return ngu;
		
		
	}

	/// <summary>
	/// Only items whose object is active are snapped back to their square's item position and have
	/// their owner reassigned, or are cleared when there is no owner. This reads `item.Square`, so
	/// every active item needs a square.
	/// </summary>
	public void RepositionItems()
	{
		foreach (cGameItem gi in Items)
		{
			if (gi.gameObject.activeSelf)
			{
                Vector3 pos = MapManager.GetWorldPosition_Item(gi.item.Square.Position.Micro_y, gi.item.Square.Position.Micro_x);
                gi.gameObject.transform.position = pos;
                if (gi.owner==null)
                {
                    gi.AssignUnit(null);
                }
                else
                {
                    gi.AssignUnit(gi.owner);
                }
            }
        }
    }
    /// <summary>
    /// Same as `RepositionItems`, but only for items that are active themselves yet hidden because
    /// a parent is inactive.
    /// </summary>
    public void RepositionHiddenItems()
    {
        foreach (cGameItem gi in Items)
        {
            if (!gi.gameObject.activeInHierarchy && gi.gameObject.activeSelf)
            {
                Vector3 pos = MapManager.GetWorldPosition_Item(gi.item.Square.Position.Micro_y, gi.item.Square.Position.Micro_x);
                gi.gameObject.transform.position = pos;
                if (gi.owner == null)
                {
                    gi.AssignUnit(null);
                }
                else
                {
                    gi.AssignUnit(gi.owner);
                }
            }
        }
	}




	/// <summary>
	/// Looks only at the enemy side's victory conditions and describes only the primary objective;
	/// returns null when the enemy has no primary objective that could be typed.
	/// </summary>
	public cMissionInfo GetEnemyMissionInfo()
	{
		GameState gs = scenario.GameState;
		
		cMissionInfo mi = new cMissionInfo();
		mi.MissionType[0] = eMissionType.NONE;
		mi.MissionType[1] = eMissionType.NONE;

		
		bool b = (mi.conditions[0] == null);
		
        string se = mi.MissionType[0].ToString();
		
		bool ok = FindConditions(gs.OwnArmy.EnemyArmy.PlayerSide, ref mi);
		
		
		if (ok)
		{
			mi = GetCompleteMissionDescription(mi, mi.conditions[0], mi.MissionType[0], true);
			return mi;
		}
		
		
		
		return null;
		
	}



	/// <summary>
	/// Tries the own side's victory conditions first and falls back to the enemy side's, then
	/// builds the texts for both slots. A slot whose type stays NONE matches no branch, so its
	/// texts stay unset.
	/// </summary>
	public cMissionInfo GetMissionInfo()
	{
		GameState gs = scenario.GameState;
		
		cMissionInfo mi = new cMissionInfo();
		mi.MissionType[0] = eMissionType.NONE;
		mi.MissionType[1] = eMissionType.NONE;


        bool b = (mi.conditions[0] == null);
        string se = mi.MissionType[0].ToString();
        bool ok = FindConditions(gs.OwnSide.Value, ref mi);
			
		if (!ok)
		{
			ok = FindConditions(gs.OwnArmy.EnemyArmy.PlayerSide, ref mi);
		}
		

		mi = GetCompleteMissionDescription(mi, mi.conditions[0], mi.MissionType[0], true);
		mi = GetCompleteMissionDescription(mi, mi.conditions[1], mi.MissionType[1], false);
		
		return mi;
		
		
		
	}


	
	/// <summary>
	/// Fills slot 0 from conditions that have a VICTORY consequence for `side`, and slot 1 from any
	/// SIDE_OBJECTIVE consequence. The `break`s only leave the consequence loop, so when several
	/// conditions match, the last one overwrites the slot. The result is true only if the primary
	/// type was set.
	/// </summary>
	private bool FindConditions(PlayerSide side,ref cMissionInfo mi)
	{
		foreach (Condition c in gs.ConditionSet.Conditions)
		{
			
			
			foreach (Consequence cons in c.Consequences)
			{
				if (cons.Action == ConsequenceAction.VICTORY)
				{
					if (cons.PlayerSide  == side)
					{
                        mi.conditions[0] = c;
                        // A consequence without a side defaults to GERMAN.
                        mi.sideActor[0] = cons.PlayerSide.HasValue ? cons.PlayerSide.Value : PlayerSide.GERMAN; 
						if (c.IsReached)
						{
                            // Only ever set to true here, never cleared.
                            mi.primaryReached = true;
						}
						
						// posso avere più tipi di obbiettivo primario
						if (c.Action == ConditionAction.ELIMINATE)
						{
                            mi.MissionType[0] = eMissionType.ELIMINATE;
                            break;
						}
						
						else if (c.Action == ConditionAction.POINTS)
						{
                            mi.MissionType[0] = eMissionType.POINTS;    
							break;
						}
						
						else if (c.Action == ConditionAction.OCCUPY)
						{
							// Several actors or none listed give a general OCCUPY; an empty or
							// single-entry array gives OCCUPY_SPECIFICUNIT.
							if (c.Actors == null || c.Actors.Length>1)
							{
								mi.MissionType[0] = eMissionType.OCCUPY;
							}
							else
							{
                                mi.MissionType[0] = eMissionType.OCCUPY_SPECIFICUNIT;
							}
							break;
						}
						
						else if (c.Action == ConditionAction.OCCUPY && c.MustBeAlone)
						{
                            mi.MissionType[0] = eMissionType.OCCUPYNOT;
							break;
							
						}
						
						else if (c.Action == ConditionAction.USE)
						{
                            mi.MissionType[0] = eMissionType.USE;
							
							Item item = null;
							MapSquare ms = null;
							if (c.Targets != null)
							{
								if (c.Targets.Length >=1)
								{
									
									// The first target must be an Item, or the cast throws.
									item = (Item)c.Targets[0];
									
									
								}								
							}
							if (item != null)
							{
								if (c.Locations == null || c.Locations.Length== 0)
								{
									ms = null;
								}
								else
								{
									ms = gs.GetMapSquareAt(c.Locations[0]);
								}
							}
							
							// With both an item and a location, the type becomes TOUCH only when
							// the item already stands on that location, compared by position
							// strings; otherwise it stays USE.
							if (item != null && ms!=null)
							{
								
								
								
								if (item.Square != null) { if( item.Square.Position.ToString()==ms.Position.ToString())  {mi.MissionType[0] = eMissionType.TOUCH; } }

								break;
							}
							else
							{
								
								// Without a resolved item or square, a null location list means
								// TOUCH, and a single location equal to the item's square also
								// means TOUCH. This path has no break, so scanning of the
								// consequences continues.
								if (c.Locations == null)
								{
                                    mi.MissionType[0] = eMissionType.TOUCH;
								}
								if (c.Locations != null)
								{
									if (c.Locations.Length == 1 && item != null && item.Square != null)
									{
										if (item.Square.Position.ToString() == c.Locations[0].ToString()) { mi.MissionType[0] = eMissionType.TOUCH; }
									}
								}
							}
							
						}
						else
						if (c.Action == ConditionAction.SURVIVE)
						{
                            mi.MissionType[0] = eMissionType.SURVIVE;
							break;
						
							
						}
						
						
					}
				}
				
			}
			
		}

        // Side objectives are taken whatever their side; `sideActor[1]` records whose objective it
        // is, and the reward is the consequence's first RecruitmentOption.
        foreach (Condition c in gs.ConditionSet.Conditions)
		{

            foreach (Consequence cons in c.Consequences)
			{
				
				if (cons.Action == ConsequenceAction.SIDE_OBJECTIVE)
				{
					mi.conditions[1] = c;
                    mi.sideActor[1] = cons.PlayerSide.HasValue ? cons.PlayerSide.Value : PlayerSide.GERMAN;

					RecruitmentOption ro = (RecruitmentOption)cons.FindFirst<RecruitmentOption>(null);
					
					mi.secondaryReward = ro;
					
					if (c.IsReached)
					{
                        mi.secondaryReached = true;

					}
					
					// posso avere più tipi di obbiettivo secondario
					if (c.Action == ConditionAction.ELIMINATE)
					{
                        mi.MissionType[1] = eMissionType.ELIMINATE;
                        break;
					}
					
					else if (c.Action == ConditionAction.POINTS)
					{
                        mi.MissionType[1] = eMissionType.POINTS;
						break;
					}
					
					else if(c.Action == ConditionAction.OCCUPY)
					{
						if (c.Actors == null || c.Actors.Length>1)
						{
                            mi.MissionType[1] = eMissionType.OCCUPY;
						}
						else
						{
                            mi.MissionType[1] = eMissionType.OCCUPY_SPECIFICUNIT;
						}
						break;
					}
					
					else if (c.Action == ConditionAction.OCCUPY && c.MustBeAlone)
					{
						mi.MissionType[1] = eMissionType.OCCUPYNOT;
						break;
						
					}
					
					else if (c.Action == ConditionAction.USE)
					{
						mi.MissionType[1] = eMissionType.USE;
						
						
						Item item = null;
						MapSquare ms = null;
						if (c.Targets != null)
						{
							if (c.Targets.Length >=1)
							{
								
								item = (Item)c.Targets[0];
								
								
							}							
						}
						if (item != null)
						{
							// Here the square is the item's own square, so the position check
							// below always holds and any target item with a square gives TOUCH.
							ms = item.Square;
						}
						
						if (item != null && ms != null)
						{
							
							
							
							if (item.Square != null) { if (item.Square.Position.ToString() == ms.Position.ToString()) { mi.MissionType[1] = eMissionType.TOUCH; } }
						}
						
						// A null location list also gives TOUCH.
						if (c.Locations == null)
						{
							mi.MissionType[1] = eMissionType.TOUCH;
						}
						break;
						
					}
					else
					if (c.Action == ConditionAction.SURVIVE)
					{
                        mi.MissionType[1] = eMissionType.SURVIVE;
						break;
						
						
					}




				}
				
			}
			
			
		}
		
		
		
		bool b = (mi.conditions[0] == null);
		
		
        string se = mi.MissionType[0].ToString();
		
		
		// Only the primary slot decides the result; slot 1 data stays in `mi` either way.
		if (mi.MissionType[0] != eMissionType.NONE)
		{
			
			return true;
			
		}
		return false;
		
		
	}
	
	
	/// <summary>
	/// Writes title and subtitle into slot 0 for primary or 1 for secondary. If the slot's side is
	/// the own side, the objective texts are used; otherwise the same types are shown as protect or
	/// defend texts. Subtitles use colour tags, where [000000] opens black, [5E0000] opens dark red
	/// and [-] closes.
	/// </summary>
	private cMissionInfo GetCompleteMissionDescription(cMissionInfo mi,Condition c, eMissionType mt, bool isPrimary)
	{
		int idMission = 0;
        if (!isPrimary)
		{
			idMission = 1;
		}

        PlayerSide side = mi.sideActor[idMission];
		if (side == gs.OwnSide )
		{
			
			
			
			if (mt == eMissionType.ELIMINATE)
			{
				// One target is named directly. As many targets as enemy units or more gives the
				// all-enemies text. Otherwise the names of the targets still alive are joined, for
				// example "A, B, " trimmed to "A, B".
				if (c.Targets.Length==1)
				{
                    mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_ELIMINATE");
                    Unit u = (Unit)c.Targets[0];
					
                    mi.SubtitleText[idMission] = "[000000]" + LabelTranslator.Translate("MISSION_ELIMINATE_BODY1") + ": [-][5E0000]" + u.Descr + "[-]";
				}
				else
				{
                    mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_ELIMINATE");
                    string s = string.Empty;
					
					if (c.Targets.Length >= gameworld.GAME_Scenario.EnemyArmy.Units.Count)
					{
                        mi.SubtitleText[idMission] = "[000000]" + LabelTranslator.Translate("MISSION_ELIMINATE_BODY2") + "[-]";
					}
					else
					{
						foreach (Unit gu in c.Targets)
						{
							if (gu != null)
							{
								if (!gu.IsDestroyed)
								{
									s += gu.Descr + ", ";
								}
							}
						}
						
						
						if (s.Length > 2)
						{
							s = s.Substring(0, s.Length - 2);
						}
						
                        mi.SubtitleText[idMission] = "[000000]" + LabelTranslator.Translate("MISSION_ELIMINATE_BODY1") + ": [-][5E0000]" + s + "[-]";
					}
				}
				
			}
			else if (mt == eMissionType.POINTS)
			{
				
				string s = string.Empty;
				// `TargetQuantity` is nullable; only a positive value is put into the points text.
				if (c.TargetQuantity != null && c.TargetQuantity > 0)
				{
					string str = LabelTranslator.Translate("MISSION_POINTS2", c.TargetQuantity.ToString());
					
					s = "[000000]" + str + "[-]";
				}
				else
				{
					// need at least one ...
					s = "[000000]" + LabelTranslator.Translate("MISSION_POINTS3") + "[-]";
				}
				
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_POINTS1").ToUpper();
                // Translated strings may hold a literal backslash-n, which is turned into a real
                // line break.
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
				
				
				
			}
			
			else if (mt == eMissionType.OCCUPY)
			{
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_OCCUPY1");
                string s = "[000000]" + LabelTranslator.Translate("MISSION_OCCUPY2") + "[-]";
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
				
			}
			
			else
			if (mt == eMissionType.OCCUPYNOT)
			{
				
			}
			
			
			else if (mt == eMissionType.USE)
			{
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_USE1");
                string s = "[000000]" + LabelTranslator.Translate("MISSION_USE2") + "[-]";
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
			}
			else
			if (mt == eMissionType.TOUCH)
			{
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_USE3");
                string s = "[000000]" + LabelTranslator.Translate("MISSION_USE4") + "[-]";
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
			}
			
			else if (mt == eMissionType.SURVIVE)
			{
				string s = string.Empty;
				// Lists the actors still alive that must survive; the trailing ", " is trimmed.
				foreach (Unit g in c.Actors)
				{
					if (g != null)
					{
						if (!g.IsDestroyed)
						{
							s += g.Descr + ", ";
						}
					}
				}
				if (s.Length > 2){s=s.Substring(0, s.Length - 2);}
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_SURVIVE1");
                mi.SubtitleText[idMission] = "[000000]" + LabelTranslator.Translate("MISSION_SURVIVE2") + ": [-][5E0000]" + s + "[-]";
				
			}
			else if (mt == eMissionType.OCCUPY_SPECIFICUNIT)
			{
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_MOVE1");
                string s = "[000000]" + LabelTranslator.Translate("MISSION_MOVE2") + "[-]";
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
			}
		}
		else
		{
			if (mt == eMissionType.ELIMINATE)
			{
				// The array is used only for its length, which equals the target count.
				cGameUnit[] t = new cGameUnit[c.Targets.Length];
				
				if (t.Length == 1)
				{
                    mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_PROTECT1");
                    string str = LabelTranslator.Translate("MISSION_PROTECT2");
                    mi.SubtitleText[idMission] = "[000000]" + str + ":[-] [5E0000]" + ((Unit)c.Targets[0]).Descr + "[-][000000]";
				}
				else
				{
                    mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_PROTECT4");
					string u = string.Empty;
					if (c.Targets.Length >= gameworld.GAME_Scenario.EnemyArmy.Units.Count)
					{
                        mi.SubtitleText[idMission] = LabelTranslator.Translate("MISSION_PROTECT5");
                    }
					else
					{
						// For the opposing side, only targets that are still on the board are
						// listed.
						foreach (Unit g in c.Targets)
						{
							if (g.IsOnBoard)
							{
								u += g.Descr+ ", ";
							}
						}
						
						if (u.Length > 2) { u = u.Substring(0, u.Length - 2); }
                        mi.SubtitleText[idMission] = LabelTranslator.Translate("MISSION_PROTECT6") + ": [5E0000]" + u + "[-]";
					}
				}
				
				
			}
			else if (mt == eMissionType.POINTS)
			{
				
				string s = string.Empty;
				if (c.TargetQuantity != null && c.TargetQuantity > 0)
				{
					s = LabelTranslator.Translate("MISSION_POINTS2", c.TargetQuantity.ToString());
				}
				else
				{
					// need at least one ...
					s = LabelTranslator.Translate("MISSION_POINTS3");
				}
				
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_POINTS1");
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
				
				
			}
			
			else if (mt == eMissionType.OCCUPY)
			{
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_PROTECT1_DEF");
                string s = "[000000]" + LabelTranslator.Translate("MISSION_PROTECT2_DEF") + "[-]";
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
				
			}
			
			else
			if (mt == eMissionType.OCCUPYNOT)
			{
				
			}
			
			else if (mt == eMissionType.USE)
			{
                mi.TitleText[idMission] =LabelTranslator.Translate("MISSION_PROTECT3_DEF");
                string s = "[000000]" + LabelTranslator.Translate("MISSION_PROTECT4_DEF") + "[-]";
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
			}
			else
			if (mt == eMissionType.TOUCH)
			{
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_PROTECT5_DEF");
                string s = "[000000]" + LabelTranslator.Translate("MISSION_PROTECT6_DEF") + "[-]";
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
			}
			
			else if (mt == eMissionType.SURVIVE)
			{
				string s = string.Empty;
				// An opposing survive objective is shown to this side as an elimination of the
				// listed targets still on the board.
				foreach (Unit g in c.Targets)
				{
					if (g != null)
					{
						if (g.IsOnBoard)
						{
							s += g.Descr + ", ";
						}
					}
				}
				if (s.Length > 2) { s = s.Substring(0, s.Length - 2); }
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_ELIMINATE");
                mi.SubtitleText[idMission] = LabelTranslator.Translate("MISSION_ELIMINATE_BODY1") + ": " + s;
				
			}
			else if (mt == eMissionType.OCCUPY_SPECIFICUNIT)
			{
                mi.TitleText[idMission] = LabelTranslator.Translate("MISSION_PROTECTAREA1");
                string s = "[000000]" + LabelTranslator.Translate("MISSION_PROTECTAREA2") + "[-]";
                mi.SubtitleText[idMission] = s.Replace("\\n", "\n");
			}
		}
		
		return mi;
		
	}




	/// <summary>
	/// Re-places every unit of both armies that is on a square and not destroyed, then updates its
	/// textures for the current side.
	/// </summary>
	public void RePlaceAllUnits()
	{
		
		foreach (cGameUnit gu in a1.Units)
		{
			if (gu.unit.Square != null && !gu.unit.IsDestroyed)
			{
				
				gu.PlaceInSquare(true);
				gu.ManageTexturesForCurrentSide();
				
			}
		}
		foreach (cGameUnit gu in a2.Units)
		{
			if (gu.unit.Square != null && !gu.unit.IsDestroyed)
			{
				
				gu.PlaceInSquare(true);
				gu.ManageTexturesForCurrentSide();
				
			}
		}
	}
	
}
