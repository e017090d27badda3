/*
 * Runs a two-step army pick: selectionState 0 picks the player's own army, state 1 picks the
 * enemy's, and CurrentSide flips with it. Start seeds a random index per side, builds a default
 * scenario if none exists, filters armies for the side and shows the first one after a short
 * delay. Arrow buttons wrap through the filtered list, and SwitchArmy swaps the choice into the
 * shared PanelQuickMenu.Scenario game state and rebuilds the recruit grid. Play in state 1 calls
 * StartNewGame, which adds conditions, drops bonus items and prizes, deploys both armies and loads
 * the field scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Parse;

public class ArmySelectPanel : MonoBehaviour
{
	/// <summary>
	/// Chosen army per side, indexed by CurrentSide (0 or 1); -1 until Start seeds it.
	/// </summary>
	private int[] currentArmyIndex = new int[] {-1, -1};
	private int newArmyIndex = 0;
	/// <summary>
	/// -1 when the requested index is below the current one, otherwise 1; set before wrap-around.
	/// </summary>
	private int direction = -1;
	/// <summary>
	/// 0 while choosing the player's army, 1 while choosing the enemy's army.
	/// </summary>
	private int selectionState = 0;
	private int oldArmyIndex = -1;
	public static bool IsBlocked = false;	
	/// <summary>
	/// Armies for CurrentSide and PanelQuickMenu.PointsGroup only; InitArmies rebuilds it whenever
	/// the side changes.
	/// </summary>
	private Army[] armies;
	/// <summary>
	/// Time of the last RemoveDeleteButtons call; Update uses it to repeat the cleanup.
	/// </summary>
	private float timer;

	/// <summary>
	/// Own side in state 0 and its enemy in state 1, as an int used to index per-side arrays and to
	/// build object names such as GridRecruits0.
	/// </summary>
	public int CurrentSide
	{
		get
		{
			return (int)(selectionState == 0
				? PanelQuickMenu.Scenario.GameState.OwnSide.Value
				: PanelQuickMenu.Scenario.GameState.OwnSide.Value.Enemy());
		}
	}

	/// <summary>
	/// InitScenario must run before InitArmies, because CurrentSide reads the scenario it may
	/// create.
	/// </summary>
	void Start()
	{
		System.Random rand = new System.Random ();
		// Next(0, 30) gives 0..29; InitArmies reduces it modulo the army count, so 17 with 5
		// armies becomes 2.
		currentArmyIndex [0] = rand.Next (0, 30);
		currentArmyIndex [1] = rand.Next (0, 30);
	
		InitScenario();
		InitArmies();
		UpdateButtons();
		StartCoroutine (InitFirstArmy ());
		IsBlocked = true;
	}

	IEnumerator InitFirstArmy()
	{
		// Delays the first SelectArmy by 0.2 seconds of game time.
		yield return new WaitForSeconds (0.2f);
		SelectArmy (currentArmyIndex [CurrentSide]);
	}

	/// <summary>
	/// DestroyImmediate is needed for the Find loops to end: a deferred Destroy would leave the
	/// object findable, and the while loop would never exit.
	/// </summary>
	void RemoveDeleteButtons()
	{
		this.timer = Time.time;
		GameObject go;
		
		while ((go = GameObject.Find ("DeleteButton")) != null) 
			DestroyImmediate (go);

		while ((go = GameObject.Find ("SelectButton")) != null) 
			DestroyImmediate (go);
	}
	
	void Update()
	{
		// Runs once 0.2 s have passed since the last cleanup; RemoveDeleteButtons resets timer, so
		// the cleanup repeats about every 0.2 s.
		if(timer+0.2<Time.time)
			RemoveDeleteButtons ();
	}
	
	void InitScenario()
	{
		// Builds a default German-side scenario only when none has been set.
		if (PanelQuickMenu.Scenario == null) {
			PanelQuickMenu.Scenario = new Scenario{
				GameState = new GameState {
					OwnSide = PlayerSide.GERMAN,
					Map = new global::Map {
						Src = "The House Across The Street"
					}
				}
			};
		}
		// The editor scenario and PanelQuickMenu.Scenario become the same object, so later changes
		// show through both.
		Scenario scenario = ScenarioCreator.instance.editorScenario = PanelQuickMenu.Scenario;

		if(CurrentSide==0)
			MenuManager.instance.OnRecTileSide1_1Button ();
		else
			MenuManager.instance.OnRecTileSide2_1Button ();

	}
	
	void InitArmies()
	{
		IEnumerable<Army> armies =
		from army in XmlGameEntity.GetAllFromRepository<Army>() 
		where (int)army.PlayerSide == this.CurrentSide && army.PointsGroup == PanelQuickMenu.PointsGroup 
		select army;

		this.armies = armies.ToArray();
		// Needs at least one matching army, because % with a Length of zero throws
		// DivideByZeroException.
		currentArmyIndex [CurrentSide] = currentArmyIndex [CurrentSide] % this.armies.Length;
	}
	
	public void Button_Click()
	{
		// Chooses the action by the clicked button's name prefix.
		UIButton uiButton = UIButton.current;
		
		if (uiButton.name.StartsWith("arrow"))
		{
			// The last character of the name is parsed as a digit: "arrow0" steps back one and any
			// other digit steps forward one.
			int buttonLeftRight = int.Parse(uiButton.name[uiButton.name.Length - 1].ToString());
			SelectArmy(currentArmyIndex[CurrentSide] + (buttonLeftRight == 0 ? -1 : 1));
		}
		if (uiButton.name.StartsWith ("sprBtnPlay")) {
			// State 0 moves on to the enemy's pick; state 1 starts the game.
			if (this.selectionState == 0) {
				selectionState++;
				// CurrentSide has just flipped, so this shows the recruit box of the side now
				// being chosen.
				MenuManager.instance.recruitBoxPanelSide1.SetActive(CurrentSide==0);
				MenuManager.instance.recruitBoxPanelSide2.SetActive(CurrentSide==1);
				InitArmies();
				SelectArmy (currentArmyIndex [CurrentSide]);
				UpdateButtons ();
			} else
				StartNewGame ();
		}
		if (uiButton.name.StartsWith ("sprBtnBack")) {
			// State 1 returns to the player's own pick; state 0 leaves to the Skirmish scene.
			if (this.selectionState == 1) {
				this.selectionState--;
				MenuManager.instance.recruitBoxPanelSide1.SetActive(CurrentSide==0);
				MenuManager.instance.recruitBoxPanelSide2.SetActive(CurrentSide==1);
				InitArmies();
				SelectArmy (currentArmyIndex [CurrentSide]);
				UpdateButtons ();
			} else {
				var sceneManager = GameEnvironment.Instance.SceneManager;
				
				// Load the Skirmish level.
				sceneManager.LoadLevel("Skirmish", "Transitions/SMFadeTransition");

			}
		}
	}

	void UpdateButtons()
	{
		UIButton forwardButton = GameObject.Find ("sprBtnPlay").GetComponent<UIButton> ();
		UIButton backButton = GameObject.Find ("sprBtnBack").GetComponent<UIButton> ();
		// Both buttons use "btn_main_GER" for side 0 and "btn_main_US" otherwise.
		forwardButton.normalSprite=backButton.normalSprite="btn_main_"+(CurrentSide==0 ? "GER" : "US");
		UILabel label = forwardButton.GetComponentInChildren<UILabel> ();
		label.text = selectionState == 0 ? "NEXT" : "PLAY";
	}
    
	/// <summary>
	/// Wraps at both ends: with 5 armies, index 4 + 1 = 5 becomes 0 and index 0 - 1 = -1 becomes 4.
	/// </summary>
	void SelectArmy (int theNewArmyIndex)
	{
		this.newArmyIndex = theNewArmyIndex;
		this.direction = this.newArmyIndex < currentArmyIndex [CurrentSide] ? -1 : 1;
		
		if (this.newArmyIndex < 0)
			this.newArmyIndex = this.armies.Length - 1;
		
		if (this.newArmyIndex >= this.armies.Length)
			this.newArmyIndex = 0;
		
		this.SwitchArmy();
	}
	
	private void SwitchArmy()
	{
		GameObject panelArmyCorps = GameObject.Find("GridRecruits"+CurrentSide);
		// Children are gathered into a list before they are destroyed, so the transform is not
		// changed while it is being enumerated.
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in panelArmyCorps.transform) 
			children.Add (child.gameObject);
		children.ForEach(child => DestroyImmediate(child));
		currentArmyIndex [CurrentSide] = newArmyIndex;

		// Each selection stores a new Army that refers to the chosen one by its Name through Src,
		// replacing the filtered entry.
		armies [newArmyIndex] = new Army {
			Src=armies[newArmyIndex].Name
		};

		// Detaches the army currently held for this side and attaches the new one; Cache runs
		// after both steps.
		PanelQuickMenu.Scenario.GameState.Armies [CurrentSide].Detach ();
		PanelQuickMenu.Scenario.GameState.AddChild (armies [newArmyIndex]);
		PanelQuickMenu.Scenario.GameState.Cache ();

		Transform panelArmyCorpsSlider = GameObject.Find("RecruitBoxSliderSide"+CurrentSide).transform.GetChild (0);

		List<RecruitmentTile> recruitmentTiles = PanelQuickMenu.Scenario.GameState.Armies [CurrentSide].FindAll<RecruitmentTile> ();
		
		foreach (RecruitmentTile recruitmentTile in recruitmentTiles) {
			print ("ADD REC " + recruitmentTile.Name);
			// Only tiles visible in the editor get UI tiles; hidden ones are left for the prize
			// slots in StartNewGame.
			if(recruitmentTile.VisibleInEditor)
				MenuManager.instance.SetUpRecruitTileFromLoad (recruitmentTile);
		}

		// Renames the rebuilt grid children "0", "1", … in their transform order.
		int childNumber = 0;
		foreach (Transform child in panelArmyCorps.transform) 
			child.gameObject.name = (childNumber++).ToString();

		panelArmyCorpsSlider.GetComponent<UIScrollView> ().ResetPosition ();
		panelArmyCorps.GetComponent<UIGrid> ().Reposition ();

		UILabel armyNameLabel = GameObject.Find("RecruitmentName").GetComponentInChildren<UILabel>();
		// Shows a 1-based number with the side tag removed: index 2 and "Rangers (USA)" give "3.
		// Rangers " with a trailing space.
		armyNameLabel.text = (newArmyIndex + 1) + ". " + armies[newArmyIndex].Name
			.Replace("(USA)", string.Empty)
				.Replace("(GER)", string.Empty);
		UILabel playerLabel = GameObject.Find("lblSelectArmySide" + CurrentSide).GetComponent<UILabel>();
		playerLabel.text = selectionState == 0 ? "Choose Your Army" : "Choose Your Enemy's Army";

		// Also resets the cleanup timer right after the grid is rebuilt.
		this.RemoveDeleteButtons();
	}
    
    public static int MAX_ITEMS_COUNT = 3;
    /// <summary>
    /// Inclusive range of rows where StartNewGame may place bonus items.
    /// </summary>
    public static int MIN_ITEMS_DROP_Y = 3;
    public static int MAX_ITEMS_DROP_Y = 6;
    /// <summary>
    /// Chance that ITEM_REX is added to the drop list.
    /// </summary>
    public static float REX_PROBABILITY = 0.2f;
    
	void StartNewGame()
	{
		GameState gameState = PanelQuickMenu.Scenario.GameState;
        
		// don't create the map and start the game if there are conditions defined  
		if (gameState.ConditionSet.Conditions.Count > 0)
			return;
        
		gameState.CacheMap();
		// The victory threshold uses integer points halved and rounded down to a multiple of 10,
		// e.g. 250 → 125 → 12 → 120.
		gameState.LastTurn = PanelQuickMenu.LastTurn;
		
		// Condition: if side has more than 1/2 of killable points, auto win
		Condition condition = new Condition
		{
			Action = ConditionAction.POINTS,
			PlayerSide = gameState.OwnSide.Value,
			TargetQuantity = gameState.EnemyArmy.KillableWinPoints / 2 / 10 * 10
		};
		condition.AddChild(new Consequence { Action = ConsequenceAction.VICTORY, PlayerSide = gameState.OwnSide.Value });
		gameState.ConditionSet.AddChild(condition);
		gameState.PointsForSideObjective = PanelQuickMenu.PointsForSideObjective;
		
		// Condition: own side has an actor alone on any building object
		foreach (MapBuilding mapBuilding in gameState.Buildings)
		{
			// Room squares of the building; a building with no rooms adds no occupy condition.
			MapPoint[] locations = mapBuilding.Squares
				.Where(x => x.TerrainType == MapTerrainType.ROOM)
					.Select(x => x.Position).ToArray();
            
			if (locations.Length > 0)
			{
				Condition condition2 = new Condition
				{
					Action = ConditionAction.OCCUPY,
					MustBeAlone = true,
					PlayerSide = gameState.OwnSide.Value,
					ActorsQuantity = 1,
					Locations = locations
				};
				condition2.AddChild(new Consequence { Action = ConsequenceAction.SIDE_OBJECTIVE, PlayerSide = gameState.OwnSide.Value });
				gameState.ConditionSet.AddChild(condition2);
			}
		}

		gameState.EnemyArmy.Direction = new Direction45(4);
		gameState.OwnArmy.Direction = new Direction45(8);

		Debug.Log(gameState.ToXmlString());
		
        // select all items with IsBonus property set to true
        List<Item> items =
            XmlGameEntity.GetAllFromRepository<Item>(true)
                .Where(x => x.IsBonus)
                .ToList();
        
        Debug.Log("Found " + items.Count + " items");
        
        foreach (Item item in items)
            Debug.Log("Item is " + item.PlayerSide + " " + item.Name);
        
        // Map.Width / 7 is integer division: width 21 drops 3 items, and a width below 7 drops
        // none.
        System.Random rand = new System.Random ();
        // number of items to drop - based on map width
        int itemsToDrop = (gameState.Map.Width / 7);
        
        // When chosen, the rex item is inserted at index 0, so it is among the dropped items
        // whenever at least one is dropped.
        bool dropRex = rand.NextDouble() <= REX_PROBABILITY;
        
        if (dropRex)
            items.Insert(0, new Item { Src = "ITEM_REX" });
        
        // create a fake unit to see if a squre is crossable for infantry
        Unit bogusInfantry = new Unit { Src = "GE_HERO_LUDWIG" };
        
        // select all map squares that match the specified criterias
        MapSquare[] squares = 
            gameState.Squares.Where(x => x.Y >= MIN_ITEMS_DROP_Y 
                                     && x.Y <= MAX_ITEMS_DROP_Y
                                     && x.CanBeCrossedBy(bogusInfantry))
                             .ToArray();
        
        // we need to drop availableItems number of items
        for (int i = 0; i < itemsToDrop; i++)
        {
            // Needs at least itemsToDrop items and at least one vacant eligible square; otherwise
            // indexing fails or the search below never ends.
            gameState.AddChild(items[i], false);
            
            // loop while the item dropping square wasn't found
            while (items[i].Square == null)
            {
                // Random squares are tried until one with no items is found; rand.Next excludes
                // the upper bound, so the index stays in range.
                MapSquare square = squares[rand.Next(0, squares.Length)]; 
                // found a match, check to see if the square is vacant
                if (gameState.GetItemsAt(square.Position).Count == 0)
                {
                    items[i].Square = square;
                }
            }
        }
        
        // shuffle the prizes
        List<RecruitmentOption> availablePrizes = 
            XmlGameEntity
                .GetAllFromRepository<RecruitmentOption>()
                .Where(x => x.PlayerSide == gameState.OwnSide 
                       && x.IsPrize).ToList();

		
        MyExtensions.Shuffle(availablePrizes);
        
		// Prizes go into the first own-army tile hidden in the editor, which must exist.
		RecruitmentTile prizeTile = gameState.OwnArmy.RecruitmentTiles.Find (x => !x.VisibleInEditor);
        
        Debug.Log("Prizes = " + availablePrizes.Count);
        
        foreach (RecruitmentOption pr in availablePrizes)
            Debug.Log("Prize is " + pr.Name);
        
        // Item i is paired with prize i: picking up that item unlocks a locked copy of the prize,
        // so at least itemsToDrop prizes are needed.
        for (int i = 0; i < itemsToDrop; i++)
        {
            RecruitmentSlot prizeSlot = new RecruitmentSlot();
            prizeTile.AddChild(prizeSlot);
            availablePrizes[i] = new RecruitmentOption{ Src =  availablePrizes[i].Name, IsLocked = true };
            prizeSlot.AddChild(availablePrizes[i]);
            Condition condition2 = new Condition
            {
                Action = ConditionAction.USE,
                Targets = new XmlGameEntity[] {items[i]},
                TargetQuantity = 1,
                PlayerSide = gameState.OwnSide.Value
            };
            
            Consequence cons = new Consequence
            {
                Action = ConsequenceAction.OPTIONS_UNLOCK,
                Actors = new XmlGameEntity[] {availablePrizes[i]},
                PlayerSide = gameState.OwnSide.Value
            };
            condition2.AddChild(cons);
            gameState.ConditionSet.AddChild(condition2);
        }
        
		// deploy the armies
		foreach (Army army in new Army[] { gameState.OwnArmy, gameState.EnemyArmy })
		{
			army.DumbDeploy();
		}

		// Deployment starts with the player's side holding both the turn and the initiative.
		gameState.Phase = Phase.DEPLOY;
		gameState.TurnSide = gameState.OwnArmy.PlayerSide;
		gameState.TurnInitiative = gameState.OwnArmy.PlayerSide;

        // Fills indices 0..LastTurn-1 linearly from 0 to 100 and leaves the last entry at 0;
        // LastTurn 5 gives 0,25,50,75,100,0. LastTurn must be at least 2 to avoid dividing by
        // zero.
        gameState.EnemyArmy.BerserkChances = new int[gameState.LastTurn + 1];
        
        // build berserk array
        for (int i = 0; i < gameState.LastTurn; i++)
        {
            gameState.EnemyArmy.BerserkChances[i] = 100 * i / (gameState.LastTurn - 1);
        }

		Debug.Log(gameState.ToXmlString());

		var sceneManager = GameEnvironment.Instance.SceneManager;

		// Load the FieldMain level.
		sceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
	}
    
    
}
