/*
 * Holds one match's state as an XML-serialised entity: game parameters, armies, units, items,
 * conditions, the map and a queue of recorded actions. Lists found by searching the child tree are
 * cached lazily and cleared by OnCache. CacheMap builds a micro-coordinate grid of map entities,
 * the square and building arrays and the links between squares, and the position queries rely on
 * it once IsMapCached is set. LoadFromXml resolves references, caches the map and then snapshots
 * the state with DoBackup. AddToXml writes that snapshot with the live action queue, and
 * LoadFromBackup rebuilds a separate GameState from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

public class GameState : XmlGameEntity
{
	/// <summary>
	/// Each constructor increments this counter and logs it, so it counts creations across all
	/// instances.
	/// </summary>
	public static int nInstances;

	/// <summary>
	/// Indexed [micro_x, micro_y], sized 2*Width by 2*Height, and filled only by CacheMap.
	/// </summary>
	private MapEntity[,] foremostEntities;

	private List<Unit> unitsCache;

	private List<Item> itemsCache;

	private Army[] armyCache;

	public ConditionSet conditionSetCache;

	private Map map;

	public Unit[,] unitAtPosition;

	public delegate void DoneActionEvent (PlayerAction action);

	public event DoneActionEvent OnDoneAction;

	public GameState()
	{
		nInstances++;
		UnityEngine.Debug.Log("CREATING GAMESTATE: " + nInstances);
	}

	public GameState(Map map)
	{
		// Goes through the Map setter, so the map is attached as a child and the grid is cached
		// during construction.
		Map = map;
		nInstances++;
		UnityEngine.Debug.Log("CREATING GAMESTATE: " + nInstances);
	}

	/// <summary>
	/// One static set shared by every instance and returned through XmlChildTags.
	/// </summary>
	private static HashSet<string> xmlChildTags = new HashSet<string> {
		"ARMY", 
		"RECRUITMENT_TILE", 
		"RECRUITMENT_SLOT", 
		"RECRUITMENT_OPTION", 
		"UNIT", 
		"UNITSIDE", 
		"UNITWEAPON", 
		"ITEM",
		"CHATMESSAGE",
		"MAP", 
		"MAPTILE", 
		"MAPBUILDING", 
		"MAPSQUARE", 
		"CONDITIONS", 
		"CONDITION", 
		"CONSEQUENCE", 
		"ACTIONQUEUE",
		"ACTIONRECORD",
		"PLAYERACTION",
		"TUTORIAL"
			
	};

	public override HashSet<string> XmlChildTags {
		get {
			return xmlChildTags;
		}
	}

	public override string XmlTag {
		get {
			return "GAMESTATE";
		}
	}
		
	/// <summary>
	/// The null check means that when nothing is subscribed the action is dropped without an
	/// exception.
	/// </summary>
	public void ReportAction(PlayerAction action ){
		if(OnDoneAction != null){
			OnDoneAction(action);
		}
	}

	public bool IsAI { get; set; }

	// game parameters
	[XmlGameProperty]
	public int GoldForVictory { get; set; }

	[XmlGameProperty]
	public bool ShowTutorialFireWindows { get; set; }

	[XmlGameProperty]
	public Phase Phase { get; set; }

	[XmlGameProperty]
	public PlayerSide TurnSide { get; set; }

	[XmlGameProperty]
	public int TurnCount { get; set; }

	[XmlGameProperty]
	public bool IsTutorial { get; set; }

	[XmlGameProperty]
	public int LastTurn { get; set; }

	[XmlGameProperty]
	public PlayerSide? DefaultWinner { get; set; }

	[XmlGameProperty]
	public bool CanWinAtPoints { get; set; }

	[XmlGameProperty]
	public PlayerSide TurnInitiative { get; set; }

	[XmlGameProperty]
	public PlayerSide? OwnSide { get; set; }

	[XmlGameProperty]
	public int ActivationCount { get; set; }

	[XmlGameProperty]
	public int ActivationStep { get; set; }

	[XmlGameProperty]
	public int ActionCount { get; set; }

	[XmlGameProperty]
	public PlayerSide? Winner { get; set; }

	[XmlGameProperty]
	public Condition WinnerCondition { get; set; }

	[XmlGameProperty]
	public ReasonForVictory ReasonForVictory { get; set; }

	[XmlGameProperty]
	public bool IsMultiplayer { get; set; }

	[XmlGameProperty]
	public bool isRaining { get; set; }

	[XmlGameProperty]
	public bool IsDirectionSouth { get; set; }

	[XmlGameProperty]
	public bool IgnoreTutorial { get; set; }

	[XmlGameProperty]
	public bool IgnoreBaseBluffOrder { get; set; }

	[XmlGameProperty]
	public PlayerSide? VictoryEmitter { get; set; }

	[XmlGameProperty]
	public int? PointsForSideObjective { get; set; }

	/// <summary>
	/// Named by the DefaultProperty of ScenarioTimeOfDay's attribute below.
	/// </summary>
	public static int ScenarioTimeOfDay_Default = 4;
	
	[XmlGameProperty(DefaultProperty="ScenarioTimeOfDay_Default")]
	public int ScenarioTimeOfDay { get; set; }

	protected XmlNode XmlBackup { get; set; }

	public bool IsMapCached { get; set; }

	/// <summary>
	/// Depends only on ReasonForVictory; Winner is not consulted.
	/// </summary>
	public bool IsGameOver {
		get {
			return ReasonForVictory != ReasonForVictory.NO_VICTORY;
		}
	}

	public MapBuilding[] Buildings { get; private set; }

	public MapSquare[] Squares { get; private set; }

	public Dictionary<int, LOSCache> LosCaches { get; set; }

	public static System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

	public List<Unit> Units
	{
		get
		{
			// With caching off, the tree is searched again on every call and the cache is
			// overwritten. The filter drops Item entities, so Units and Items never share an
			// entry.
			if (IsCachingEnabled && unitsCache != null)
				return unitsCache;
			
			return unitsCache = FindAll<Unit>(x => !(x is Item), null, true);
		}
	}

	public List<Item> Items { 
		get
		{
			if (IsCachingEnabled && itemsCache != null)
				return itemsCache;
			
			return itemsCache = FindAll<Item>(null, null, true);		
		}
	}

	public static long getUnitAtCount = 0;

	public Army[] Armies
	{
		get
		{
			if (IsCachingEnabled && armyCache != null)
				return armyCache;
			
			// Always two slots, indexed by PlayerSide cast to int. The first army found for a side
			// is used, and a missing one is created and attached, so this getter can add children.
			Army[] arr = new Army[2];
			for (int i = 0; i < 2; i++) {
				List<Army> armies = FindAll<Army>(x => (int)x.PlayerSide == i, null, false);
				if (armies.Count > 0) {
					arr [i] = armies [0];
				} else {
					arr [i] = new Army { PlayerSide = (PlayerSide)i };
					AddChild(arr [i], false, false);
				}
			}
			return armyCache = arr;
		}
	}

	public Army CurrentTurnArmy
	{
		get
		{
			return Armies [(int)TurnSide];
		}
	}

	public Army CurrentTurnEnemyArmy
	{
		get
		{
			return Armies [(int)TurnSide.Enemy()];
		}
	}

	public Army OwnArmy { 
		get
		{
			// OwnSide.Value throws when OwnSide is null, so OwnArmy and EnemyArmy need OwnSide
			// set.
			return Armies [(int)OwnSide.Value];
		}
	}

	public Army EnemyArmy
	{
		get {
			return Armies [(int)OwnSide.Value.Enemy()];
		}
	}

	public TutorialItem CurrentTutorialItem {
		get {
			if (IgnoreTutorial)
				return null;
			// Returns the first unreached item that matches the current turn count, turn side,
			// phase and activation count. AI-type items count only when their side equals OwnSide.
			return FindFirst<TutorialItem>(x=>(x.TurnSide == OwnSide || x.Type != TutorialItemType.AI) && (x.IsReached == false && x.TurnCount == TurnCount && x.TurnSide == TurnSide && x.Phase == Phase) == true && x.ActivationCount == ActivationCount, true);
		}
	}

	public ConditionSet ConditionSet {
		get {
			if (IsCachingEnabled && conditionSetCache != null)
				return conditionSetCache;
			
			// When none exists, a ConditionSet is created and attached as a child.
			ConditionSet set = FindFirst<ConditionSet>(null, false);
			if (set == null) {
				if (Armies == null)
					return null;
				set = new ConditionSet();
				AddChild(set, false, false);
			}
			return conditionSetCache = set;
		}
	}

	public Dictionary<MapSquare, HashSet<MapSquare>> ZocsForSquares { get; private set; }

	public Map Map {
		get {
			// Found lazily as the first Map child and kept in the field.
			if (map == null)
				map = (Map)children.Find(x => x is Map);
			return map;
		}
		set {
			// Detaches the current map, attaches the new one, clears IsMapCached and rebuilds
			// every map cache. With a null value CacheMap does nothing.
			RemoveChild(Map, false);
			AddChild(value, false, false);
			map = value;
			IsMapCached = false;
			CacheMap();
		}
	}

	public void CacheMap() {
		if (Map != null) {
			UnityEngine.Debug.Log ("Recaching");
			// Positions are in micro coordinates, so a 10x8 map gives a 20x16 grid.
			foremostEntities = new MapEntity[2 * Map.Width, 2 * Map.Height];
			List<MapSquare> squares = new List<MapSquare> (Map.Width * Map.Height);
			for (int y = 0; y < Map.Height * 2; y++) {
				for (int x = 0; x < Map.Width * 2; x++) {
					MapEntity point = Map.GetMapEntityAt (MapPoint.FromMicro (x, y));
					foremostEntities [x, y] = point;
					// A square can cover several micro cells, so the Contains check keeps each
					// square once in Squares.
					if (point.XmlTag == "MAPSQUARE" && !squares.Contains ((MapSquare)point)) {
						squares.Add ((MapSquare)foremostEntities [x, y]);
					}
				}
			}
			Squares = squares.ToArray ();

			foreach (MapSquare x in Squares) {
				// Every square gets an empty Units list here, and the positioning loop below
				// refills them.
				x.Units = new List<Unit> (2);
			}
			Buildings = Map.FindAll<MapBuilding> (null, null, true).ToArray ();
			// Must run after Squares and foremostEntities are filled, because links look
			// neighbours up through GetMapSquareAt.
			CreateLinks ();

			// Set before positioning, so lookups made while units are placed use the square grid.
			IsMapCached = true;

			LongUnits = Units.Where (x => x.Length > 1).ToList ();

			//Positioning
			foreach (Unit unit in Units) {
				// The self-assignment runs the Square setter for each unit after the square lists
				// were reset above.
				unit.Square = unit.Square;
			}
		}
	}

	/// <summary>
	/// Clears only the lazy entity caches so that the next access searches again; the map caches
	/// and actionsQueue are kept.
	/// </summary>
	protected override void OnCache ()
	{
		base.OnCache ();
		unitsCache = null;
		itemsCache = null;
		armyCache = null;
		conditionSetCache = null;
	}

	public MapEntity GetMapEntityAt(MapPoint point) {
		// Unlike the int overload there is no bounds check, so an off-map point throws
		// IndexOutOfRangeException.
		return foremostEntities [point.Micro_x, point.Micro_y];
	}

	public MapEntity GetMapEntityAt(int micro_x, int micro_y) {
		return Map.Contains (micro_x, micro_y) ? foremostEntities [micro_x, micro_y] : null;
	}


	public Unit GetUnitAt(MapPoint position)
	{
		getUnitAtCount++;
		// Before the map is cached, units are scanned for a Front or Rear at the position.
		// Afterwards the first unit in that square's list is returned, or null if the list is
		// empty or the cell is not a square.
		if (IsMapCached == false) {
			foreach (Unit u in Units) {
				if ((u.Front != null && u.Front.Position == position) || (u.Rear != null && u.Rear.Position == position)) {
					return u;
				}
			}
			return null;
		}
		var square = GetMapSquareAt (position);
		if (square == null)
			return null;
		var units = square.Units;
		return (units.Count > 0 ? units [0] : null);
	}

	public Unit GetUnitAt(int micro_x, int micro_y)
	{
		getUnitAtCount++;
		if (IsMapCached == false) {
			foreach (Unit u in Units) {
				if ((u.Front != null && u.Front.Contains(micro_x, micro_y)) || (u.Rear != null && u.Rear.Contains(micro_x, micro_y))) {
					return u;
				}
			}
			return null;
		}
		var square = GetMapSquareAt (micro_x, micro_y);
		if (square == null)
			return null;
		var units = square.Units;
		return (units.Count > 0 ? units [0] : null);
	}

	//Caches all 2-hex units for faster Facing calcultions
	public List<Unit> LongUnits { get; set; }

	/// <summary>
	/// A linear scan over Items that returns a new list, empty when nothing matches.
	/// </summary>
	public List<Item> GetItemsAt (MapPoint position)
	{
		List<Item> retItems = new List<Item> ();
		foreach (Item item in Items) {
			if (item.Square != null && item.Square.Position == position) {
				retItems.Add (item);
			}
		}
		return retItems;
	}

	private void CreateLinks ()
	{
		// Every square is reset before any is processed, because processing one square also adds
		// links to its neighbours.
		foreach (MapSquare source in Squares) {
			source.mapLinks = new Dictionary<MapPoint, MapLink> ();
			source.losBlocks = new HashSet<MapPoint> ();
			source.mapLOSPenalties = null;
		}
		foreach (MapSquare source in Squares) {
			CalculateLinksForSquare (source);
		}
	}

	public MapSquare GetMapSquareAt (MapPoint position)
	{
		MapEntity foremostEntity = null;
		if (Map.Contains (position))
			foremostEntity = foremostEntities [position.Micro_x, position.Micro_y];

		// Returns null outside the map or where the foremost entity is not a square, such as a
		// building.
		return (foremostEntity != null && foremostEntity.XmlTag == "MAPSQUARE" ? (MapSquare)foremostEntity : null);
	}

	public MapSquare GetMapSquareAt (int micro_x, int micro_y)
	{
		MapEntity foremostEntity = null;
		if (Map.Contains (micro_x, micro_y))
			foremostEntity = foremostEntities [micro_x, micro_y];

		return (foremostEntity != null && foremostEntity.XmlTag == "MAPSQUARE" ? (MapSquare)foremostEntity : null);
	}

	private void CalculateLinksForSquare (MapSquare source)
	{
		foreach (MapLink baseLink in source.GetBaseLinks()) {
			MapSquare destination = GetMapSquareAt (source.Position + baseLink.delta);
			if (destination == null)
				continue;
			// A room can be linked only from a square of the same building.
			if (destination.TerrainType == MapTerrainType.ROOM && destination.Building != null && destination.Building != source.Building)
				continue;
			//Bocage diagonal blocking
			if (source.TerrainType != MapTerrainType.BOCAGE && destination.TerrainType != MapTerrainType.BOCAGE) {
				MapPoint delta = destination.Position - source.Position;
				// For source (3,3) and destination (4,4), the cells (3,4) and (4,3) are checked.
				// If both are bocage, a two-way LOS block is recorded and the link is skipped.
				if (Math.Abs (delta.X) == 1 && Math.Abs (delta.Y) == 1) {
					MapSquare sq1 = GetMapSquareAt (new MapPoint (source.Position.X, destination.Position.Y));
					MapSquare sq2 = GetMapSquareAt (new MapPoint (destination.Position.X, source.Position.Y));
					if (sq1 != null && sq1.TerrainType == MapTerrainType.BOCAGE && sq2 != null && sq2.TerrainType == MapTerrainType.BOCAGE) {
						source.AddLosBlockTo (destination);
						destination.AddLosBlockTo (source);
						continue;
					}
				}
			}

			// Links are added in both directions, so each neighbouring pair is visited from both
			// ends.
			source.AddLinkTo (destination, baseLink.type);
			destination.AddLinkTo (source, baseLink.type);

		}

		// Relative penalty deltas become absolute positions keyed by target. Dictionary.Add throws
		// if two deltas give the same position.
		if (source.baseMapLOSPenalties != null) {
			source.mapLOSPenalties = new Dictionary<MapPoint, MapLOSPenalty> (source.baseMapLOSPenalties.Length);
			foreach (MapLOSPenalty p in source.baseMapLOSPenalties) {
				source.mapLOSPenalties.Add (source.Position + p.delta, p);
				if (p.safeDeltas != null) {
					p.safePositions = new HashSet<MapPoint> ();
					foreach (MapPoint d in p.safeDeltas) {
						p.safePositions.Add (source.Position + d);
					}
				}
			}
		}

	}

	/// <summary>
	/// Needs CacheMap to have run first, since it reads mapLinks, and every counted unit must have
	/// a Square.
	/// </summary>
	public void CalculateZocsForSquares ()
	{
		foreach (MapSquare square in Squares) {
			square.ClearZoc ();
		}

		foreach (Unit unit in Units) {
			// Only infantry that is not an NPC, not destroyed and not suppressed exerts ZoC.
			if (unit.UnitType != UnitType.INFANTRY || unit.IsNpc)
				continue;

			if (unit.IsDestroyed)
				continue;

			if (unit.SuppressedCount > 0)
				continue;

			foreach (MapLink link in unit.Square.mapLinks.Values) {
				// Links leaving a building add no ZoC.
				if (link.source.Building != null && link.destination.Building != link.source.Building)
					continue;

				link.destination.AddZocOwner (unit);

			}
		}

	}

	private ActionQueue actionsQueue = null;

	public ActionQueue ActionsQueue {
		get {
			if (IsCachingEnabled && actionsQueue != null)
				return actionsQueue;
			// If the queue is missing, one is created and the getter calls itself to find it. With
			// caching off the tree is searched on every access.
			actionsQueue = FindFirst<ActionQueue> (null, false);
			if (actionsQueue == null) {
				AddChild (new ActionQueue (), false, false);
				actionsQueue = ActionsQueue;
			}
			return actionsQueue;
		}
		set {
			// Records are detached before being added so each keeps a single parent. A null value
			// only empties the queue.
			ActionsQueue.RemoveAll ();
			if (value != null) {
				foreach (ActionRecord action in value.Actions) {
					action.Detach (false);
					ActionsQueue.AddChild (action, false, false);
				}
			}
		}
	}

	public void AddAction(PlayerAction action)
	{
		ActionsQueue.AppendAction (action);
	}

	public void RemoveLastAction()
	{
		ActionsQueue.RemoveLastAction ();
	}

	public void EmptyActions()
	{
		ActionsQueue.RemoveAll ();
	}

	public override void AddToXml (XmlNode parentNode, XmlGameEntity root)
	{
		// Every PlayerAction is detached for good before writing, so none is serialised.
		List<PlayerAction> actions = FindAll<PlayerAction> (null, null, false);
		foreach (PlayerAction a in actions) {
			a.Detach (false);
		}
		if (XmlBackup == null)
			base.AddToXml (parentNode, root);
		else {
			XmlNode queue;
			// Removes ACTIONQUEUE nodes from the snapshot and appends the live queue in their
			// place, so saves carry the current actions.
			while ((queue = XmlBackup.SelectSingleNode ("//ACTIONQUEUE")) != null) {
				XmlBackup.RemoveChild (queue);
			}
			ActionsQueue.AddToXml (XmlBackup, root);
			XmlNode backup = parentNode.OwnerDocument.ImportNode (XmlBackup, true);
			parentNode.AppendChild (backup);
		}
	}

	public override void LoadFromXml (XmlNode rootNode, XmlGameEntity root, bool loadChildren, bool isEditMode)
	{
		XmlBackup = null;
		// References are resolved only after the base load has created every child.
		base.LoadFromXml (rootNode, root, loadChildren, isEditMode);
		if (root.referencesToResolve != null) {
			foreach (XmlGameEntityReference entity in root.referencesToResolve) {
				entity.Resolve (root);
			}
		}
		// The flag stops DoBackup from emptying the action queue that was just loaded, and it is
		// reset afterwards.
		Scenario s = root as Scenario;
		if (s != null)
			s.AvoidActionQueueDeletionAtBackup = true;
		IsMapCached = false;
		CacheMap ();
		DoBackup ();
		if (s != null)
			s.AvoidActionQueueDeletionAtBackup = false;
	}

	public GameState LoadFromBackup ()
	{
		// A fresh Scenario parent lets Root resolve during loading. This needs XmlBackup, which is
		// set by DoBackup or LoadFromXml.
		GameState gameState = new GameState ();
		Scenario scenario = new Scenario ();
		scenario.AddChild (gameState, false, false);
		gameState.LoadFromXml (XmlBackup, gameState.Root, true, false);
		gameState.IsMapCached = false;
		gameState.CacheMap ();
		gameState.IsCachingEnabled = true;
		return gameState;
	}

	public void DoBackup ()
	{
		// Clearing the snapshot first makes AddToXml serialise the live tree, and the dummy root's
		// first child is the written element.
		XmlBackup = null;
		XmlElement dummy = xmlDoc.CreateElement ("xmlDummyRoot");
		AddToXml (dummy, null);
		XmlBackup = dummy.FirstChild;
		Scenario s = Parent as Scenario;
		// The queue is emptied after the snapshot unless the parent Scenario has set its flag.
		if (s == null || !s.AvoidActionQueueDeletionAtBackup)
			ActionsQueue.RemoveAll ();
	}


}
