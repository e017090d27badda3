/*
 * Builds and edits one scenario for a map editor. CreateWorldMap lays out 7-unit map tiles for a
 * chosen grid, then CreateScenario wraps that map in a new Scenario and GameState using the
 * recruit points, rounds and multiplayer flag stored earlier by the three UI setters. ChangeMap
 * and the building methods then edit editorScenario's map and call CacheMap, so they need
 * CreateScenario or LoadScenario to have run first. LoadScenario parses XML and drives the 3D,
 * menu and condition managers to rebuild the editor, while GetScenarioString adjusts the state and
 * serializes it back out. A static singleton gives other components access.
 */
using UnityEngine;


using System.Collections.Generic;

using System.Linq;




using System.Xml.Linq;



public class ScenarioCreator : MonoBehaviour {



	public static ScenarioCreator instance
	{
		get{
			// No component has registered itself yet. AddComponent runs Awake, which already
			// assigns _instance; the GetComponent call then sets it again to the same component.
			if(_instance == null)
			{
				print("CREATE NEW MAP CREATOR &&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&&");

				Debug.LogWarning("No ScenarioCreator component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details.");

				GameObject smg = new GameObject();

				smg.name = "ScenarioCreator";

				smg.AddComponent<ScenarioCreator>();

				_instance = smg.GetComponent<ScenarioCreator>();
				
				
			}
			return _instance;
		}




	}





	private string mapName = "C1-A";



	/// <summary>
	/// Unity does not serialize this map. It is rebuilt in code by CreateWorldMap or SetUpMapTiles.
	/// </summary>
	[System.NonSerialized]

	public Map worldMap;



	public TextAsset recruitXML;



	/// <summary>
	/// Holds the scenario being edited. Its GameState supplies the map, armies and conditions that
	/// nearly every method here reads or changes.
	/// </summary>
	public Scenario editorScenario;


	
	private GameState gameState;



	/// <summary>
	/// These three values are only copied into a GameState when CreateScenario runs, so the setters
	/// must be called before it.
	/// </summary>
	private int recruitPoints;
	
	private int rounds;

	private bool isMultiplayer;

	/// <summary>
	/// These are the recruitment tiles whose Src is TILE_FAKE_GERMAN or TILE_FAKE_ALLIES.
	/// CreateScenario creates them new, and LoadScenario finds them again by Src.
	/// </summary>
	public RecruitmentTile fakeGermanTile;

	public RecruitmentTile fakeAlliesTile;


	private static ScenarioCreator _instance;


	/// <summary>
	/// Each Awake overwrites the singleton, so the last component to wake becomes the instance.
	/// </summary>
	void Awake()
	{

		_instance = this;
		
		print("MY NAME IS " + name + " TTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTTT");

	}


	/// <summary>
	/// Only stores the name; nothing is built or loaded here.
	/// </summary>
	public void LoadMap(string mName)
    {

		mapName = mName;


    }


	/// <summary>
	/// Holds one entry per tile in row-major order, so index = row * width + column. ChangeMap
	/// indexes into it. For example, in the 3x2 layout index 4 is the tile at (7, 7).
	/// </summary>
	public MapTile[] mapTiles;



	/// <summary>
	/// Width and height count tiles, and the map itself is 7 units per tile. For example, (3, 2)
	/// gives a 21x14 map with six tiles. Only the six grid sizes handled below get tiles. Each of
	/// those tiles starts as C1-A.
	/// </summary>
	public void CreateWorldMap(int width, int height)
	{

		print("IN CREATE !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

		worldMap = new Map();

		worldMap.Width = width * 7;


		worldMap.Height = height * 7;
		

		mapTiles = new MapTile[width*height];

		if(width == 2 && height == 1)

		{

			mapTiles[0] = new MapTile();
			
			mapTiles[0].Src = "C1-A";

			// A tile's origin is its column and row multiplied by 7, matching the tile size used
			// for Width and Height.
			mapTiles[0].Position = new MapPoint(0, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[0]);


			mapTiles[1] = new MapTile();
			
			mapTiles[1].Src = "C1-A";

			mapTiles[1].Position = new MapPoint(7, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[1]);

		}

		else if(width == 1 && height == 2)

		{


			mapTiles[0] = new MapTile();
			
			mapTiles[0].Src = "C1-A";

			mapTiles[0].Position = new MapPoint(0, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[0]);


			
			
			mapTiles[1] = new MapTile();
			
			mapTiles[1].Src = "C1-A";

			mapTiles[1].Position = new MapPoint(0, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[1]);




		}

		else if(width == 1 && height == 3)
		{




			mapTiles[0] = new MapTile();
			
			mapTiles[0].Src = "C1-A";

			mapTiles[0].Position = new MapPoint(0, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[0]);


			
			
			mapTiles[1] = new MapTile();
			
			mapTiles[1].Src = "C1-A";

			mapTiles[1].Position = new MapPoint(0, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[1]);

			
			
			mapTiles[2] = new MapTile();
			
			mapTiles[2].Src = "C1-A";

			mapTiles[2].Position = new MapPoint(0, 14, 0, 0);
			
			worldMap.AddChild(mapTiles[2]);


		}



		else if(width == 2 && height == 2)

		{

			mapTiles[0] = new MapTile();
			
			mapTiles[0].Src = "C1-A";

			mapTiles[0].Position = new MapPoint(0, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[0]);




			mapTiles[1] = new MapTile();
			
			mapTiles[1].Src = "C1-A";
			
			mapTiles[1].Position = new MapPoint(7, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[1]);


			
			mapTiles[2] = new MapTile();
			
			mapTiles[2].Src = "C1-A";
			
			mapTiles[2].Position = new MapPoint(0, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[2]);


			
			mapTiles[3] = new MapTile();
			
			mapTiles[3].Src = "C1-A";
			
			mapTiles[3].Position = new MapPoint(7, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[3]);



		}

		else if(width == 3 && height == 2)
		{


			mapTiles[0] = new MapTile();
			
			mapTiles[0].Src = "C1-A";

			mapTiles[0].Position = new MapPoint(0, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[0]);




			mapTiles[1] = new MapTile();
			
			mapTiles[1].Src = "C1-A";
			
			mapTiles[1].Position = new MapPoint(7, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[1]);


			
			mapTiles[2] = new MapTile();
			
			mapTiles[2].Src = "C1-A";
			
			mapTiles[2].Position = new MapPoint(14, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[2]);



			
			mapTiles[3] = new MapTile();
			
			mapTiles[3].Src = "C1-A";
			
			mapTiles[3].Position = new MapPoint(0, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[3]);



			mapTiles[4] = new MapTile();
			
			mapTiles[4].Src = "C1-A";
			
			mapTiles[4].Position = new MapPoint(7, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[4]);


			
			mapTiles[5] = new MapTile();
			
			mapTiles[5].Src = "C1-A";
			
			mapTiles[5].Position = new MapPoint(14, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[5]);



		}
		
		else if(width == 2 && height == 3)

		{


			mapTiles[0] = new MapTile();
			
			mapTiles[0].Src = "C1-A";

			mapTiles[0].Position = new MapPoint(0, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[0]);




			mapTiles[1] = new MapTile();
			
			mapTiles[1].Src = "C1-A";
			
			mapTiles[1].Position = new MapPoint(7, 0, 0, 0);
			
			worldMap.AddChild(mapTiles[1]);


			
			mapTiles[2] = new MapTile();
			
			mapTiles[2].Src = "C1-A";
			
			mapTiles[2].Position = new MapPoint(0, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[2]);



			
			mapTiles[3] = new MapTile();
			
			mapTiles[3].Src = "C1-A";
			
			mapTiles[3].Position = new MapPoint(7, 7, 0, 0);
			
			worldMap.AddChild(mapTiles[3]);



			mapTiles[4] = new MapTile();
			
			mapTiles[4].Src = "C1-A";
			
			mapTiles[4].Position = new MapPoint(0, 14, 0, 0);
			
			worldMap.AddChild(mapTiles[4]);


			
			mapTiles[5] = new MapTile();
			
			mapTiles[5].Src = "C1-A";
			
			mapTiles[5].Position = new MapPoint(7, 14, 0, 0);
			
			worldMap.AddChild(mapTiles[5]);


		}

		

		Debug.Log("MAP " + mapTiles[1].Position);



		// The finished map is passed to CreateScenario, which builds the GameState around it.
		CreateScenario(worldMap);
		

	}

	

	

	/// <summary>
	/// Replaces the tile in slot index with tile mapN at the given offset and rotation. The offset
	/// is truncated to int, so (7.9, 0) becomes (7, 0). This needs worldMap and mapTiles to be
	/// filled first.
	/// </summary>
	public void ChangeMap(int index, Vector2 offset, string mapN, int rotation)
	{

		

		// The old tile is removed first, so the slot's previous tile doesn't stay in the map next
		// to its replacement.
		worldMap.RemoveChild(mapTiles[index]);



		mapTiles[index] = new MapTile();

		mapTiles[index].Src = mapN;

		mapTiles[index].Position = new MapPoint((int)offset.x, (int)offset.y, 0, 0);

		mapTiles[index].Rotation = rotation;

		worldMap.AddChild(mapTiles[index]);



		print("CHANGE MAP " + index + " at " + offset.ToString() + " name " + mapN);



		// After the edit, GameState is pointed back at worldMap and CacheMap runs, the same
		// re-cache step the building methods use.
		editorScenario.GameState.Map = worldMap;

		editorScenario.GameState.CacheMap();


	}


	
	/// <summary>
	/// Snaps the given building to the map square under micro position pos (truncated to int), adds
	/// it to the map and re-caches. It returns null and leaves the map unchanged if no square is
	/// found or the building is null. The square lookup comes before the null check.
	/// </summary>
	public MapBuilding CreateBuilding(MapBuilding theBuilding, Vector2 pos)
	{



		print("IN BUILDING LOGIC " + pos + " %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");

		MapSquare mSquare = instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y));


		if(mSquare == null)
		{

			print("MAP SQUARE IS NULL");

			return null;
		}

		if(theBuilding != null)
		{

			print("REF NOT NULL " + theBuilding.Name);
		}

		else
		{

			print("REF WAS NULL");

			return null;
		}

		print("position NOT NULL " + mSquare.Position);

		theBuilding.Position = mSquare.Position;
		

		editorScenario.GameState.Map.AddChild(theBuilding);

		editorScenario.GameState.CacheMap();

		
		return theBuilding;




	}
	

	/// <summary>
	/// Works like CreateBuilding, but builds a new MapBuilding from the name and rotation. That
	/// object is dropped and null returned when no square lies under pos.
	/// </summary>
	public MapBuilding CreateBuildingCustomRot(string buildName, Vector2 pos, int rot)

	{

		

		print("IN BUILDING LOGIC CUSTOM " + pos + " %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");


		MapBuilding theBuilding = new MapBuilding();

		theBuilding.Src = buildName;

		theBuilding.Rotation = rot;

		

		int mSquareX = 0;

		int mSquareY = 0;
		
		MapSquare mSquare = instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y));
		
		
		if(mSquare != null)
		{
			
			// mSquareX and mSquareY feed only the log line. Placement uses mSquare.Position
			// directly.
			mSquareX = mSquare.Position.Micro_x;
			
			mSquareY = mSquare.Position.Micro_y;

			
			print("MICRO POS " + mSquareX + "  " + mSquareY);
		}
		
		else
		{
		
			print("SQUARE NOT FOUND");

			return null;
			
			
		}
		

		
		theBuilding.Position = mSquare.Position;
		
		

		editorScenario.GameState.Map.AddChild(theBuilding);

		editorScenario.GameState.CacheMap();

		return theBuilding;





	}

	public void CreateUnitCustomRot(string unitName, Vector2 pos, Direction45 dir)
	{

		

		print("IN UNIT LOGIC CUSTOM " + pos + " %%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%");


		int mSquareX = 0;

		int mSquareY = 0;

		
		
		MapSquare mSquare = instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y));
		
		
		if(mSquare != null)
		{

			
			mSquareX = mSquare.Position.Micro_x;
			
			mSquareY = mSquare.Position.Micro_y;

			

			print("MICRO POS " + mSquareX + "  " + mSquareY);
		}
		
		else
		{
			
			print("SQUARE NOT FOUND");
			
			
		}


		
		// This re-cache runs whether or not a square was found.
		editorScenario.GameState.Map = worldMap;

		editorScenario.GameState.CacheMap();




	}


	/// <summary>
	/// 
	/// ////// CREATE A NEW GAMESTATE FOR THE SCENARIO
	/// </summary>

	public void CreateScenario(Map map)
	{

		// Replaces any current editorScenario with a fresh one built on map. It applies the stored
		// setter values and side settings, attaches the fake recruitment tiles, then refreshes the
		// condition pop-up and enables clicks.
		print("NEW SCENARIO");

		editorScenario = new Scenario();

		editorScenario.Src = "Default";

		print("NEW GAME STATE");


		editorScenario.GameState = new GameState(map);
		
		Debug.Log("MAP " + map.FindFirst<MapTile>(x => x.Id == 1).Position);

		Debug.Log("GAMESTATE " + editorScenario.GameState.ToXmlString());



		// Both armies get the same recruit budget.
		editorScenario.GameState.Armies[0].Points = recruitPoints;
		
		editorScenario.GameState.Armies[1].Points = recruitPoints;

		editorScenario.GameState.LastTurn = rounds;

		editorScenario.GameState.IsMultiplayer = isMultiplayer;



		// In single player the side comes from the start panel's germanBox toggle. That side gets
		// own side, initiative and the first turn, and the other side becomes the default winner.
		// Multiplayer skips this step; GetScenarioString sets those fields on export instead.
		if(!isMultiplayer)
		{

			if(StartPanelHandler.instance.germanBox.value)
			{

				editorScenario.GameState.OwnSide = PlayerSide.GERMAN;

				editorScenario.GameState.TurnInitiative = PlayerSide.GERMAN;
				
				
				editorScenario.GameState.TurnSide = PlayerSide.GERMAN;
				
				editorScenario.GameState.DefaultWinner = PlayerSide.ALLIES;

				editorScenario.GameState.ScenarioTimeOfDay = 5;
			}
	        
	        else
	        {

				editorScenario.GameState.OwnSide = PlayerSide.ALLIES;

				editorScenario.GameState.TurnInitiative = PlayerSide.ALLIES;
				
				editorScenario.GameState.TurnSide = PlayerSide.ALLIES;
				
				editorScenario.GameState.DefaultWinner = PlayerSide.GERMAN;

				editorScenario.GameState.ScenarioTimeOfDay = 5;
	        }
		}
		

		
		print("CREATE NEW GAME STATE");
		

		foreach(MapSquare square in editorScenario.GameState.Squares)
		{
		}
		

		foreach(Army army in editorScenario.GameState.Armies)
		{

			print("ARMY IS " + army.PlayerSide);
		}

		// New fake tiles are made on every call: the German one goes to army 0 and the Allies one
		// to army 1.
		fakeGermanTile = new RecruitmentTile();

		fakeGermanTile.Src = "TILE_FAKE_GERMAN";

		instance.editorScenario.GameState.Armies[0].AddChild(fakeGermanTile);

		fakeAlliesTile = new RecruitmentTile();
		
		fakeAlliesTile.Src = "TILE_FAKE_ALLIES";

		instance.editorScenario.GameState.Armies[1].AddChild(fakeAlliesTile);


		ConditionPanelManager.instance.SetPopUpList();

		ControllerManager.instance.ActiveClick(true);
	}


	/// <summary>
	/// /// SPIT OUT THE GAMESTATE
	/// </summary>
	/// <returns>The scenario string.</returns>

	public string GetScenarioString()
	{
		
		// This logs the XML as it stands before the export changes below.
		print("XML IS " + editorScenario.ToXmlString());


		// Multiplayer exports always give Allies the first turn and the initiative, make Germans
		// the default winner and set time of day to 5. These writes stay in editorScenario after
		// the call.
		if(editorScenario.GameState.IsMultiplayer)
		{

			editorScenario.GameState.TurnSide = PlayerSide.ALLIES;

			editorScenario.GameState.TurnInitiative = PlayerSide.ALLIES;
			
			editorScenario.GameState.DefaultWinner = PlayerSide.GERMAN;

			editorScenario.GameState.ScenarioTimeOfDay = 5;

		}
		
		
		// Every recruitment tile not visible in the editor gets OrderStars set to 1 before
		// serializing.
		foreach(Army army in editorScenario.GameState.Armies)
		{
			List<RecruitmentTile> fakeTiles = army.RecruitmentTiles.FindAll(x => !x.VisibleInEditor);

			foreach(RecruitmentTile fTile in fakeTiles)
			{
				fTile.OrderStars = 1;
			}
		}
		
		editorScenario.GameState.DoBackup();
		
		// Serialization happens after the backup and the changes above, so they appear in the
		// returned XML.
		return editorScenario.ToXmlString();
	}




	/// <summary>
	/// Rebuilds the whole editor from scenario XML. Clicks are disabled while loading and enabled
	/// again at the end. Any name not parsing as an int makes int.Parse throw partway through.
	/// </summary>
	public void LoadScenario(string sc)
    {

		recruitXML = (TextAsset)Resources.Load("XML/MAPS/RECRUIT");

        editorScenario = new Scenario();

		ControllerManager.instance.ActiveClick(false);

		editorScenario.LoadFromXml(sc);


		print("OWN SIDE IS " + editorScenario.GameState.OwnSide.ToString());



	
		// The layout codes 1 to 6 follow the same size order as CreateWorldMap: 2x1, 1x2, 1x3,
		// 2x2, 3x2, 2x3. Integer division turns a 21x14 map into 3x2, which is code 5. Unmatched
		// sizes keep code 1.
		int mapType = 1;

		if(editorScenario.GameState.Map.Width/7 == 2 && editorScenario.GameState.Map.Height/7 == 1)
		{

			mapType = 1;
		}


		else if(editorScenario.GameState.Map.Width/7 == 1 && editorScenario.GameState.Map.Height/7 == 2)
		{


			mapType = 2;
		}


		else if(editorScenario.GameState.Map.Width/7 == 1 && editorScenario.GameState.Map.Height/7 == 3)
		{

			print ("IN IDEX 3");
			
			mapType = 3;
		}


		else if(editorScenario.GameState.Map.Width/7 == 2 && editorScenario.GameState.Map.Height/7 == 2)
		{
			

			print ("IN IDEX 4");
			mapType = 4;
		}


		else if(editorScenario.GameState.Map.Width/7 == 3 && editorScenario.GameState.Map.Height/7 == 2)
		{
			mapType = 5;
		}


		else if(editorScenario.GameState.Map.Width/7 == 2 && editorScenario.GameState.Map.Height/7 == 3)
		{
			mapType = 6;
		}


		print("CREATE WORLD MAP");

		// The 3D map is built first. Buildings and then each army's units are placed on it
		// afterwards.
		Map3dManager.instance.Create3DMapFromLoad(mapType);

		Map3dManager.instance.CreateBuildingsFromLoad(editorScenario.GameState.Map.FindAll<MapBuilding>());



		MenuManager.instance.OnLoadDeploySide1(editorScenario.GameState.Armies[0].FindAll<Unit>());
		
		MenuManager.instance.OnLoadDeploySide2(editorScenario.GameState.Armies[1].FindAll<Unit>());





		List<RecruitmentTile> tiles = editorScenario.FindAll<RecruitmentTile>();

		

		List<UnitEnum>[] placedList;

		Dictionary<int, string> whichUnits = new Dictionary<int, string>();







		// In multiplayer, only tiles visible in the editor are sent to the menu, while the fake
		// tiles are captured by Src.
		if(editorScenario.GameState.IsMultiplayer)
		{


			foreach(RecruitmentTile tile in tiles)
			{

				

				print("ADD REC " + tile.Name);

				if(tile.VisibleInEditor)
				{

					MenuManager.instance.SetUpRecruitTileFromLoad(tile);
				}
								
				if(tile.Src == "TILE_FAKE_GERMAN")
				{
					
					fakeGermanTile = tile;
				}
				
				if(tile.Src == "TILE_FAKE_ALLIES")
				{
					
					fakeAlliesTile = tile;
				}
				
				


			}
		}

		else
		{
			List<RecruitmentOption> recruitOptions = editorScenario.GameState.FindAll<RecruitmentOption>();

			// In single player the four panels are switched on only while options and units are
			// set up, and switched off again below.
			MenuManager.instance.unitBoxPanelSide1.SetActive(true);
			
			MenuManager.instance.unitBoxPanelSide2.SetActive(true);

			MenuManager.instance.optionBoxPanelSide1.SetActive(true);
			
			MenuManager.instance.optionBoxPanelSide2.SetActive(true);

			
			foreach(RecruitmentOption option in recruitOptions)
			{
				print("IS BOX ACTIVE " + MenuManager.instance.unitBoxPanelSide1.activeSelf);

				MenuManager.instance.SetUpRecruitOptionFromLoad(option);
			}


			List<Unit> units = editorScenario.GameState.Armies[0].FindAll<Unit>();

			foreach(Unit unit in units)
			{
				print("IS BOX ACTIVE " + MenuManager.instance.unitBoxPanelSide2.activeSelf);

				MenuManager.instance.SetUpUnitFromLoad(unit);
			}


			units = editorScenario.GameState.Armies[1].FindAll<Unit>();
			
			foreach(Unit unit in units)
			{
				print("IS BOX ACTIVE " + MenuManager.instance.unitBoxPanelSide2.activeSelf);

				MenuManager.instance.SetUpUnitFromLoad(unit);
			}

			
			MenuManager.instance.unitBoxPanelSide1.SetActive(false);
			
			MenuManager.instance.unitBoxPanelSide2.SetActive(false);

			MenuManager.instance.optionBoxPanelSide1.SetActive(false);
			
			MenuManager.instance.optionBoxPanelSide2.SetActive(false);
		}


		// This runs in both modes, so the fake-tile fields are set even for single player. If a
		// Src appears more than once, the last match wins.
		foreach(RecruitmentTile tile in editorScenario.FindAll<RecruitmentTile>())
		{

			if(tile.Src == "TILE_FAKE_GERMAN")
			{
				
				fakeGermanTile = tile;
			}
			
			if(tile.Src == "TILE_FAKE_ALLIES")
			{
				
				fakeAlliesTile = tile;
			}

		}




		// Each Item in the state gets its own 3D object.
		List<Item> items = editorScenario.GameState.FindAll<Item>();

		foreach(Item anItem in items)
		{

			Map3dManager.instance.CreateObject(anItem);

		}



		// Conditions are grouped by Name, which must parse as an int. With names "3", "3", "5",
		// each "3" finds the other and loads as a pair with the arguments swapped, so the pair is
		// loaded twice. "5" finds no partner and loads on its own.
		bool addCond = true;

		foreach(Condition cond in editorScenario.GameState.ConditionSet.Conditions)
		{

			addCond = true;

			print("LOAD COND " + cond.Action.ToString() + " &&&&&&&&&&&&&&&&&&&&&&&&&&&&");

			foreach(Condition cond2 in editorScenario.GameState.ConditionSet.Conditions)
			{
				

				if(cond != cond2)
				{
					
					if(cond.Name == cond2.Name)
					{

						ConditionPanelManager.instance.LoadConditionFromGameState(cond, cond2, int.Parse(cond.Name));

						addCond = false;

						break;
					}
				}
			}
			
			if(addCond)
			{
				
				
				print("LOAD SINGLE COND");
				
				
				ConditionPanelManager.instance.LoadConditionFromGameState(cond, int.Parse(cond.Name));

			}



		}




		ConditionPanelManager.instance.SetPopUpList();

		ControllerManager.instance.ActiveClick(true);



    }
	
	
	
	//SET UP THE MAP TILES FIRST AFTER THE MAP FILE IS CREATED / LOADED

	public void SetUpMapTiles()
	{

		
		// Call this after the map is created or loaded. It adopts the state's map as worldMap and
		// rebuilds mapTiles for ChangeMap and Map3dManager.
		worldMap = editorScenario.GameState.Map;
		
		mapTiles = new MapTile[editorScenario.GameState.Map.Width / 7 * editorScenario.GameState.Map.Height / 7];

		// Sorting by Y and then X restores the row-major order CreateWorldMap uses. For example,
		// tiles at (7,0), (0,7) and (0,0) become (0,0), (7,0), (0,7).
		List<MapTile> tilesSorted = editorScenario.GameState.Map.FindAll<MapTile>().OrderBy(tile => tile.Position.Y).ThenBy(tile => tile.Position.X).ToList();


		mapTiles = tilesSorted.ToArray();


		foreach(MapTile tile in mapTiles)
		{
			
			print("TILE " + tile.Src + " IS ROT " + tile.Rotation);

		}

		print("SET UP MAPTILES");

		Map3dManager.instance.SetMapTiles (mapTiles);

	}
	
	
	
	
	
	

	//
	// RECRUITMENT TILES AND OPTIONS
	//
	


	public void AddRecruitTile(RecruitmentTile newTile)
	{
		
		// The army index is the tile's PlayerSide cast to int. CreateScenario likewise puts the
		// German fake tile in army 0.
		editorScenario.GameState.Armies[(int)newTile.PlayerSide].AddChild(newTile);
		
		
	}
	
	
	
	

	
	
	

	public void AddUnity(string unitName)
	{

	}



	

	
	public void AddRecruitOption(RecruitmentTile recTile, int areaID, RecruitmentOption recOption)

	{
		
		
		
		
		// areaID must be a valid index into the tile's RecruitmentSlots. This overwrites whatever
		// option that slot held.
		recTile.RecruitmentSlots[areaID].RecruitmentOption = recOption;
		
		
	}
	
	
	

	/// <summary>
	/// Puts only the first unit whose Src matches onto sq. If no unit matches, nothing changes.
	/// </summary>
	public void PositionUnitOnMap(string unName, MapSquare sq)
	{
		
		
		List<Unit> units = gameState.FindAll<Unit>();
		
		foreach(Unit unit in units)
		{
			
			if(unit.Src == unName)
			{
				
				unit.Square = sq;
				
				break;
				
			}
			
			
			
		}
		
		
	}

	

	

    /// <summary>
    /// Returns the terrain of the map square at a micro position. A building, any other entity or
    /// an empty spot all give NOT_SET.
    /// </summary>
    public MapTerrainType QueryOnPosition(int xPos, int yPos)
    {



		print("MAP ENTITY AT " + xPos + "  " + yPos);


        MapEntity bEnt = editorScenario.GameState.Map.GetMapEntityAt(MapPoint.FromMicro(xPos, yPos));



        if (bEnt  != null)
        {



			MapSquare mSq = null;
			
			MapBuilding mBuild = null;



			// The cast is chosen by XmlTag, so any entity type besides these two leaves both
			// locals null.
			if(bEnt.XmlTag == "MAPSQUARE")
			{


				mSq = (MapSquare)bEnt;

			}



			else if(bEnt.XmlTag == "MAPBUILDING")
			{


				mBuild = (MapBuilding)bEnt;

			}



			if(mSq != null)
			{


				print("MS IS " + mSq.Position.X + "   " + mSq.Position.Y);

				return mSq.TerrainType;

			}


			else
			{


				return MapTerrainType.NOT_SET;
			}



        }

		print("NOT SEEEET");

        return MapTerrainType.NOT_SET;


    }



	
	
	public MapTile GetTileAtPoint(int posX, int posY)
	{
		
		
		// This uses the same four-part MapPoint form as tile positions, with the last two parts
		// zero.
		MapTile tile = editorScenario.GameState.Map.GetMapEntityAt<MapTile>(new MapPoint(posX, posY, 0, 0));
		
		return tile;
		
		
		
	}




	/// <summary>
	/// ///// UI STUFF
	/// </summary>
	

	public void SetRecruitPoints(int p)
	{
		
		
		recruitPoints = p;
		
	}
	
	public void SetRounds(int r)
	{
		
		rounds = r;
		
	}
	

	public void SetIsMultiplayer(bool b)
	{
		
		isMultiplayer = b;
		
	}



	void OnGUI () {



		// While S is held, this logs the export. Each call runs GetScenarioString, so the export
		// changes and backup are applied again.
		if(Input.GetKey(KeyCode.S))
		{


			Debug.Log("SCENARIO XML: ");


			Debug.Log(instance.GetScenarioString());

			
			// ResetInputAxes makes the held key read as released for a frame, which stops the dump
			// from repeating every GUI pass.
			Input.ResetInputAxes();



		}



		
	}


	
}
