/*
 * Runs a recruitment screen where gold is spent to move recruitment tiles and their slot options
 * between a pool and an army, and rebuilds the NGUI tables to match. Every change goes through
 * click handlers that edit the army or the pools `recruitmentTiles` and `recruitmentOptions`,
 * adjust `campaign.Gold`, and then call UpdateArmyTiles. UpdateArmyTiles redraws the army table,
 * refills the side bar and the gold label, and updates the order icons. `selectedSlot` decides
 * whether the side bar lists tiles (null) or the options that fit that slot. Undo and redo work on
 * a list of PanelPurchaseState snapshots: DoBackup runs before each change, and LoadFromBackup
 * puts a snapshot back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

public class PanelPurchase : MonoBehaviour
{
   public AudioClip soundOnSell;
   public AudioClip soundOnBuy;
   public AudioClip soundOnTap;
   
   public bool showBack = true;
   public bool showPlay = true;
   public bool allowEditing = true;

   /// <summary>
   /// Undo history. Entries before `backupIndex` are states that can be restored by undo; any
   /// entries from `backupIndex` onward are redo states, and DoBackup throws them away.
   /// </summary>
   List<PanelPurchaseState> backups;
   /// <summary>
   /// Points one past the newest undo entry. It reaches `backups.Count` when no undo has been done
   /// since the last change.
   /// </summary>
   public int backupIndex;

   public WinMessage winMessage;
   public Sprite spriteWounded;
   public Sprite spriteKilled;

   public GameObject RecruitmentItemPrefab;
   public GameObject RecruitmentOptionPrefab;
   public GameObject UnitPrefab;
   public GameObject BuyRecruitmentOptionPrefab;
   public GameObject SideBarRecruitmentItemPrefab;
   public GameObject SprWoundedPrefab;
   public GameObject SprDeadPrefab;
   public GameObject OrderIconPrefab;

   public Color colorNoGoldAmount;

   public AudioSource audioSource; // The global audio source

   public UIScrollView scrSideBar;
   public UITable tblSideBar;
   public UIScrollView scrItems;
   public UITable tblItems;
   public UIScrollView scrUnits;
   public UITable tblUnits;
   public UILabel lblGoldAmount;

   public Scenario scenario;
   public GameState gameState;
   /// <summary>
   /// Side whose army is edited. It is set only through ReloadFromScenario and is used as the index
   /// into `gameState.Armies`.
   /// </summary>
   PlayerSide armySide;
   Army army;

   public UIAtlas[] recruitmentAtlases;
   public UIAtlas[] optionAtlases;
   public UIAtlas[] unitAtlases;

   /// <summary>
   /// Empty slot the user is filling. While it is non-null the side bar lists compatible options;
   /// while it is null the side bar lists the pool tiles.
   /// </summary>
   public RecruitmentSlot selectedSlot;
   /// <summary>
   /// Pool of options not placed in any army slot. Items move between this list and the army slots,
   /// and never exist in both at once.
   /// </summary>
   public List<RecruitmentOption> recruitmentOptions;
   /// <summary>
   /// Pool of tiles not in the army. The side bar shows this list when no slot is selected.
   /// </summary>
   public List<RecruitmentTile> recruitmentTiles;

   public Unit selectedUnit;

   public Campaign campaign;

   public UISprite sprSidePaper;

   string campaignName;
   public PlayerSide playerSide;

   /// <summary>
   /// Positions of wounded and dead markers on a tile. The row is chosen by the tile's slot count
   /// and the column by the unit's index among the tile's direct units; for example, a four-slot
   /// tile places its third unit at (917, -434).
   /// </summary>
   Vector3[][] tileIconPositions = new Vector3[][]
   {
      new Vector3[] { new Vector3(332, -477, 0) },
      null,
      null,
      new Vector3[] { new Vector3(828, -338, 0) },
      new Vector3[] { new Vector3(917, -259, 0),new Vector3(1081, -262, 0),new Vector3(917, -434, 0),new Vector3(1081, -434, 0) }
   };

   /// <summary>
   /// Marker positions inside an option, chosen by its unit count (0 to 4) and the unit's index.
   /// With two units, unit 0 sits at x = -75 and unit 1 at x = 75.
   /// </summary>
   Vector3[][] optionIconPositions = new Vector3[][]
   {
      new Vector3[0],
      new Vector3[] { new Vector3(0, 0, 0) },
      new Vector3[] { new Vector3(-75, 0, 0), new Vector3(75, 0, 0) },
      new Vector3[] { new Vector3(-75, 0, 0), new Vector3(29, -68, 0), new Vector3(75, 0, 0) },
      new Vector3[] { new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0), new Vector3(0, 0, 0) }
   };

   /// <summary>
   /// Minimum pixel sizes and scale factors passed to ResizeSprite: side-bar tiles, side-bar
   /// options, army tiles, and the fixed unit card width.
   /// </summary>
   public int minSideBarTileWidth = 120;
   public int minSideBarTileHeight = 50;
   public int minSideBarOptionWidth = 125;
   public int minSideBarOptionHeight = 125;

   public int minTileWidth = 160;
   public int minTileHeight = 100;
   public int maxUnitWidth = 560;
   public int maxUnitHeight = 250;

   public float sideBarTileScale = 1f;
   public float sideBarOptionScale = 1f;
   public float tileScale = 1f;
   public float unitScale = 1f;

   /// <summary>
   /// Builds an undo snapshot. The tile, option and army lists are copied with ToList, but the
   /// entity objects inside them are shared with the live game state.
   /// </summary>
   public PanelPurchaseState GetBackup()
   {
      PanelPurchaseState result = new PanelPurchaseState
      {
         Gold = campaign.Gold,
         ArmyRecruitmentTiles = army.RecruitmentTiles.ToList(),
         RecruitmentTiles = recruitmentTiles.ToList(),
         RecruitmentOptions = recruitmentOptions.ToList(),
         SelectedSlot = selectedSlot
      };

      // Flattens the option of every slot, in tile-then-slot order and including nulls for empty
      // slots. LoadFromBackup reads them back with one running index in the same order, so both
      // loops must walk the slots identically.
      result.ArmyRecruitmentOptions = new List<RecruitmentOption>();
      foreach( var tile in result.ArmyRecruitmentTiles )
      {
         foreach( var slot in tile.RecruitmentSlots )
         {
            result.ArmyRecruitmentOptions.Add( slot.RecruitmentOption );
         }
      }

      // Stores each unit's DamageMarkers array reference in army.Units order. Repair replaces the
      // property with null instead of changing the array, so the saved reference still holds the
      // old markers.
      result.DamageMarkers = new List<int[]>();
      foreach( var unit in army.Units )
      {
         result.DamageMarkers.Add( unit.DamageMarkers );
      }

      return result;
   }

   /// <summary>
   /// Restores a snapshot: the gold, the pools, the selected slot, which tiles the army holds, what
   /// each slot holds, and each unit's damage markers. It then redraws everything.
   /// </summary>
   public void LoadFromBackup( PanelPurchaseState backup )
   {
      campaign.Gold = backup.Gold;

      // The army is emptied first so that only the snapshot's tiles are attached again, in their
      // saved order.
      army.RemoveAll();

      // Copies of the backup's lists become the live pools, so later moves leave the backup intact.
      recruitmentTiles = backup.RecruitmentTiles.ToList();
      recruitmentOptions = backup.RecruitmentOptions.ToList();
      selectedSlot = backup.SelectedSlot;

      int count = 0;
      foreach( var tile in backup.ArmyRecruitmentTiles )
      {
         army.AddChild( tile );
         foreach( RecruitmentSlot slot in tile.RecruitmentSlots )
         {
            // Uses the same tile-then-slot order as GetBackup. A null entry means the slot was
            // empty, so the slot is cleared and left empty.
            RecruitmentOption option = backup.ArmyRecruitmentOptions[ count++ ];
            slot.RemoveAll();
            if( option != null )
               slot.AddChild( option );
         }
      }

      // Markers are matched by position. This assumes army.Units lists the restored units in the
      // same order and number as when the snapshot was taken.
      var units = army.Units;
      for( int i = 0; i < backup.DamageMarkers.Count; i++ )
      {
         units[ i ].DamageMarkers = backup.DamageMarkers[ i ];
      }

      UpdateArmyTiles();
      UpdateArmyUnits();
   }

   /// <summary>
   /// Records the current state as the newest undo entry. Example: with 3 backups and backupIndex
   /// 1, entries 1 and 2 are removed, the new snapshot becomes entry 1, and the index becomes 2.
   /// </summary>
   public void DoBackup()
   {
      backups.RemoveRange( backupIndex, backups.Count - backupIndex );
      backups.Add( GetBackup() );
      backupIndex++;
   }

   // Use this for initialization
   void Start()
   {
      // Widgets are looked up by scene object name here, before Init. Init and the redraw methods
      // depend on these references.
      audioSource = transform.Find("audioSource").GetComponent<AudioSource>();

      scrSideBar = GameObject.Find( "scrSideBar" ).GetComponent<UIScrollView>();
      tblSideBar = GameObject.Find( "tblSideBar" ).GetComponent<UITable>();
      scrItems = GameObject.Find( "scrItems" ).GetComponent<UIScrollView>();
      tblItems = GameObject.Find( "tblItems" ).GetComponent<UITable>();
      scrUnits = GameObject.Find( "scrUnits" ).GetComponent<UIScrollView>();
      tblUnits = GameObject.Find( "tblUnits" ).GetComponent<UITable>();

      lblGoldAmount = GameObject.Find( "lblGoldAmount" ).GetComponent<UILabel>();

      sprSidePaper = GameObject.Find( "sprSidePaper" ).GetComponent<UISprite>();

      Init();
   }

   /// <summary>
   /// Resets the screen. It sets back and play button visibility, clears the undo history and both
   /// selections, and reloads the scenario if one is assigned. Restart calls it again.
   /// </summary>
   public void Init()
   {
      transform.Find( "sprTopBar/sprBtnBack" ).gameObject.SetActive( showBack );
      transform.Find( "sprTopBar/sprBtnPlay" ).gameObject.SetActive( showPlay );

      backups = new List<PanelPurchaseState>();
      backupIndex = 0;
      selectedSlot = null;
      selectedUnit = null;

      if( scenario != null )
      {
         ReloadFromScenario( scenario, playerSide );
      }
   }

   /// <summary>
   /// Rebuilds the pools for the chosen army and redraws the screen. Null arguments keep the
   /// current scenario or side.
   /// </summary>
   void ReloadFromScenario( Scenario newScenario = null, PlayerSide? newArmySide = null )
   {
      if( newScenario != null )
      {
         scenario = newScenario;
         gameState = newScenario.GameState;
      }

      if( newArmySide != null )
      {
         armySide = newArmySide.Value;
      }

      army = gameState.Armies[ (int)armySide ];

      recruitmentTiles = new List<RecruitmentTile>();
      recruitmentOptions = new List<RecruitmentOption>();
      // In story mode the campaign entity holds the pool. Its tiles and options become the pools
      // and are then removed from the campaign; UpdateCampaignRecruitment hands them back.
      if( newScenario.IsStoryMode )
      {
         recruitmentOptions = campaign.FindAll<RecruitmentOption>().ToList();
         recruitmentTiles = campaign.FindAll<RecruitmentTile>().ToList();
         campaign.RemoveAll();
      }
      else
      {
         if( allowEditing )
         {
            // Outside story mode, with editing on, the pools come from the repository. Options
            // must match the army's side, have a non-null side and have a nationality. Tiles must
            // match the side and be visible in the editor.
            recruitmentOptions = XmlGameEntity
               .GetAllFromRepository<RecruitmentOption>()
               .Where( x => x.PlayerSide == army.PlayerSide && x.PlayerSide != null && !string.IsNullOrEmpty( x.Nationality ) )
               .ToList();

            recruitmentTiles = XmlGameEntity
               .GetAllFromRepository<RecruitmentTile>()
               .Where( x => x.PlayerSide == army.PlayerSide && x.VisibleInEditor == true )
               .ToList();

            // Drops pool entries whose name matches a tile or option already in the army, so the
            // same item cannot appear in both places.
            foreach( RecruitmentTile tile in army.RecruitmentTiles )
               recruitmentTiles.RemoveAll( x => x.Name == tile.Name );

            foreach( RecruitmentOption option in army.RecruitmentOptions )
               recruitmentOptions.RemoveAll( x => x.Name == option.Name );
         }
      }

      //PRINCIPALLY CAMPAIGN RELATED PART
      List<RecruitmentTile> allRecruitmentTiles = army.RecruitmentTiles;
      // Story-mode pass over the army as loaded from the scenario. It moves hidden bonus tiles'
      // options into the pool as owned, and returns dead tiles and options to the pool.
      if( newScenario.IsStoryMode )
      {
         foreach( RecruitmentTile tile in allRecruitmentTiles )
         {
            // Se il tile è invisibile è stato inserito come bonus per la campagna
            // Se ne estrae il contenuto e lo si reinserisce come proposta bloccata in campagna
            if( !tile.VisibleInEditor )
            {
               tile.Detach();
               foreach( RecruitmentOption option in tile.RecruitmentOptions )
               {
                  option.Detach();
                  // Marked bought so the side bar shows it as OWNED and placing it costs no gold.
                  option.IsBought = true;
                  recruitmentOptions.Add( option );
               }
            }
         }

         // scorro i tile proposti pre-scontro
         foreach( RecruitmentTile tile in army.RecruitmentTiles )
         {
            // se questo tile è stato selezionato dal pannello in precedenza ed è poi morto in campo, non deve essere riproposto
            if( tile.IsDead )
            {
               tile.Detach();
               recruitmentTiles.Add( tile );
            }
         }

         foreach( RecruitmentOption option in army.RecruitmentOptions )
         {
            if( option.IsDead )
            {
               option.Detach();
               recruitmentOptions.Add( option );
            }
         }
      }

      // Compares the `playerSide` field, not `armySide`, with the game's own side. The result
      // chooses between "your army" and "enemy's army" wording.
      bool ownArmy = playerSide == gameState.OwnSide.Value;
      (transform.Find( "ArmyPanel/lblArmyTitle" ).GetComponent<UILabel>()).text = ( ownArmy ? "Units in Your Army" : "Units in Your Enemy's Army" );

      for( int i = 0; i < 2; i++ )
      {
         Transform tf_title = transform.Find( "titleArmy" + i );
         if( tf_title != null )
         {
            // Only the title object whose index matches `playerSide` stays active.
            tf_title.gameObject.SetActive( (int)playerSide == i );
            ( tf_title.Find( "lblSelectArmySide" ).GetComponent<UILabel>() ).text = ( ownArmy ? "Choose Your Army" : "Choose Your Enemy's Army" );
         }
      }

      UpdateArmyTiles();
      UpdateArmyUnits();
   }

   /// <summary>
   /// Fills the side bar with the tile pool, one button per tile, labelled with its state: dead,
   /// locked, owned, or a price shown in red when the gold does not cover it.
   /// </summary>
   void ShowSideBarTiles()
   {
      List<GameObject> tblChildren = new List<GameObject>();
      foreach( Transform child in tblSideBar.transform )
      {
         tblChildren.Add( child.gameObject );
      }
      // DestroyImmediate removes the old items at once, so the Reposition call at the end of this
      // method lays out only the new items.
      tblChildren.ForEach( child => DestroyImmediate( child ) );

      IEnumerable<RecruitmentTile> tiles = recruitmentTiles;
      sprSidePaper.color = Color.white;
      foreach( RecruitmentTile tile in tiles )
      {
         // Add an item to the side bar table (the box the user clicks to choose a new option)
         GameObject sideBarRecruitmentItem = NGUITools.AddChild( tblSideBar.gameObject, SideBarRecruitmentItemPrefab );
         // The entity is attached to the widget so that OnSideBarTileClick can read it back from
         // the clicked button.
         sideBarRecruitmentItem.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = tile;
         UIWidget sideBarRecruitmentItemWidget = sideBarRecruitmentItem.GetComponent<UIWidget>();
         AddButtonDelegate( sideBarRecruitmentItem, "OnSideBarTileClick" );

         // The widget name is the sort key built by GetSideBarTileSortingNumber. The table's
         // layout order follows these names.
         sideBarRecruitmentItemWidget.name = GetSideBarTileSortingNumber( tile );
         UISprite sideBarRecruitmentItemSprite = sideBarRecruitmentItemWidget.GetComponent<UISprite>();
         sideBarRecruitmentItemSprite.atlas = GetRecruitmentAtlas( tile.Nationality );
         sideBarRecruitmentItemSprite.spriteName = tile.Name;

         // Show the cost of the option
         UISprite sprItemGoldIcon = sideBarRecruitmentItemWidget.transform.Find( "sprItemGoldIcon" ).GetComponent<UISprite>();
         UILabel lblItemGoldAmount = sideBarRecruitmentItemWidget.transform.Find( "lblItemGoldAmount" ).GetComponent<UILabel>();
         UISprite sprIsDead = sideBarRecruitmentItemWidget.transform.Find( "sprIsDead" ).GetComponent<UISprite>();

         bool isDead = tile.IsDead;
         sprIsDead.gameObject.SetActive( isDead );
         sprItemGoldIcon.gameObject.SetActive( !isDead );
         lblItemGoldAmount.gameObject.SetActive( !isDead );

         if( !isDead )
         {
            if( tile.IsLocked ) // è lockato dalla campagna
            {
               sprItemGoldIcon.color = Color.red;
               lblItemGoldAmount.color = colorNoGoldAmount;
               // Locked tiles show a translated LOCKED! in a smaller font. IgnoreTranslation stops
               // the label from translating that text a second time.
               lblItemGoldAmount.fontSize = 16;
               lblItemGoldAmount.IgnoreTranslation = true;
               lblItemGoldAmount.text = LabelTranslator.Translate( "LOCKED" ).ToUpper() + "!";
            }
            else
            {
               if( tile.IsBought ) // è comprato dalla campagna
               {
                  sprItemGoldIcon.color = Color.green;
                  lblItemGoldAmount.color = Color.green;
                  lblItemGoldAmount.text = "OWNED";
               }
               else // è un tile disponibile
               {
                  // Cost shown with thousands separators, for example 1500 becomes "1,500".
                  lblItemGoldAmount.text = tile.Cost.ToString( "#,##0" );
                  if( tile.Cost > campaign.Gold )
                  {
                     sprItemGoldIcon.color = Color.red;
                     lblItemGoldAmount.color = colorNoGoldAmount;
                  }
               }
            }
         }

         // Sizes each side-bar tile from its atlas sprite, with the side-bar minimum sizes
         // applied.
         ResizeSprite( sideBarRecruitmentItemSprite, minSideBarTileWidth, minSideBarTileHeight, ref sideBarTileScale );
      }

      // Re-do the items layout
      tblSideBar.Reposition();

      scrSideBar.ResetPosition();
   }

   /// <summary>
   /// Fills the side bar with the pool options for which IsCompatibleWith returns true for the
   /// given slot. The darker paper colour marks option mode, as opposed to tile mode.
   /// </summary>
   void ShowSideBarOptionsFor( RecruitmentSlot slot )
   {
      // Clear the list
      List<GameObject> tblChildren = new List<GameObject>();
      foreach( Transform child in tblSideBar.transform )
      {
         tblChildren.Add( child.gameObject );
      }
      tblChildren.ForEach( child => DestroyImmediate( child ) );

      // Go through every option that is clickable and can be added as a child of selectedOption
      sprSidePaper.color = new Color( 0.6f, 0.6f, 0.6f );
      IEnumerable<RecruitmentOption> options = from x in recruitmentOptions where x.IsCompatibleWith( slot ) select x;
      foreach( RecruitmentOption option in options )
      {
         // Add an item to the side bar table (the box the user clicks to choose a new option)
         GameObject sideBarRecruitmentItem = NGUITools.AddChild( tblSideBar.gameObject, SideBarRecruitmentItemPrefab );
         sideBarRecruitmentItem.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = option;
         UIWidget sideBarRecruitmentItemWidget = sideBarRecruitmentItem.GetComponent<UIWidget>();
         AddButtonDelegate( sideBarRecruitmentItem, "OnSideBarOptionClick" );

         sideBarRecruitmentItemWidget.name = GetOptionSortingNumber( option );
         UISprite sideBarRecruitmentItemSprite = sideBarRecruitmentItemWidget.GetComponent<UISprite>();
         // The atlas follows the nationality of the slot's tile, not the option's own nationality.
         sideBarRecruitmentItemSprite.atlas = GetOptionAtlas( slot.RecruitmentTile.Nationality );
         sideBarRecruitmentItemSprite.spriteName = option.Name;

         // Show the cost of the option
         UISprite sprItemGoldIcon = sideBarRecruitmentItemWidget.transform.Find( "sprItemGoldIcon" ).GetComponent<UISprite>();
         UILabel lblItemGoldAmount = sideBarRecruitmentItemWidget.transform.Find( "lblItemGoldAmount" ).GetComponent<UILabel>();
         UISprite sprIsDead = sideBarRecruitmentItemWidget.transform.Find( "sprIsDead" ).GetComponent<UISprite>();

         bool isDead = option.IsDead;
         sprIsDead.gameObject.SetActive( isDead );
         sprItemGoldIcon.gameObject.SetActive( !isDead );
         lblItemGoldAmount.gameObject.SetActive( !isDead );

         if( !isDead )
         {
            if( option.IsBought )
            {
               sprItemGoldIcon.color = Color.green;
               lblItemGoldAmount.color = Color.green;
               lblItemGoldAmount.text = "OWNED";
            }
            else
            {
               // Priced like side-bar tiles: red when the cost is above the current gold.
               lblItemGoldAmount.GetComponent<UILabel>().text = option.Cost.ToString( "#,##0" );
               if( option.Cost > campaign.Gold )
               {
                  sprItemGoldIcon.color = Color.red;
                  lblItemGoldAmount.color = colorNoGoldAmount;
               }
            }
         }
         ResizeSprite( sideBarRecruitmentItemSprite, minSideBarOptionWidth, minSideBarOptionHeight, ref sideBarOptionScale );
      }

      // Re-do the items layout
      tblSideBar.Reposition();

      scrSideBar.ResetPosition();
   }

   /// <summary>
   /// Redraws the army table and then, in this order, the side bar, the gold label and the order
   /// icons. Every state-changing handler ends by calling it.
   /// </summary>
   void UpdateArmyTiles()
   {
      // Clear the list
      List<GameObject> tblChildren = new List<GameObject>();
      foreach( Transform child in tblItems.transform )
      {
         tblChildren.Add( child.gameObject );
      }
      tblChildren.ForEach( child => DestroyImmediate( child ) );

      // Tiles hidden in the editor, such as story-mode bonus tiles, are kept in the army but never
      // drawn.
      foreach( RecruitmentTile tile in army.RecruitmentTiles.Where( x => x.VisibleInEditor ) )
      {
         GameObject recruitmentItem = NGUITools.AddChild( tblItems.gameObject, RecruitmentItemPrefab );
         recruitmentItem.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = tile;
         UIWidget recruitmentItemWidget = recruitmentItem.GetComponent<UIWidget>();
         recruitmentItemWidget.name = GetTileSortingNumber( tile );
         AddButtonDelegate( recruitmentItem, "OnTileClick" );

         UISprite recruitmentItemSprite = recruitmentItemWidget.GetComponent<UISprite>();
         recruitmentItemSprite.atlas = GetRecruitmentAtlas( tile.Nationality );
         recruitmentItemSprite.spriteName = tile.Name;

         // Show units
         Unit[] units = tile.Units.Where( x => x.Parent == tile ).ToArray();
         for( int i = 0; i < units.Length; i++ )
         {
            Unit unit = units[ i ];
            if( unit.IsWounded )
            {
               GameObject sprWounded = NGUITools.AddChild( recruitmentItemWidget.gameObject, SprWoundedPrefab );
               sprWounded.transform.localPosition = tileIconPositions[ tile.RecruitmentSlots.Count ][ i ];
            }

            if( unit.IsDead )
            {
               Debug.Log( unit.Name + " IS DEAD!" );
               GameObject sprDead = NGUITools.AddChild( recruitmentItemWidget.gameObject, SprDeadPrefab );
               sprDead.transform.localPosition = tileIconPositions[ tile.RecruitmentSlots.Count ][ i ];
            }
         }

         // I need to show the REPAIR button
         if( units.Any( x=> !x.IsDead && x.DamageMarkers != null ) )
         {
            UIWidget btnRepair = recruitmentItemWidget.transform.Find( "btnRepair" ).GetComponent<UIWidget>();
            btnRepair.gameObject.SetActive( true );
            btnRepair.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = tile;
            if( tile.Cost > campaign.Gold )
               btnRepair.color = Color.red;

            AddButtonDelegate( btnRepair.gameObject, "OnBtnRepair" );
         }

         foreach( RecruitmentSlot slot in tile.RecruitmentSlots )
         {
            RecruitmentOption option = slot.RecruitmentOption;

            // Add an option to the tile on the table in the UI
            var chosenPrefab = option != null ? RecruitmentOptionPrefab : BuyRecruitmentOptionPrefab;
            GameObject recruitmentOptionItem = NGUITools.AddChild( recruitmentItemWidget.gameObject, chosenPrefab );
            UIWidget recruitmentOptionWidget = recruitmentOptionItem.GetComponent<UIWidget>();
            recruitmentOptionWidget.transform.localPosition = new Vector3( slot.X, slot.Y, 0 );
            // The slot's string form becomes the widget name. OnBuyOptionClick later resolves that
            // name with GetEntityFromPath, so the two must stay consistent.
            recruitmentOptionWidget.name = "" + slot.ToString();

            UISprite optionItemSprite = recruitmentOptionWidget.GetComponent<UISprite>();
            optionItemSprite.width = slot.Width;
            optionItemSprite.height = slot.Height;

            recruitmentOptionWidget.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = option;

            if( option != null )
            {
               optionItemSprite.atlas = GetOptionAtlas( tile.Nationality );
               optionItemSprite.spriteName = option.Name;
               AddButtonDelegate( recruitmentOptionItem, "OnOptionClick" );

               if( option.Type == RecruitmentOptionType.UNIT )
               {
                  // Show units   
                  List<Unit> subUnits = option.FindAll<Unit>( x => x.Parent == option );
                  // Same repair rule as for tiles, but per option, using the option's cost.
                  if( subUnits.Any( x => !x.IsDead && x.DamageMarkers != null ) )
                  {
                     UIWidget btnRepair = recruitmentOptionWidget.transform.Find( "btnRepair" ).GetComponent<UIWidget>();
                     btnRepair.gameObject.SetActive( true );
                     btnRepair.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = option;
                     if( option.Cost > campaign.Gold )
                        btnRepair.color = Color.red;

                     AddButtonDelegate( btnRepair.gameObject, "OnBtnRepair" );
                  }

                  // The unit count selects the row of optionIconPositions, so the layout adapts to
                  // how many units the option holds.
                  int unitCount = subUnits.Count();
                  for( int i = 0; i < unitCount; i++ )
                  {
                     Unit unit = subUnits[ i ];

                     if( unit.IsWounded )
                     {
                        GameObject sprWounded = NGUITools.AddChild( recruitmentOptionWidget.gameObject, SprWoundedPrefab );
                        sprWounded.transform.localPosition = optionIconPositions[ unitCount ][ i ];
                     }

                     if( unit.IsDead )
                     {
                        GameObject sprDead = NGUITools.AddChild( recruitmentOptionWidget.gameObject, SprDeadPrefab );
                        sprDead.transform.localPosition = optionIconPositions[ unitCount ][ i ];
                     }
                  }
               }
               else if( option.Type == RecruitmentOptionType.CONSUMABLE || option.Type == RecruitmentOptionType.WEAPON )
               {
                  // Consumable and weapon options show three dots. The active and inactive colours
                  // are taken from dots 0 and 1 as they come from the prefab, before any
                  // recolouring. With Count 2, dots 0 and 1 are active and dot 2 is inactive.
                  var sprConsumables = new UISprite[ 3 ];
                  for( int i = 0; i < sprConsumables.Length; i++ )
                  {
                     sprConsumables[ i ] = recruitmentOptionWidget.transform.Find( "sprConsumable" + i ).GetComponent<UISprite>();
                     sprConsumables[ i ].gameObject.SetActive( true );
                  }

                  var colorActive = sprConsumables[ 0 ].color;
                  var colorInactive = sprConsumables[ 1 ].color;
                  for( int i = 0; i < sprConsumables.Length; i++ )
                  {
                     sprConsumables[ i ].color = i < option.Count ? colorActive : colorInactive;
                  }
               }
            }
            else
            {
               AddButtonDelegate( recruitmentOptionItem, "OnBuyOptionClick" );
               // For an empty slot the widget's entity is the slot itself. With editing off, the
               // buy label is blanked and no click handler is attached.
               recruitmentOptionWidget.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = slot;
               if( !allowEditing )
                  recruitmentOptionWidget.GetComponentInChildren<UILabel>().text = string.Empty;
            }

            // Highlights the selected slot in green with CHOOSE while it is still empty, so the
            // user sees which slot the side bar options will fill.
            if( slot == selectedSlot && selectedSlot.ChildCount == 0 )
            {
               UIButton button = recruitmentOptionWidget.GetComponent<UIButton>();
               button.defaultColor = new Color( 0f, 1f, 0f );
               button.hover = new Color( 0f, .8f, 0f );
               button.pressed = new Color( 0f, .6f, 0f );
               button.GetComponentInChildren<UILabel>().text = "[ff9900]CHOOSE";
            }
         }

         ResizeSprite( recruitmentItemSprite, minTileWidth, minTileHeight, ref tileScale );

      }

      // Re-do the items layout
      tblItems.Reposition();

      scrItems.ResetPosition();

      // Re-do the side bar table based on the options
      if( selectedSlot == null )
         ShowSideBarTiles();
      else
         ShowSideBarOptionsFor( selectedSlot );

      lblGoldAmount.text = campaign.Gold.ToString( "#,##0" );

      UpdateOrderIcons();
   }

   /// <summary>
   /// Counts every order the army provides. The personal count below makes the same call with only
   /// the first flag set to false.
   /// </summary>
   int GetTotalOrderCount()
   {
      return army.GetOrders( true, true, false, false, true, false ).Count();
   }

   int GetPersonalOrderCount()
   {
      return army.GetOrders( false, true, false, false, true, false ).Count();
   }

   /// <summary>
   /// Icon counts from the previous UpdateOrderIcons call. They let the method add or remove only
   /// the difference.
   /// </summary>
   int orderCount = 0;
   int personalOrderCount = 0;

   /// <summary>
   /// Brings the order icon grid in line with the army's orders. Normal orders are the total minus
   /// personal orders; for example, 5 total with 2 personal gives 3 normal icons and 2 star icons.
   /// </summary>
   void UpdateOrderIcons()
   {
      UIGrid grdOrders = GameObject.Find( "grdOrders" ).GetComponent<UIGrid>();

      int newPersonalOrderCount = GetPersonalOrderCount();
      int newOrderCount = GetTotalOrderCount() - newPersonalOrderCount;

      if( orderCount < newOrderCount )
      {
         for( int i = orderCount; i < newOrderCount; i++ )
         {
            GameObject orderIcon = NGUITools.AddChild( grdOrders.gameObject, OrderIconPrefab );
            // The index in the name lets a later, smaller count find this icon by name when it is
            // removed. The first character groups normal icons before personal ones.
            orderIcon.name = "0N_OrderIcon" + i; // 0 -> normal order; 1 -> personal order
         }
         grdOrders.Reposition();
      }

      if( personalOrderCount < newPersonalOrderCount )
      {
         for( int i = personalOrderCount; i < newPersonalOrderCount; i++ )
         {
            GameObject orderIcon = NGUITools.AddChild( grdOrders.gameObject, OrderIconPrefab );

            var sprOrderIcon = orderIcon.GetComponent<UISprite>();
            sprOrderIcon.spriteName = "star3";

            orderIcon.name = "1P_OrderIcon" + i; // 0 -> normal order; 1 -> personal order
         }
         grdOrders.Reposition();
      }

      if( orderCount > newOrderCount )
      {
         for( int i = newOrderCount; i < orderCount; i++ )
         {
            GameObject orderIcon = grdOrders.transform.Find( "0N_OrderIcon" + i ).gameObject;
            // The icon is moved out of the grid first, so the grid no longer counts it while its
            // scale tween plays backwards. It is destroyed when the tween ends, and the grid is
            // laid out again.
            orderIcon.transform.parent = orderIcon.transform.parent.parent;
            TweenScale tween = orderIcon.GetComponent<TweenScale>();
            tween.PlayReverse();
            tween.AddOnFinished( () =>
            {
               Destroy( UITweener.current.gameObject );
               grdOrders.Reposition();
            } );
         }
      }

      if( personalOrderCount > newPersonalOrderCount )
      {
         for( int i = newPersonalOrderCount; i < personalOrderCount; i++ )
         {
            GameObject orderIcon = grdOrders.transform.Find( "1P_OrderIcon" + i ).gameObject;
            orderIcon.transform.parent = orderIcon.transform.parent.parent;
            TweenScale tween = orderIcon.GetComponent<TweenScale>();
            tween.PlayReverse();
            tween.AddOnFinished( () =>
            {
               Destroy( UITweener.current.gameObject );
               grdOrders.Reposition();
            } );
         }
      }

      // Stored only after both lists are adjusted, since the loops above use the old values as
      // range bounds.
      orderCount = newOrderCount;
      personalOrderCount = newPersonalOrderCount;
   }

   /// <summary>
   /// Rebuilds the unit cards from the army's living units, sorted by GetUnitSortingNumber. It
   /// keeps the selection if that unit is still present and otherwise selects the first card.
   /// </summary>
   void UpdateArmyUnits()
   {
      List<GameObject> tblChildren = new List<GameObject>();
      foreach( Transform child in tblUnits.transform )
      {
         tblChildren.Add( child.gameObject );
      }
      tblChildren.ForEach( child => DestroyImmediate( child ) );

      int count = 0;
      var unitList = army.Units.Where( x => !x.IsDead ).ToList();

      // Sort them as per prestige (Avatar->Leader->Second->...)
      unitList.Sort( ( x, y ) => GetUnitSortingNumber( x ).CompareTo( GetUnitSortingNumber( y ) ) );

      if( unitList.Count == 0 )
      {
         this.selectedUnit = null;
      }
      else if( this.selectedUnit == null || !unitList.Contains( this.selectedUnit ) )
      {
         this.selectedUnit = unitList.First();
      }

      foreach( Unit unit in unitList )
      {
         Debug.Log( "Setting unit " + unit.Descr );

         GameObject unitItem = NGUITools.AddChild( tblUnits.gameObject, UnitPrefab );
         unitItem.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = unit;
         UIWidget unitWidget = unitItem.GetComponent<UIWidget>();
         // Passing true attaches the click handler even when editing is off, so units can always
         // be selected for viewing.
         AddButtonDelegate( unitItem, "OnUnitClick", true );

         // The appended counter makes each card name unique when two units share a sort key.
         unitWidget.name = GetUnitSortingNumber( unit ) + " - " + count++;
         UISprite unitSprite = unitWidget.GetComponent<UISprite>();
         // Front and back faces use separate atlases. The sprite comes from the unit's current
         // side.
         unitSprite.atlas = GetUnitAtlas( unit.Nationality, unit.CurrentSide.IsFront );
         unitSprite.spriteName = unit.CurrentSide.Texture_Editor;
         UISpriteData atlasSprite = unitSprite.GetAtlasSprite();
         unitSprite.width = maxUnitWidth;
         // Keeps the atlas aspect ratio at the fixed width. For example, a 280×125 sprite becomes
         // 560×250.
         unitSprite.height = (int)( atlasSprite.height * ( ( (float)maxUnitWidth ) / (float)atlasSprite.width ) );
         unitSprite.depth = 30;
      }

      // Re-do the items layout
      tblUnits.Reposition();

      scrUnits.ResetPosition();

      RepaintUnits();
   }

   /// <summary>
   /// Marks the selected unit's card with a green border and shows its name and full description.
   /// It clears both labels when nothing is selected.
   /// </summary>
   void RepaintUnits()
   {
      foreach( Transform child in tblUnits.transform )
      {
         Unit su = child.gameObject.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as Unit;
         UIWidget border = child.transform.Find( "border" ).GetComponent<UIWidget>();
         border.color = selectedUnit == su ? new Color( 0, 1, 0 ) : Color.white;
      }

      UILabel lblUnitName = GameObject.Find( "lblUnitName" ).GetComponent<UILabel>();
      UILabel lblUnitDescription = GameObject.Find( "lblUnitDescription" ).GetComponent<UILabel>();
      if( selectedUnit != null )
      {
         lblUnitName.text = selectedUnit.Descr;
         lblUnitDescription.text = selectedUnit.FullDescription;
      }
      else
      {
         lblUnitName.text = string.Empty;
         lblUnitDescription.text = string.Empty;
      }
   }

   /// <summary>
   /// Builds a sort key for side-bar options: living before dead, owned before unbought, then by
   /// cost and name. For example, a living, unbought option costing 150 named Tank gives
   /// "D0B1C0150-Tank".
   /// </summary>
   public string GetOptionSortingNumber( RecruitmentOption option )
   {
      return "D" + ( option.IsDead ? "1" : "0" ) + "B" + ( option.IsBought ? "0" : "1" ) + "C" + option.Cost.ToString( "0000" ) + "-" + option.Name;
   }

   /// <summary>
   /// Side-bar tile key, built field by field: dead last, owned first, tiles with slots before
   /// slotless ones, unlocked before locked, then cost and name. The four-digit cost format keeps
   /// keys aligned only for costs up to 9999.
   /// </summary>
   public string GetSideBarTileSortingNumber( RecruitmentTile tile )
   {
      string sortingNumber = string.Empty;
      sortingNumber += "D" + ( tile.IsDead ? "1" : "0" );
      sortingNumber += "B" + ( tile.IsBought ? "0" : "1" );
      sortingNumber += "S" + ( tile.RecruitmentSlots.Count > 0 ? "0" : "1" );
      sortingNumber += "L" + ( tile.IsLocked ? "1" : "0" );
      sortingNumber += "C" + tile.Cost.ToString( "0000" );
      sortingNumber += "-" + tile.Name;
      return sortingNumber;
   }

   /// <summary>
   /// Army-table tile key. It has the same fields as the side-bar key, minus the owned and locked
   /// flags.
   /// </summary>
   public string GetTileSortingNumber( RecruitmentTile tile )
   {
      string sortingNumber = string.Empty;
      sortingNumber += "D" + ( tile.IsDead ? "1" : "0" );
      sortingNumber += "S" + ( tile.RecruitmentSlots.Count > 0 ? "0" : "1" );
      sortingNumber += "C" + tile.Cost.ToString( "0000" );
      sortingNumber += "-" + tile.Name;
      return sortingNumber;
   }

   /// <summary>
   /// Packs unit type, length, hero flag and kudos into one number, then subtracts it from
   /// 10,000,000 so that higher-ranked units get smaller keys. Example: type 1, length 2, hero,
   /// kudos 50 gives 2110050, and the key is "07889950". Kudos takes the last four digits, so it
   /// should stay below 10000.
   /// </summary>
   public string GetUnitSortingNumber( Unit unit )
   {
      // Relevance of parameters: UnitType > Size > IsHero > Kudos   

      int sortingNumber = 0;

      sortingNumber += 3 - (int)unit.UnitType;
      sortingNumber *= 10;
      sortingNumber += 3 - unit.Length;
      sortingNumber *= 10;
      sortingNumber += unit.IsHero ? 1 : 0;
      sortingNumber *= 10000;
      sortingNumber += unit.Kudos;

      return ( 10000000 - sortingNumber ).ToString( "00000000" );
   }

   /// <summary>
   /// Handler for an empty slot's buy button. Clicking the selected slot again clears the
   /// selection; clicking another slot selects that one. The side bar switches mode on the redraw.
   /// </summary>
   public void OnBuyOptionClick()
   {
      UIButton button = UIButton.current;

      PlaySound( soundOnTap );
      RecruitmentSlot slot = army.Root.GetEntityFromPath( button.name ) as RecruitmentSlot;
      if( slot == null )
         return;

      if( selectedSlot == slot )
         selectedSlot = null;
      else
         selectedSlot = slot;

      UpdateArmyTiles();
   }

   /// <summary>
   /// Returns an army tile and every option in its slots to the pools. Unbought items are refunded
   /// their cost; owned items cost and refund nothing.
   /// </summary>
   public void OnTileClick()
   {
      UIButton button = UIButton.current;
      if( button == null )
         return;

      RecruitmentTile tile = button.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentTile;
      if( tile == null )
         return;

      // The snapshot is taken before anything moves, so undo restores the tile with its options
      // and the gold from before.
      DoBackup();

      // Cleared because the selected slot may belong to this tile, which is leaving the army.
      selectedSlot = null;

      // Must detach all of its children
      foreach( RecruitmentSlot slot in tile.RecruitmentSlots )
      {
         RecruitmentOption option = slot.RecruitmentOption;
         if( option != null )
         {
            option.Detach();
            recruitmentOptions.Add( option );

            if( !option.IsBought )
            {
               campaign.Gold += option.Cost;
               PlaySound( soundOnSell );
            }
         }
      }

      tile.Detach();
      recruitmentTiles.Add( tile );

      if( !tile.IsBought )
      {
         campaign.Gold += tile.Cost;
         PlaySound( soundOnSell );
      }
      else
      {
         PlaySound( soundOnTap );
      }

      UpdateArmyTiles();
   }

   /// <summary>
   /// Only changes which unit is shown. No snapshot is taken and no gold changes.
   /// </summary>
   public void OnUnitClick()
   {
      UIButton button = UIButton.current;
      if( button == null )
         return;

      Unit unit = button.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as Unit;
      if( unit == null )
         return;

      selectedUnit = unit;

      RepaintUnits();

   }

   /// <summary>
   /// Removes an option from its army slot back to the pool, refunding it if unbought. Its old slot
   /// becomes the selection, so the side bar immediately offers replacements for it.
   /// </summary>
   public void OnOptionClick()
   {
      UIButton button = UIButton.current;
      if( button == null )
         return;

      RecruitmentOption option = button.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentOption;
      if( option == null )
         return;

      DoBackup();

      // The slot is captured before the option is detached.
      selectedSlot = option.RecruitmentSlot;

      option.Detach();
      recruitmentOptions.Add( option );

      if( !option.IsBought )
      {
         campaign.Gold += option.Cost;
         PlaySound( soundOnSell );
      }
      else
      {
         PlaySound( soundOnTap );
      }

      UpdateArmyTiles();
   }

   /// <summary>
   /// Moves a pool tile into the army. Dead and locked tiles are refused with a message, and an
   /// unbought tile is refused when its cost is above the gold.
   /// </summary>
   public void OnSideBarTileClick()
   {
      UIButton button = UIButton.current;
      if( button == null )
         return;

      RecruitmentTile tile = button.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentTile;

      if( tile.IsDead )
      {
         WinMessage.Show( "All units provided by this tile are dead!", forClose: true, titleTag: "These heroes have fallen" );
         return;
      }

      if( tile.IsLocked )
      {
         var msg = LabelTranslator.Translate( "__SideBarTileLockedMessage", LabelTranslator.Translate( tile.CampaignPrize.Title ) );
         WinMessage.Show( msg, forClose: true, titleTag: "__ThisHeroIsLocked" );
         return;
      }

      if( !tile.IsBought )
      {
         if( tile.Cost > campaign.Gold )
         {
            WinMessage.Show( "You don't have enough [ffae00]gold[-] to buy this tile!", forClose: true, titleTag: "You're broke!" );
            return;
         }

         // Only the paid path records an undo snapshot. Placing an owned tile changes no gold and
         // is not recorded.
         DoBackup();
               
         campaign.Gold -= tile.Cost;
         PlaySound( soundOnBuy );
      }
      else
      {
         PlaySound( soundOnTap );
      }

      army.AddChild( tile );

      recruitmentTiles.Remove( tile );
      UpdateArmyTiles();
   }

   /// <summary>
   /// Fills `selectedSlot` with the clicked pool option. The side bar lists options only while a
   /// slot is selected, so the slot is set when this handler runs. The selection is cleared
   /// afterwards, so the side bar returns to tiles.
   /// </summary>
   public void OnSideBarOptionClick()
   {
      UIButton button = UIButton.current;
      if( button == null )
         return;

      RecruitmentOption option = button.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentOption;
      // Dead unit options and used-up consumable or weapon options get different messages. Either
      // way nothing is placed.
      if( option.IsDead )
      {
         if( option.Type == RecruitmentOptionType.UNIT )
            WinMessage.Show( "All units provided by this tile are dead!", forClose: true, titleTag: "These heroes have fallen" );
         else
            WinMessage.Show( "You already used all the assets provided by this option!", forClose: true, titleTag: "Only dust, here..." );
         return;
      }

      if( !option.IsBought )
      {
         if( option.Cost > campaign.Gold )
         {
            WinMessage.Show( "You don't have enough [ffae00]gold[-] to buy this option!", forClose: true, titleTag: "You're broke!" );
            return;
         }

         DoBackup();

         campaign.Gold -= option.Cost;
         PlaySound( soundOnBuy );
      }
      else
      {
         PlaySound( soundOnTap );
      }

      selectedSlot.AddChild( option );

      recruitmentOptions.Remove( option );
      selectedSlot = null;
      UpdateArmyTiles();
   }

   /// <summary>
   /// Asks for confirmation before repairing. The price is the full Cost of the clicked button's
   /// tile or option, which UpdateArmyTiles attached to the button. Repair runs only from the
   /// dialog's yes callback.
   /// </summary>
   public void OnBtnRepair()
   {
      UIButton button = UIButton.current;
      if( button == null )
         return;

      var option = button.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity;

      // The entity is either a tile or an option. Whichever type it is supplies the cost.
      int cost = ( option as RecruitmentTile ) != null ? ( option as RecruitmentTile ).Cost : ( option as RecruitmentOption ).Cost;
      if( cost > campaign.Gold )
      {
         WinMessage.Show( "You don't have enough [ffae00]gold[-] to repair this item!", forClose: true, titleTag: "You're broke!" );
         return;
      }

      string msg = "Do you want to repair your tank(s) for [ffae00]{0} gold[-]?";
      msg = LabelTranslator.Translate( msg, cost.ToString() );
      WinMessage.Show( msg, false, false, null, null, () => Repair( option ), "Message from Workshop", showYesNo: true );
   }

   /// <summary>
   /// Clears damage markers on every damaged unit the entity's FindAll returns, then charges the
   /// item's cost. The snapshot comes first, so undo restores both the markers and the gold.
   /// </summary>
   public void Repair( XmlGameEntity option )
   {
      DoBackup();

      var units = option.FindAll<Unit>().Where( x => x.DamageMarkers != null );
      foreach( var unit in units )
      {
         unit.DamageMarkers = null;
      }

      int cost = ( option as RecruitmentTile ) != null ? ( option as RecruitmentTile ).Cost : ( option as RecruitmentOption ).Cost;
      campaign.Gold -= cost;
      PlaySound( soundOnBuy );

      UpdateArmyTiles();
   }

   /// <summary>
   /// Handles the fixed toolbar buttons by matching the clicked object's scene name, so renaming
   /// those objects disconnects them.
   /// </summary>
   public void Button_Click()
   {
      UIButton button = UIButton.current;
      if( button == null )
         return;

      if( button.name == "sprBtnBack" ) // Edit this if the name changes
      {
         GameEnvironment.Instance.SceneManager.LoadLevel("CampaignStory", transitionType: "Transitions/SMFadeTransition" );
         return;
      }

      if( button.name == "sprBtnRestart" )
      {
         // In story mode the pools go back into the campaign before Init, so that
         // ReloadFromScenario can take them out again.
         if( scenario != null && scenario.IsStoryMode )
            UpdateCampaignRecruitment();
         Init();
      }

      if( button.name == "sprBtnUndo" )
      {
         if( backupIndex <= 0 )
            return;

         // When undoing from the newest state, the current state is saved first and the index
         // moved back onto it, so redo can return to it. Example: with 2 backups at index 2, the
         // save makes 3 entries at index 3, the index drops to 2, and entry 1 is loaded.
         if( backupIndex == backups.Count )
         {
            DoBackup(); // This will store the current state so it can be retrieved with REDO
            backupIndex--;
         }

         LoadFromBackup( backups[ --backupIndex ] );
      }

      if( button.name == "sprBtnRedo" )
      {
         // Redo needs an entry after the current one. The last entry is the state that the first
         // undo saved.
         if( backupIndex >= backups.Count - 1 )
            return;

         LoadFromBackup( backups[ ++backupIndex ] );
      }

      if( button.name == "sprBtnPlay" )
      {
         OnPlay();
      }

      if( button.name == "btnShowArmy" )
      {
         UpdateArmyUnits();
         TweenPosition tPos = GameObject.Find( "ArmyPanel" ).GetComponent<TweenPosition>();

         // Playing forward, resetting, then playing forward again restarts the slide-in from its
         // starting position.
         tPos.PlayForward();
         tPos.ResetToBeginning();
         tPos.PlayForward();
      }
      if( button.name == "btnHideArmy" )
      {
         TweenPosition tPos = GameObject.Find( "ArmyPanel" ).GetComponent<TweenPosition>();
         tPos.PlayReverse();
      }
      if( button.name == "dhItems" )
      {
         // Clicking the items area drops the slot selection, so the side bar shows tiles again.
         selectedSlot = null;
         UpdateArmyTiles();
      }
   }

   /// <summary>
   /// Returns whether the army provides any order and shows a warning when the total is zero.
   /// </summary>
   public bool CheckThatOrdersAreOk()
   {
      bool ordersExist = GetTotalOrderCount()>0;

      if( !ordersExist )
         WinMessage.Show("Your army has no orders! Hire at least a unit with a star.",
                         forClose:true,
                         titleTag:"No Orders");

      return ordersExist;
   }

   public void OnPlay()
   {

   }

   /// <summary>
   /// Hands the current pools back to the campaign entity. This is the reverse of what
   /// ReloadFromScenario does in story mode.
   /// </summary>
   public void UpdateCampaignRecruitment()
   {
      //PRINCIPALLY CAMPAIGN RELATED PART
      foreach( RecruitmentTile tile in recruitmentTiles )
         campaign.AddChild( tile );

      foreach( RecruitmentOption option in recruitmentOptions )
         campaign.AddChild( option );
   }

   void Update()
   {
   }

   /// <summary>
   /// Applies the scale to the atlas size, then enforces minimum width and then minimum height,
   /// each keeping the aspect ratio. Children are scaled by the final ratio. Example: a 100×50
   /// sprite with minimums 160×100 becomes 160×80, then 200×100, so its children are scaled by 2.
   /// </summary>
   void ResizeSprite( UISprite sprite, int minWidth, int minHeight, ref float scale )
   {
      UISpriteData spriteInfo = sprite.GetAtlasSprite();
      sprite.width = (int)( spriteInfo.width * scale );
      sprite.height = (int)( spriteInfo.height * scale );
      if( sprite.width < minWidth )
      {
         sprite.width = minWidth;
         sprite.height = (int)( sprite.width * ( ( (float)spriteInfo.height ) / (float)spriteInfo.width ) );
      }

      if( sprite.height < minHeight )
      {
         sprite.height = minHeight;
         sprite.width = (int)( sprite.height * ( ( (float)spriteInfo.width ) / (float)spriteInfo.height ) );
      }

      float ratio = ( (float)sprite.width / (float)spriteInfo.width );
      ResizeSpriteChildren( sprite, ratio );
   }

   /// <summary>
   /// Scales the size and local position of every unanchored child sprite by the same ratio,
   /// recursively. Anchored children are left to their anchors.
   /// </summary>
   void ResizeSpriteChildren( UISprite sprite, float ratio )
   {
      foreach( Transform tfChild in sprite.transform )
      {
         UISprite spriteChild = tfChild.gameObject.GetComponent<UISprite>();
         if( spriteChild != null && !spriteChild.isAnchored )
         {
            spriteChild.width = (int)( spriteChild.width * ratio );
            spriteChild.height = (int)( spriteChild.height * ratio );

            tfChild.localPosition = tfChild.localPosition * ratio;

            ResizeSpriteChildren( spriteChild, ratio );
         }
      }
   }

   /// <summary>
   /// Adds a click handler by method name through EventDelegate, so handler methods must keep the
   /// names passed in. With editing off, handlers are added only when `ignoreEditingFlag` is true.
   /// </summary>
   void AddButtonDelegate( GameObject widget, string eventName = "Button_Click", bool ignoreEditingFlag = false )
   {
      if( !ignoreEditingFlag && !allowEditing ) // allowEditing might be set from an editBox
         return;

      UIButton button = widget.GetComponent<UIButton>();
      if( button != null )
      {
         EventDelegate ed = new EventDelegate( this, eventName );
         button.onClick.Add( ed );
      }
   }

   UIAtlas GetRecruitmentAtlas( string nationality )
   {
      // First throws when no atlas carries the expected name. Each nationality therefore needs a
      // matching atlas in the array, and the same applies to the two lookups below.
      return recruitmentAtlases.First( x => x.name == "Recruit" + nationality + "Atlas" );
   }

   UIAtlas GetOptionAtlas( string nationality )
   {
      return optionAtlases.First( x => x.name == "Counter" + nationality + "Atlas" );
   }

   UIAtlas GetUnitAtlas( string nationality, bool isFront )
   {
      return isFront ?
             unitAtlases.First( x => x.name == "Unit" + nationality + "Atlas" )
                     :
             unitAtlases.First( x => x.name == "Unit" + nationality + "Atlas_back" );
   }

   /// <summary>
   /// Stopping before Play restarts the clip from the beginning, even when the same sound is still
   /// playing.
   /// </summary>
   void PlaySound( AudioClip audioClip )
   {
      audioSource.clip = audioClip;
      audioSource.Stop();
      audioSource.Play();
   }
}
