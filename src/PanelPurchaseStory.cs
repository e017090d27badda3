using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class PanelPurchaseStory.
/// </summary>
public class PanelPurchaseStory : MonoBehaviour {
  public AudioClip soundOnSell;
  public AudioClip soundOnBuy;
  public AudioClip soundOnTap;

  /// <summary>
  /// The backups.
  /// </summary>
  private List<PanelPurchaseState> backups;

  /// <summary>
  /// The backup index.
  /// </summary>
  public int backupIndex;

  /// <summary>
  /// The win message.
  /// </summary>
  public WinMessage winMessage;

  /// <summary>
  /// The sprite wounded.
  /// </summary>
  public Sprite spriteWounded;

  /// <summary>
  /// The sprite killed.
  /// </summary>
  public Sprite spriteKilled;

  /// <summary>
  /// The recruitment item prefab.
  /// </summary>
  public GameObject RecruitmentItemPrefab;

  /// <summary>
  /// The recruitment option prefab.
  /// </summary>
  public GameObject RecruitmentOptionPrefab;

  /// <summary>
  /// The unit prefab.
  /// </summary>
  public GameObject UnitPrefab;

  /// <summary>
  /// The buy recruitment option prefab.
  /// </summary>
  public GameObject BuyRecruitmentOptionPrefab;

  /// <summary>
  /// The side bar recruitment item prefab.
  /// </summary>
  public GameObject SideBarRecruitmentItemPrefab;

  /// <summary>
  /// The SPR wounded prefab.
  /// </summary>
  public GameObject SprWoundedPrefab;

  /// <summary>
  /// The SPR dead prefab.
  /// </summary>
  public GameObject SprDeadPrefab;

  /// <summary>
  /// The order icon prefab.
  /// </summary>
  public GameObject OrderIconPrefab;

  /// <summary>
  /// The color no gold amount.
  /// </summary>
  public Color colorNoGoldAmount;

  /// <summary>
  /// The audio source.
  /// </summary>
  public AudioSource audioSource;

  /// <summary>
  /// The scr side bar.
  /// </summary>
  public UIScrollView scrSideBar;

  /// <summary>
  /// The TBL side bar.
  /// </summary>
  public UITable tblSideBar;

  /// <summary>
  /// The scr items.
  /// </summary>
  public UIScrollView scrItems;

  /// <summary>
  /// The TBL items.
  /// </summary>
  public UITable tblItems;


  /// <summary>
  /// The scr units.
  /// </summary>
  public UIScrollView scrUnits;

  /// <summary>
  /// The TBL units.
  /// </summary>
  public UITable tblUnits;

  /// <summary>
  /// The LBL gold amount.
  /// </summary>
  public UILabel lblGoldAmount;

  /// <summary>
  /// The LBL order amount.
  /// </summary>
  public UILabel lblOrderAmount;

  /// <summary>
  /// The scenario.
  /// </summary>
  public Scenario scenario;

  /// <summary>
  /// The game state.
  /// </summary>
  public GameState gameState;

  /// <summary>
  /// The army side.
  /// </summary>
  private PlayerSide armySide;

  /// <summary>
  /// The army.
  /// </summary>
  private Army army;

  /// <summary>
  /// The recruitment atlases.
  /// </summary>
  public UIAtlas[] recruitmentAtlases = null;

  /// <summary>
  /// The option atlases.
  /// </summary>
  public UIAtlas[] optionAtlases = null;

  /// <summary>
  /// The unit atlases (frontside and backside mixed)
  /// </summary>
  public UIAtlas[] unitAtlases = null;

  /// <summary>
  /// The selected slot.
  /// </summary>
  public RecruitmentSlot selectedSlot = null;

  /// <summary>
  /// The recruitment options.
  /// </summary>
  public List<RecruitmentOption> recruitmentOptions;

  /// <summary>
  /// The recruitment tiles.
  /// </summary>
  public List<RecruitmentTile> recruitmentTiles;

  /// <summary>
  /// The selected unit.
  /// </summary>
  public Unit selectedUnit;

  /// <summary>
  /// The campaign.
  /// </summary>
  public Campaign campaign;

  /// <summary>
  /// Rows are indexed by the tile's slot count, and the entries are marker offsets for the tile's
  /// own units.
  /// </summary>
  private Vector3[][] tileIconPositions = new Vector3[][] { 
    /*28x28*/new Vector3[] { 
      /*normal  */new Vector3(332, -477, 0), 
    }, 
    /*46x28*/null, 
    /*88x28*/null, 

    /*50x50*/new Vector3[] { 
      /*normal  */new Vector3(828, -338, 0), 
    }, 
    /*100x100*/new Vector3[] { 
      /*normal  */new Vector3(917, -259, 0), 
      /*normal  */new Vector3(1081, -262, 0), 
      /*normal  */new Vector3(917, -434, 0), 
      /*normal  */new Vector3(1081, -434, 0), 
    }, 
  };

  /// <summary>
  /// Rows are indexed by an option's unit count from 0 to 4, and the entries are marker offsets.
  /// </summary>
  private Vector3[][] optionIconPositions = new Vector3[][] { 
    /*empty         */new Vector3[0] {}, 

    /*held          */new Vector3[] { 
      /*normal      */new Vector3(0, 0, 0) 
    }, 
    /*standard_loose*/new Vector3[] { 
      /*normal      */new Vector3(-75, 0, 0), 
      /*normal      */new Vector3(75, 0, 0) 
    }, 
    /*standard      */new Vector3[] { 
      /*normal      */new Vector3(-75, 0, 0), 
      /*normal      */new Vector3(29, -68, 0), 
      /*normal      */new Vector3(75, 0, 0) 
    }, 
    /*extended      */new Vector3[] { 
      /*normal      */new Vector3(0, 0, 0), 
      /*normal      */new Vector3(0, 0, 0), 
      /*normal      */new Vector3(0, 0, 0), 
      /*normal      */new Vector3(0, 0, 0) 
    }, 
  };

  /// <summary>
  /// The min width of the side bar tile sprites.
  /// </summary>	
  public int minSideBarTileWidth = 120;

  /// <summary>
  /// The min height of the side bar tile sprites.
  /// </summary>
  public int minSideBarTileHeight = 50;

  /// <summary>
  /// The min width of the side bar option sprites.
  /// </summary>	
  public int minSideBarOptionWidth = 125;

  /// <summary>
  /// The min height of the side bar option sprites.
  /// </summary>
  public int minSideBarOptionHeight = 125;

  /// <summary>
  /// The min width of the tile sprite
  /// </summary>
  public int minTileWidth = 160;

  /// <summary>
  /// The min height of the tile sprite
  /// </summary>
  public int minTileHeight = 100;

  /// <summary>
  /// The max unit width.
  /// </summary>
  public int maxUnitWidth = 560;

  /// <summary>
  /// The max unit height.
  /// </summary>
  public int maxUnitHeight = 250;

  /// <summary>
  /// The side bar tile scale.
  /// </summary>
  public float sideBarTileScale = 1.0f;

  /// <summary>
  /// The side bar option scale.
  /// </summary>
  public float sideBarOptionScale = 1.0f;

  /// <summary>
  /// The tile scale.
  /// </summary>
  public float tileScale = 1.0f;

  /// <summary>
  /// The unit scale.
  /// </summary>
  public float unitScale = 1.0f;

  /// <summary>
  /// The side paper.
  /// </summary>
  public UISprite sprSidePaper;

  private string campaignName;

  /// <summary>
  /// This is the number of shared order icons currently in grdOrders.
  /// </summary>
  private int orderCount;

  /// <summary>
  /// This is the number of personal order icons currently in grdOrders.
  /// </summary>
  private int personalOrderCount;

  /// <summary>
  /// Gets the backup.
  /// </summary>
  /// <returns>PanelPurchaseState.</returns>
  public PanelPurchaseState GetBackup() {
    PanelPurchaseState state;

    state = new PanelPurchaseState();

    state.Gold = campaign.Gold;

    // The lists are copied so that later Add and Remove calls on the live lists leave the snapshot
    // unchanged. The tiles, options and slots inside are the same objects in both.
    state.ArmyRecruitmentTiles = army.RecruitmentTiles.ToList();

    state.RecruitmentTiles = recruitmentTiles.ToList();
    state.RecruitmentOptions = recruitmentOptions.ToList();

    state.SelectedSlot = selectedSlot;

    // This is one flat list ordered tile by tile and slot by slot, with null for an empty slot.
    // LoadFromBackup reads it back in the same order, so a tile's slot list must keep its order
    // and length between backup and restore.
    state.ArmyRecruitmentOptions = new List<RecruitmentOption>();

    foreach (RecruitmentTile tile in state.ArmyRecruitmentTiles) {
      foreach (RecruitmentSlot slot in tile.RecruitmentSlots) {
        state.ArmyRecruitmentOptions.Add(slot.RecruitmentOption);
      }
    }

    // Damage is stored by position in army.Units and restored by the same index, so the army must
    // list its units in the same order after the tiles are re-added.
    state.DamageMarkers = new List<int[]>();

    foreach (Unit unit in army.Units) {
      state.DamageMarkers.Add(unit.DamageMarkers);
    }

    return state;
  }

  /// <summary>
  /// Loads from backup.
  /// </summary>
  /// <param name="backup">The backup.</param>
  public void LoadFromBackup(PanelPurchaseState backup) {
    campaign.Gold = backup.Gold;

    army.RemoveAll();

    recruitmentTiles = backup.RecruitmentTiles.ToList();
    recruitmentOptions = backup.RecruitmentOptions.ToList();

    selectedSlot = backup.SelectedSlot;

    int optionIndex = 0;

    foreach (RecruitmentTile tile in backup.ArmyRecruitmentTiles) {
      army.AddChild(tile);

      foreach (RecruitmentSlot slot in tile.RecruitmentSlots) {
        RecruitmentOption option = backup.ArmyRecruitmentOptions[optionIndex++];

        // The slot is emptied before the stored option is attached, so an option added after the
        // snapshot does not stay behind. A null entry leaves the slot empty.
        slot.RemoveAll();

        if (option != null) {
          slot.AddChild(option);
        }
      }
    }

    List<Unit> units = army.Units;

    for (int i = 0; i < backup.DamageMarkers.Count; i++) {
      units[i].DamageMarkers = backup.DamageMarkers[i];
    }

    UpdateArmyTiles();
    UpdateArmyUnits();
  }

  /// <summary>
  /// Does the backup.
  /// </summary>
  public void DoBackup() {
    // Everything from backupIndex onward is the redo tail, so a new action drops it before
    // appending. The snapshot taken here is the state before the action, so entries below
    // backupIndex are undo targets. Example: backups [A,B,C] with index 1 become [A,X] with index
    // 2.
    backups.RemoveRange(backupIndex, backups.Count - backupIndex);

    backups.Add(GetBackup());

    backupIndex++;
  }

  // Start is called just before any of the
  // Update methods is called the first time.
  void Start() {
    audioSource = transform.Find("audioSource").GetComponent<AudioSource>();

    // Setup side bar
    scrSideBar = GameObject.Find("scrSideBar").GetComponent<UIScrollView>();
    tblSideBar = GameObject.Find("tblSideBar").GetComponent<UITable>();


    // Setup items
    scrItems = GameObject.Find("scrItems").GetComponent<UIScrollView>();
    tblItems = GameObject.Find("tblItems").GetComponent<UITable>();

    // Setup units
    scrUnits = GameObject.Find("scrUnits").GetComponent<UIScrollView>();
    tblUnits = GameObject.Find("tblUnits").GetComponent<UITable>();

    // Setup labels
    lblGoldAmount = GameObject.Find("lblGoldAmount").GetComponent<UILabel>();
    lblOrderAmount = GameObject.Find("lblOrderAmount").GetComponent<UILabel>();

    sprSidePaper = GameObject.Find("sprSidePaper").GetComponent<UISprite>();


    // only one story for now

    campaignName = CampaignManager.Instance.PlayingCampaign != null ? CampaignManager.Instance.PlayingCampaign.Name : "GER_S";

    // Init game
    Init();
  }

  /// <summary>
  /// Init this instance.
  /// </summary>
  void Init() {
    PlayerSide armySide;

    backups = new List<PanelPurchaseState>();

    backupIndex = 0;

    selectedSlot = null;
    selectedUnit = null;

    // First load the scenario and campaign
    CampaignManager.Instance.PlayingCampaign = campaign = CampaignManager.Instance.GetStoryModeCampaign(campaignName);
    CampaignManager.Instance.PlayingScenario = scenario = CampaignManager.Instance.GetStoryModeScenario(campaignName);

    foreach (Unit unit in scenario.GameState.OwnArmy.Units) {
      unit.HardReset();
    }

    armySide = scenario.GameState.OwnArmy.PlayerSide;

    // This method can be used for resetting gold and reinitializing the scenario
    ReloadFromScenario(scenario, armySide);
  }

  /// <summary>
  /// Reloads from scenario.
  /// </summary>
  /// <param name="newScenario">The new scenario.</param>
  /// <param name="newArmySide">The new army side.</param>
  void ReloadFromScenario(Scenario newScenario = null, PlayerSide? newArmySide = null) {
    if (newScenario != null) {
      scenario = newScenario;
      gameState = newScenario.GameState;
    }

    if (newArmySide != null) {
      armySide = (PlayerSide)newArmySide;
    }

    army = gameState.Armies[(int)armySide];

    if (newScenario.IsStoryMode) {
      UILabel lblRogueMissionNr = GameObject.Find("lblRogueMissionNumber").GetComponent<UILabel>();
      lblRogueMissionNr.text = LabelTranslator.Translate("__RogueMissionNumberText") + (campaign.CurrentScenarioIndex + 1);

      // In story mode the pool comes from what the campaign stored. The campaign is then emptied
      // so the pool lives only in these lists until play.
      recruitmentOptions = campaign.FindAll<RecruitmentOption>(null, null, true).ToList();
      recruitmentTiles = campaign.FindAll<RecruitmentTile>(null, null, true).ToList();

      campaign.RemoveAll();
    } else {
      recruitmentOptions = XmlGameEntity.GetAllFromRepository<RecruitmentOption>(true, true).Where(x => x.PlayerSide == army.PlayerSide).ToList();
      recruitmentTiles = XmlGameEntity.GetAllFromRepository<RecruitmentTile>(true, true).Where(x => x.PlayerSide == army.PlayerSide && x.VisibleInEditor).ToList();

      // Entries already in the army are removed by name so the same item is not offered twice.
      foreach (RecruitmentTile tile in army.RecruitmentTiles) {
        recruitmentTiles.RemoveAll(x => x.Name == tile.Name);
      }

      foreach (RecruitmentOption option in army.RecruitmentOptions) {
        recruitmentOptions.RemoveAll(x => x.Name == option.Name);
      }
    }

    // Hidden tiles leave the army. Their options return to the pool already paid for.
    foreach (RecruitmentTile tile in army.RecruitmentTiles) {
      if (!tile.VisibleInEditor) {
        tile.Detach(false);

        foreach (RecruitmentOption option in tile.RecruitmentOptions) {
          option.Detach(false);
          option.IsBought = true;

          recruitmentOptions.Add(option);
        }
      }
    }

    // Dead tiles and options return to the pool, where they show as dead and cannot be re-hired.
    foreach (RecruitmentTile tile in army.RecruitmentTiles) {
      if (tile.IsDead) {
        tile.Detach(false);

        recruitmentTiles.Add(tile);
      }
    }

    foreach (RecruitmentOption option in army.RecruitmentOptions) {
      if (option.IsDead) {
        option.Detach(false);

        recruitmentOptions.Add(option);
      }
    }

    UpdateArmyTiles();
    UpdateArmyUnits();
  }

  /// <summary>
  /// Shows the side bar tiles.
  /// </summary>
  void ShowSideBarTiles() {
    List<GameObject> children = new List<GameObject>();

    foreach (Transform child in tblSideBar.transform) {
      children.Add(child.gameObject);
    }

    // DestroyImmediate removes the old rows now, so Reposition below does not count them.
    children.ForEach(child => { DestroyImmediate(child); });

    List<RecruitmentTile> recruitmentTiles = this.recruitmentTiles;

    sprSidePaper.color = Color.white;

    foreach (RecruitmentTile tile in recruitmentTiles) {
      GameObject go;

      UIWidget widget;

      UISprite sprite;

      UISprite sprGoldIcon;

      UILabel lblGoldAmount;

      UISprite sprIsDead;

      bool isDead;

      // Instantiate tile in sidebar
      go = NGUITools.AddChild(tblSideBar.gameObject, SideBarRecruitmentItemPrefab);
      go.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = tile;

      widget = go.GetComponent<UIWidget>();
      AddButtonDelegate(go, "OnSideBarTileClick");

      widget.name = GetSideBarTileSortingNumber(tile);

      sprite = widget.GetComponent<UISprite>();
      sprite.atlas = GetRecruitmentAtlas(tile.Nationality);
      sprite.spriteName = tile.Name;

      // Get the gold text components
      sprGoldIcon = widget.transform.Find("sprItemGoldIcon").GetComponent<UISprite>();
      lblGoldAmount = widget.transform.Find("lblItemGoldAmount").GetComponent<UILabel>();

      // Get the sprite component
      sprIsDead = widget.transform.Find("sprIsDead").GetComponent<UISprite>();

      // Toggle gold and skull on death state
      isDead = tile.IsDead;

      sprIsDead.gameObject.SetActive(isDead);

      sprGoldIcon.gameObject.SetActive(!isDead);
      lblGoldAmount.gameObject.SetActive(!isDead);

      if (!isDead) {
        // Only show the gold texts if the option is not dead
        if (tile.IsLocked) {
          sprGoldIcon.color = Color.red;
          lblGoldAmount.color = colorNoGoldAmount;
          lblGoldAmount.fontSize = 16;
          // The text is translated here already, so the label must not translate it again.
          lblGoldAmount.IgnoreTranslation = true;

          lblGoldAmount.text = LabelTranslator.Translate("LOCKED", null).ToUpper() + "!";
        } else if (tile.IsBought) {
          sprGoldIcon.color = Color.green;
          lblGoldAmount.color = Color.green;

          lblGoldAmount.text = "OWNED";
        } else {
          // Red is used only when the cost is strictly above the gold, so an exact amount still
          // counts as affordable.
          lblGoldAmount.text = tile.Cost.ToString("#,##0");

          // Make the text red if option costs more gold then we have
          if (tile.Cost > campaign.Gold) {
            sprGoldIcon.color = Color.red;
            lblGoldAmount.color = colorNoGoldAmount;
          }
        }
      }

      ResizeSprite(sprite, minSideBarTileWidth, minSideBarTileHeight, ref sideBarTileScale);
    }

    tblSideBar.Reposition();

    scrSideBar.ResetPosition();
  }

  /// <summary>
  /// Shows the side bar options.
  /// </summary>
  /// <param name="slot">The slot.</param>
  void ShowSideBarOptionsFor(RecruitmentSlot slot) {
    List<GameObject> children = new List<GameObject>();

    foreach (Transform child in tblSideBar.transform) {
      children.Add(child.gameObject);
    }

    children.ForEach(child => { DestroyImmediate(child); });

    // The grey paper marks that the side bar is showing options for a slot.
    sprSidePaper.color = new Color(0.6f, 0.6f, 0.6f);

    // Only options that fit the selected slot are listed.
    var options = recruitmentOptions.Where(x => x.IsCompatibleWith(slot));

    foreach (RecruitmentOption option in options) {
      GameObject go;

      UIWidget widget;

      UISprite sprite;

      UISprite sprGoldIcon;

      UILabel lblGoldAmount;

      UISprite sprIsDead;

      bool isDead;

      // Instantiate option in sidebar
      go = NGUITools.AddChild(tblSideBar.gameObject, SideBarRecruitmentItemPrefab);
      go.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = option;

      widget = go.GetComponent<UIWidget>();
      AddButtonDelegate(go, "OnSideBarOptionClick");

      widget.name = GetOptionSortingNumber(option);

      sprite = widget.GetComponent<UISprite>();
      // Option sprites use the atlas of the nationality of the slot's tile.
      sprite.atlas = GetOptionAtlas(slot.RecruitmentTile.Nationality);
      sprite.spriteName = option.Name;

      // Get the gold text components
      sprGoldIcon = widget.transform.Find("sprItemGoldIcon").GetComponent<UISprite>();
      lblGoldAmount = widget.transform.Find("lblItemGoldAmount").GetComponent<UILabel>();

      // Get the sprite component
      sprIsDead = widget.transform.Find("sprIsDead").GetComponent<UISprite>();

      // Toggle gold and skull on death state
      isDead = option.IsDead;

      sprIsDead.gameObject.SetActive(isDead);

      sprGoldIcon.gameObject.SetActive(!isDead);
      lblGoldAmount.gameObject.SetActive(!isDead);

      if (!isDead) {
        // Only show the gold texts if the option is not dead
        if (option.IsBought) {
          sprGoldIcon.color = Color.green;
          lblGoldAmount.color = Color.green;

          lblGoldAmount.text = "OWNED";
        } else {
          lblGoldAmount.GetComponent<UILabel>().text = option.Cost.ToString("#,##0");

          // Make the text red if option costs more gold then we have
          if (option.Cost > campaign.Gold) {
            sprGoldIcon.color = Color.red;
            lblGoldAmount.color = colorNoGoldAmount;
          }
        }
      }

      ResizeSprite(sprite, minSideBarOptionWidth, minSideBarOptionHeight, ref sideBarOptionScale);
    }

    tblSideBar.Reposition();

    scrSideBar.ResetPosition();
  }

  /// <summary>
  /// Updates the army tiles.
  /// </summary>
  void UpdateArmyTiles() {
    List<GameObject> children = new List<GameObject>();

    foreach (Transform child in tblItems.transform) {
      children.Add(child.gameObject);
    }

    children.ForEach(child => { DestroyImmediate(child); });

    // Hidden tiles are kept off the shelf.
    foreach (RecruitmentTile tile in army.RecruitmentTiles.Where(x => x.VisibleInEditor)) {
      GameObject go;

      UIWidget widget;

      UISprite sprite;

      go = NGUITools.AddChild(tblItems.gameObject, RecruitmentItemPrefab);
      go.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = tile;

      widget = go.GetComponent<UIWidget>();

      widget.name = GetTileSortingNumber(tile);

      AddButtonDelegate(go, "OnTileClick");

      sprite = widget.GetComponent<UISprite>();
      sprite.atlas = GetRecruitmentAtlas(tile.Nationality);
      sprite.spriteName = tile.Name;

      // Only units held directly by the tile are counted here. Units inside options get their
      // markers on the option.
      Unit[] tileUnits = tile.Units.Where(x => x.Parent == tile).ToArray();

      for (int i = 0; i < tileUnits.Length; i++) {
        Unit unit = tileUnits[i];

        if (unit.IsWounded) {
          // First add wounded sprite
          GameObject spr = NGUITools.AddChild(widget.gameObject, SprWoundedPrefab);

          // The row is picked by the tile's slot count and the column by the unit's position among
          // the tile's own units. Rows 1 and 2 are null and the others have one or four entries,
          // so a marked unit must fit the row for its slot count.
          spr.transform.localPosition = tileIconPositions[tile.RecruitmentSlots.Count][i];
        }

        if (unit.IsDead) {
          // First add dead sprite
          GameObject spr = NGUITools.AddChild(widget.gameObject, SprDeadPrefab);

          spr.transform.localPosition = tileIconPositions[tile.RecruitmentSlots.Count][i];
        }
      }

      // Add repair button
      if (tileUnits.Any(x => !x.IsDead && x.DamageMarkers != null)) {
        // The button appears only when some living unit is damaged.
        UIWidget btnRepair = widget.transform.Find("btnRepair").GetComponent<UIWidget>();
        btnRepair.gameObject.SetActive(true);

        btnRepair.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = tile;

        // A red button stays clickable, and OnBtnRepair checks the gold again.
        if (tile.Cost > campaign.Gold) {
          btnRepair.color = Color.red;
        }

        AddButtonDelegate(btnRepair.gameObject, "OnBtnRepair");
      }

      // Add the options
      RecruitmentOption option;

      foreach (RecruitmentSlot slot in tile.RecruitmentSlots) {
        option = slot.RecruitmentOption;

        GameObject optionGO;

        UIWidget optionWidget;

        UISprite optionSprite;

        optionGO = NGUITools.AddChild(widget.gameObject, option == null ? BuyRecruitmentOptionPrefab : RecruitmentOptionPrefab);

        optionWidget = optionGO.GetComponent<UIWidget>();

        optionWidget.transform.localPosition = new Vector3(slot.X, slot.Y, 0);

        optionWidget.name = slot.ToString();

        optionSprite = optionWidget.GetComponent<UISprite>();
        optionSprite.width = slot.Width;
        optionSprite.height = slot.Height;

        optionWidget.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = option;

        if (option != null) {
          optionSprite.atlas = GetOptionAtlas(tile.Nationality);
          optionSprite.spriteName = option.Name;

          AddButtonDelegate(optionGO, "OnOptionClick");

          // Add the icon if this is a unit recruitment option
          if (option.Type == RecruitmentOptionType.UNIT) {
            List<Unit> optionUnits = option.FindAll<Unit>(x => x.Parent == option, null, true);

            // Add repair button
            if (optionUnits.Any(x => !x.IsDead && x.DamageMarkers != null)) {
              UIWidget btnRepair = optionWidget.transform.Find("btnRepair").GetComponent<UIWidget>();
              btnRepair.gameObject.SetActive(true);

              btnRepair.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = option;

              if (option.Cost > campaign.Gold) {
                btnRepair.color = Color.red;
              }

              AddButtonDelegate(btnRepair.gameObject, "OnBtnRepair");
            }

            for (int unitCount = optionUnits.Count(), i = 0; i < unitCount; i++) {
              Unit unit = optionUnits[i];

              if (unit.IsWounded) {
                // First add wounded sprite
                GameObject spr = NGUITools.AddChild(optionWidget.gameObject, SprWoundedPrefab);

                // The row is picked by the option's unit count, from 0 to 4. A marker can only be
                // placed when the option has at most four units.
                spr.transform.localPosition = optionIconPositions[unitCount][i];
              }

              if (unit.IsDead) {
                // First add dead sprite
                GameObject spr = NGUITools.AddChild(optionWidget.gameObject, SprDeadPrefab);

                spr.transform.localPosition = optionIconPositions[unitCount][i];
              }
            }
          } else if (option.Type == RecruitmentOptionType.CONSUMABLE || option.Type == RecruitmentOptionType.WEAPON) {
            UISprite[] sprites = new UISprite[3];

            for (int i = 0; i < sprites.Length; i++) {
              sprites[i] = optionWidget.transform.Find("sprConsumable" + i).GetComponent<UISprite>();
              sprites[i].gameObject.SetActive(true);
            }

            // The prefab's first two pips define the active and inactive colors, so they must be
            // read before the loop repaints them. Example: Count 2 lights pips 0 and 1.
            Color activeColor = sprites[0].color;
            Color inactiveColor = sprites[1].color;

            for (int i = 0; i < sprites.Length; i++) {
              sprites[i].color = i < option.Count ? activeColor : inactiveColor;
            }
          }
        } else {
          AddButtonDelegate(optionGO, "OnBuyOptionClick");
          // An empty slot's button carries the slot itself, because OnBuyOptionClick needs to know
          // which slot was tapped.
          optionWidget.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = slot;
        }

        // Only an empty selected slot is highlighted with the CHOOSE prompt.
        if (slot == selectedSlot && (selectedSlot.ChildCount == 0)) {
          UIButton btn = optionWidget.GetComponent<UIButton>();

          btn.defaultColor = new Color(0f, 1f, 0f);
          btn.hover = new Color(0f, 0.8f, 0f);
          btn.pressed = new Color(0f, 0.6f, 0f);

          btn.GetComponentInChildren<UILabel>().text = "[ff9900]CHOOSE";
        }
      }

      // Resizing comes after the markers and slot widgets are added, so they scale together with
      // the tile.
      ResizeSprite(sprite, minTileWidth, minTileHeight, ref tileScale);
    }

    tblItems.Reposition();

    scrItems.ResetPosition();

    // The side bar follows the selection, showing options when a slot is selected and tiles
    // otherwise.
    if (selectedSlot == null) {
      ShowSideBarTiles();
    } else {
      ShowSideBarOptionsFor(selectedSlot);
    }

    // Update gold counter
    lblGoldAmount.text = campaign.Gold.ToString("#,##0");

    UpdateOrderIcons();
  }

  private int GetTotalOrderCount() {
    return army.GetOrders(true, true, false, false, true).Count();
  }

  private int GetPersonalOrderCount() {
    return army.GetOrders(false).Count();
  }

  private void UpdateOrderIcons() {
    UIGrid grdOrders = GameObject.Find("grdOrders").GetComponent<UIGrid>();

    int personalOrderCount = GetPersonalOrderCount();
    // Personal orders are counted apart from the total, so each kind can keep its own icon style.
    int sharedOrderCount = GetTotalOrderCount() - personalOrderCount;

    // Order amount rises
    if (orderCount < sharedOrderCount) {
      for (int i = orderCount; i < sharedOrderCount; i++) {
        GameObject go = NGUITools.AddChild(grdOrders.gameObject, OrderIconPrefab);

        // The prefix puts shared icons ahead of personal ones by name. The index suffix is how the
        // removal loops below find each icon, so the suffixes must run from 0 without gaps.
        go.name = "0N_OrderIcon" + i;
      }

      grdOrders.Reposition();
    }

    // Personal order amount rises
    if (this.personalOrderCount < personalOrderCount) {
      for (int i = this.personalOrderCount; i < personalOrderCount; i++) {
        GameObject go = NGUITools.AddChild(grdOrders.gameObject, OrderIconPrefab);

        go.GetComponent<UISprite>().spriteName = "star3";

        go.name = "1P_OrderIcon" + i;
      }

      grdOrders.Reposition();
    }

    // Order amount drops
    if (orderCount > sharedOrderCount) {
      for (int i = sharedOrderCount; i < orderCount; i++) {
        GameObject spr = grdOrders.transform.Find("0N_OrderIcon" + i).gameObject;

        // The icon is lifted out of the grid so Reposition closes the gap at once while the icon
        // shrinks away.
        spr.transform.parent = spr.transform.parent.parent;

        // Fade out and remove
        TweenScale tween = spr.GetComponent<TweenScale>();

        tween.PlayReverse();

        tween.AddOnFinished(() => {
          Destroy(UITweener.current.gameObject);

          grdOrders.Reposition();
        });
      }
    }

    // Personal order amount drops
    if (this.personalOrderCount > personalOrderCount) {
      for (int i = personalOrderCount; i < this.personalOrderCount; i++) {
        GameObject spr = grdOrders.transform.Find("1P_OrderIcon" + i).gameObject;

        spr.transform.parent = spr.transform.parent.parent;

        // Fade out and remove
        TweenScale tween = spr.GetComponent<TweenScale>();

        tween.PlayReverse();

        tween.AddOnFinished(() => {
          Destroy(UITweener.current.gameObject);

          grdOrders.Reposition();
        });
      }
    }

    // These fields always hold how many icons of each kind exist, and they drive the add and
    // remove loops the next time this runs. Example: going from 2 to 4 shared orders adds icons 2
    // and 3.
    orderCount = sharedOrderCount;
    this.personalOrderCount = personalOrderCount;
  }

  /// <summary>
  /// Updates the army units.
  /// </summary>
  void UpdateArmyUnits() {
    List<GameObject> children = new List<GameObject>();

    foreach (Transform child in tblUnits.transform) {
      children.Add(child.gameObject);
    }

    children.ForEach(child => { DestroyImmediate(child); });

    int counter = 0;

    // Dead units are not listed.
    List<Unit> units = army.Units.Where(x => !x.IsDead).ToList();

    units.Sort((x, y) => { return GetUnitSortingNumber(x).CompareTo(GetUnitSortingNumber(y)); });

    // The selection is kept if its unit is still listed. Otherwise it falls to the first unit, or
    // to null if there are none.
    if (units.Count == 0) {
      selectedUnit = null;
    } else if (selectedUnit == null || !units.Contains(selectedUnit)) {
      selectedUnit = units.First();
    }

    foreach (Unit unit in units) {
      GameObject go;

      UIWidget widget;

      UISprite sprite;

      go = NGUITools.AddChild(tblUnits.gameObject, UnitPrefab);
      go.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity = unit;

      widget = go.GetComponent<UIWidget>();

      AddButtonDelegate(go, "OnUnitClick");

      // The counter keeps names unique when two units have the same sort key.
      widget.name = GetUnitSortingNumber(unit) + " - " + (counter++).ToString();

      sprite = widget.GetComponent<UISprite>();

      sprite.atlas = GetUnitAtlas(unit.Nationality, unit.CurrentSide.IsFront);
      sprite.spriteName = unit.CurrentSide.Texture_Editor;

      UISpriteData data = sprite.GetAtlasSprite();

      sprite.width = maxUnitWidth;
      // The width is fixed and the height follows the atlas aspect. Example: a 280x125 sprite
      // becomes 560x250.
      sprite.height = (int)(data.height * ((float)maxUnitWidth / (float)data.width));

      sprite.depth = 30;
    }

    tblUnits.Reposition();

    scrUnits.ResetPosition();

    RepaintUnits();
  }

  /// <summary>
  /// Repaints the units.
  /// </summary>
  void RepaintUnits() {
    foreach (Transform child in tblUnits.transform) {
      Unit unit = child.gameObject.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as Unit;

      UIWidget widget;

      widget = child.transform.Find("border").GetComponent<UIWidget>();

      // Only the selected unit gets a green border.
      widget.color = selectedUnit == unit ? new Color(0f, 1f, 0f) : Color.white;
    }

    UILabel lblUnitName = GameObject.Find("lblUnitName").GetComponent<UILabel>();
    UILabel lblUnitDescription = GameObject.Find("lblUnitDescription").GetComponent<UILabel>();

    if (selectedUnit != null) {
      lblUnitName.text = selectedUnit.Descr;
      lblUnitDescription.text = selectedUnit.FullDescription;
    } else {
      lblUnitName.text = string.Empty;
      lblUnitDescription.text = string.Empty;
    }
  }

  /// <summary>
  /// Gets the option sorting number.
  /// </summary>
  /// <param name="option">The option.</param>
  /// <returns>System.String.</returns>
  public string GetOptionSortingNumber(RecruitmentOption option) {
    string number = string.Empty;

    number += "D" + (option.IsDead ? "1" : "0");
    number += "B" + (option.IsBought ? "0" : "1");
    // This uses the same scheme as the tile keys: alive first, then bought, then cost, with the
    // name appended so keys stay unique.
    number += "C" + option.Cost.ToString("0000");

    return number + "-" + option.Name;
  }

  /// <summary>
  /// Gets the side bar tile sorting number.
  /// </summary>
  /// <param name="tile">The tile.</param>
  /// <returns>System.String.</returns>
  public string GetSideBarTileSortingNumber(RecruitmentTile tile) {
    // The key is used as the widget name, and the table orders rows by it. Alive comes before
    // dead, bought before unbought, tiles with slots before those without, and unlocked before
    // locked, then cheaper first. Example: "D0B1S0L0C0150-" followed by the name.
    string number = string.Empty;

    number += "D" + (tile.IsDead ? "1" : "0");
    number += "B" + (tile.IsBought ? "0" : "1");
    number += "S" + ((tile.RecruitmentSlots.Count > 0) ? "0" : "1");
    number += "L" + (tile.IsLocked ? "1" : "0");
    // Cost is padded to four digits so that string order matches numeric order up to 9999.
    number += "C" + tile.Cost.ToString("0000");

    return number + "-" + tile.Name;
  }

  /// <summary>
  /// Gets the tile sorting number.
  /// </summary>
  /// <param name="tile">The tile.</param>
  /// <returns>System.String.</returns>
  public string GetTileSortingNumber(RecruitmentTile tile) {
    string number = string.Empty;

    number += "D" + (tile.IsDead ? "1" : "0");
    number += "S" + ((tile.RecruitmentSlots.Count > 0) ? "0" : "1");
    number += "C" + tile.Cost.ToString("0000");

    return number + "-" + tile.Name;
  }

  /// <summary>
  /// Gets the unit sorting number.
  /// </summary>
  /// <param name="unit">The unit.</param>
  /// <returns>System.String.</returns>
  public string GetUnitSortingNumber(Unit unit) {
    int number = 0;

    number += 3 - (int)unit.UnitType;

    number *= 10;

    number += 3 - unit.Length;

    number *= 10;

    number += unit.IsHero ? 1 : 0;

    number *= 10000;

    number += unit.Kudos;

    // The key packs unit type, length, hero flag and kudos into decimal digits, and it is
    // subtracted from 10000000 so that ascending string order puts higher values first. Example:
    // type 1, length 2, hero, 50 kudos gives ((2*10+1)*10+1)*10000+50 = 2110050, so the key is
    // "07889950". The digits stay separate only while UnitType and length lie in 0 to 3 and kudos
    // stays below 10000.
    return (10000000 - number).ToString("00000000");
  }

  /// <summary>
  /// Called when [buy option click].
  /// </summary>
  public void OnBuyOptionClick() {
    UIButton btn;

    btn = UIButton.current;

    PlaySound(soundOnTap);

    RecruitmentSlot slot = btn.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentSlot;

    if (slot == null)
      return;

    // Tapping the selected slot again deselects it.
    if (selectedSlot == slot) {
      selectedSlot = null;
    } else {
      selectedSlot = slot;
    }

    UpdateArmyTiles();
  }

  /// <summary>
  /// Called when [tile click].
  /// </summary>
  public void OnTileClick() {
    UIButton btn;

    btn = UIButton.current;

    if (btn == null)
      return;

    RecruitmentTile tile = btn.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentTile;

    if (tile == null) {
      return;
    }

    DoBackup();

    // The selection is cleared because the selected slot may belong to the tile being removed.
    selectedSlot = null;

    // Move all options to availables
    foreach (RecruitmentSlot slot in tile.RecruitmentSlots) {
      RecruitmentOption option = slot.RecruitmentOption;

      if (option != null) {
        option.Detach(false);

        recruitmentOptions.Add(option);

        // Only items not bought in an earlier mission are refunded. Bought items go back to the
        // pool and keep IsBought, so adding them again costs nothing.
        if (!option.IsBought) {
          campaign.Gold += option.Cost;

          PlaySound(soundOnSell);
        }
      }
    }

    // Move tile to availables
    tile.Detach(false);

    recruitmentTiles.Add(tile);

    if (!tile.IsBought) {
      campaign.Gold += tile.Cost;

      PlaySound(soundOnSell);
    } else {
      PlaySound(soundOnTap);
    }

    UpdateArmyTiles();
  }

  /// <summary>
  /// Called when [unit click].
  /// </summary>
  public void OnUnitClick() {
    UIButton btn;

    btn = UIButton.current;

    if (btn == null)
      return;

    Unit unit = btn.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as Unit;

    if (unit == null) {
      return;
    }

    selectedUnit = unit;

    RepaintUnits();
  }

  /// <summary>
  /// Called when [option click].
  /// </summary>
  public void OnOptionClick() {
    UIButton btn;

    btn = UIButton.current;

    if (btn == null)
      return;

    RecruitmentOption option = btn.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentOption;

    if (option == null) {
      return;
    }

    DoBackup();

    // The slot is read before Detach takes the option out of it. The emptied slot then stays
    // selected so a replacement can be picked.
    selectedSlot = option.RecruitmentSlot;

    // Move option to availables
    option.Detach(false);

    recruitmentOptions.Add(option);

    if (!option.IsBought) {
      campaign.Gold += option.Cost;

      PlaySound(soundOnSell);
    } else {
      PlaySound(soundOnTap);
    }

    UpdateArmyTiles();
  }

  /// <summary>
  /// Called when [side bar tile click].
  /// </summary>
  public void OnSideBarTileClick() {
    UIButton btn;

    btn = UIButton.current;

    if (btn == null)
      return;

    RecruitmentTile tile = btn.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentTile;

    // Dead is checked before locked, and locked before cost, so the player sees the most relevant
    // message.
    if (tile.IsDead) {
      WinMessage.Show("All units provided by this tile are dead!", true, false, null, null, null, "These heroes have fallen");

      return;
    }

    if (tile.IsLocked) {
      string title = LabelTranslator.Translate(tile.CampaignPrize.Title);

      WinMessage.Show(LabelTranslator.Translate("__SideBarTileLockedMessage", title), true, false, null, null, null, "__ThisHeroIsLocked");

      return;
    }

    if (!tile.IsBought) {
      if (tile.Cost > campaign.Gold) {
        WinMessage.Show("You don't have enough [ffae00]gold[-] to buy this tile!", true, false, null, null, null, "You're broke!");

        return;
      }

      DoBackup();

      campaign.Gold -= tile.Cost;

      PlaySound(soundOnBuy);
    } else {
      PlaySound(soundOnTap);
    }

    // Move tile to army tiles
    army.AddChild(tile);

    recruitmentTiles.Remove(tile);

    UpdateArmyTiles();
  }

  /// <summary>
  /// Called when [side bar option click].
  /// </summary>
  public void OnSideBarOptionClick() {
    UIButton btn;

    btn = UIButton.current;

    if (btn == null)
      return;

    RecruitmentOption option = btn.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity as RecruitmentOption;

    // The option rows are built only while selectedSlot is set, and AddChild below relies on that.
    if (option.IsDead) {
      if (option.Type == RecruitmentOptionType.UNIT) {
        WinMessage.Show("All units provided by this tile are dead!", true, false, null, null, null, "These heroes have fallen");
      } else {
        WinMessage.Show("You already used all the assets provided by this option!", true, false, null, null, null, "Only dust, here...");
      }

      return;
    }

    if (!option.IsBought) {
      if (option.Cost > campaign.Gold) {
        WinMessage.Show("You don't have enough [ffae00]gold[-] to buy this option!", true, false, null, null, null, "You're broke!");

        return;
      }

      DoBackup();

      campaign.Gold -= option.Cost;

      PlaySound(soundOnBuy);
    } else {
      PlaySound(soundOnTap);
    }

    // Move option to army
    selectedSlot.AddChild(option);

    recruitmentOptions.Remove(option);

    // Clearing the selection sends the side bar back to the tile list.
    selectedSlot = null;

    UpdateArmyTiles();
  }

  /// <summary>
  /// Called when [BTN repair].
  /// </summary>
  public void OnBtnRepair() {
    UIButton btn;

    btn = UIButton.current;

    if (btn == null)
      return;

    XmlGameEntity option = btn.GetComponent<XmlGameEntityBehaviour>().XmlGameEntity;

    // A repair costs the same as buying the tile or option.
    int cost = option is RecruitmentTile ? (option as RecruitmentTile).Cost : (option as RecruitmentOption).Cost;

    if (cost > campaign.Gold) {
      WinMessage.Show("You don't have enough [ffae00]gold[-] to repair this item!", true, false, null, null, null, "You're broke!");

      return;
    }

    string message = "Do you want to repair your tank(s) for [ffae00]{0} gold[-]?";
    message = LabelTranslator.Translate(message, (cost).ToString());

    // Gold is checked before asking, and Repair runs only if the player confirms.
    WinMessage.Show(message, false, false, null, null, () => { Repair(option); }, "Message from Workshop", true);
  }

  /// <summary>
  /// Repair the item, either currently bought tile or option.
  /// </summary>
  /// <param name="option">Xml game entity tile or option</param>
  public void Repair(XmlGameEntity option) {
    DoBackup();

    // FindAll reaches units nested below the entity, so repairing a tile also repairs units held
    // by options in its slots.
    IEnumerable<Unit> unitsToBeRepaired = option.FindAll<Unit>().Where(x => x.DamageMarkers != null);

    foreach (Unit unitToBeRepaired in unitsToBeRepaired) {
      unitToBeRepaired.DamageMarkers = null;
    }

    int cost = option is RecruitmentTile ? (option as RecruitmentTile).Cost : (option as RecruitmentOption).Cost;

    campaign.Gold -= cost;

    PlaySound(soundOnBuy);

    UpdateArmyTiles();
  }

  /// <summary>
  /// General button click.
  /// </summary>
  public void Button_Click() {
    UIButton btn;

    btn = UIButton.current;

    if (btn == null)
      return;

    if (btn.name == "sprBtnBack") {
      GameEnvironment.Instance.SceneManager.LoadLevel("CampaignStory", "Transitions/SMFadeTransition");
      return;
    }

    if (btn.name == "sprBtnRestart") {
      // Init creates a new backup list, so a restart also clears undo and redo.
      Init();
    }

    if (btn.name == "sprBtnUndo") {
      if (backupIndex <= 0)
        return;

      // At the head of the history the current state is not stored yet. It is saved first so that
      // redo can come back to it. The extra decrement makes the load below pick the state from
      // before the last action. Example: [A,B] at index 2 becomes [A,B,C] at 3, drops to 2, then
      // loads B at 1.
      if (backupIndex == backups.Count) {
        DoBackup();
        backupIndex--;
      }

      LoadFromBackup(backups[--backupIndex]);
    }

    if (btn.name == "sprBtnRedo") {
      // The last entry is the state that is already on screen, so redo stops one short of Count.
      if (backupIndex >= (backups.Count - 1))
        return;

      LoadFromBackup(backups[++backupIndex]);
    }

    if (btn.name == "sprBtnPlay") {
      OnPlay();
    }

    if (btn.name == "btnShowArmy") {
      UpdateArmyUnits();

      TweenPosition tp = GameObject.Find("ArmyPanel").GetComponent<TweenPosition>();

      // Resetting between the two plays makes the panel slide in from its starting position even
      // after it has already played once.
      tp.PlayForward();
      tp.ResetToBeginning();
      tp.PlayForward();
    }

    if (btn.name == "btnHideArmy") {
      TweenPosition tp = GameObject.Find("ArmyPanel").GetComponent<TweenPosition>();

      tp.PlayReverse();
    }

    if (btn.name == "dhItems") {
      selectedSlot = null;
      UpdateArmyTiles();
    }
  }

  /// <summary>
  /// Called when [play].
  /// </summary>
  public void OnPlay() {
    // A battle cannot start without at least one order from any source.
    if (GetTotalOrderCount() == 0) {
      WinMessage.Show("Your army has no orders! Hire at least a unit with a star.", true, false, null, null, null, "No Orders");
    } else {
      // Move components to campaign
      UpdateCampaignRecruitment();

      // Set isBought to true for all options
      foreach (RecruitmentTile tile in army.RecruitmentTiles) {
        // Marking everything bought means selling it back in a later shop visit gives no refund.
        tile.IsBought = true;
      }

      foreach (RecruitmentOption option in army.RecruitmentOptions) {
        option.IsBought = true;
      }

      army.HasPurchased = true;

      if (army.Direction == null) {
        //default direction is UP
        army.Direction = new Direction45(0);
      }

      // Do an automatic deployment for the player and his enemy
      army.DumbDeploy();
      army.EnemyArmy.DumbDeploy();

      gameState.Phase = Phase.DEPLOY;
      gameState.TurnSide = gameState.TurnInitiative;

      campaign.HasBegun = true;

      // Save the state for next scenario
      scenario.GameState.DoBackup();

      // The campaign is saved before the scenario, with the scenario's game state backed up just
      // above.
      CampaignManager.Instance.SaveStoryModeCampaign(campaign);
      CampaignManager.Instance.SaveStoryModeScenario(campaign, scenario);

      // Loading fieldmain scene
      GameEnvironment.Instance.SceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
    }
  }

  /// <summary>
  /// Updates the campaign recruitment.
  /// </summary>
  public void UpdateCampaignRecruitment() {
    // The unused pool goes back into the campaign. This is the counterpart of campaign.RemoveAll
    // in ReloadFromScenario, and the next story mission reads its pool from here.
    foreach (RecruitmentTile tile in recruitmentTiles) {
      campaign.AddChild(tile);
    }

    foreach (RecruitmentOption option in recruitmentOptions) {
      campaign.AddChild(option);
    }
  }

  // Update is called once per frame
  void Update() {
  }

  /// <summary>
  /// Resizes the sprite and it's children recursively.
  /// </summary>
  /// <param name="sprite">The sprite.</param>
  /// <param name="minWidth">The minimum width.</param>
  /// <param name="minHeight">The minimum height.</param>
  private void ResizeSprite(UISprite sprite, int minWidth, int minHeight, ref float scale) {
    // The sprite is scaled first, then widened to the minimum width, then raised to the minimum
    // height, keeping its aspect each time, so the height limit has the last word. Example: a
    // 100x50 atlas sprite at scale 1 with minimum 160x100 becomes 160x80, then 200x100, and the
    // ratio of 2 is passed on to its children.
    UISpriteData data = sprite.GetAtlasSprite();

    sprite.width = (int)(data.width * scale);
    sprite.height = (int)(data.height * scale);

    if (sprite.width < minWidth) {
      sprite.width = minWidth;
      sprite.height = (int)(sprite.width * ((float)data.height / (float)data.width));
    }

    if (sprite.height < minHeight) {
      sprite.height = minHeight;
      sprite.width = (int)(sprite.height * ((float)data.width / (float)data.height));
    }

    float ratio = (float)sprite.width / (float)data.width;

    ResizeSpriteChildren(sprite, ratio);
  }

  /// <summary>
  /// Resizes the sprite children.
  /// </summary>
  /// <param name="sprite">The sprite.</param>
  /// <param name="ratio">The ratio.</param>
  private void ResizeSpriteChildren(UISprite sprite, float ratio) {
    foreach (Transform child in sprite.transform) {
      UISprite childSprite = child.gameObject.GetComponent<UISprite>();

      // Anchored children are placed by their anchors and left as they are. The recursion goes
      // down only through children that have a UISprite.
      if (childSprite != null && !childSprite.isAnchored) {
        childSprite.width = (int)(childSprite.width * ratio);
        childSprite.height = (int)(childSprite.height * ratio);

        child.localPosition = child.localPosition * ratio;

        ResizeSpriteChildren(childSprite, ratio);
      }
    }
  }

  /// <summary>
  /// Adds thes empty button delegate to the widget so click events are available.
  /// </summary>
  /// <param name="widget">The widget.</param>
  private void AddButtonDelegate(GameObject widget, string eventName = "Button_Click") {
    // NGUI calls the method by name on this component, so eventName must match a public method
    // here. Widgets without a UIButton get no handler.
    UIButton button = widget.GetComponent<UIButton>();

    if (button != null) {
      EventDelegate buttonDelegate = new EventDelegate(this, eventName);

      button.onClick.Add(buttonDelegate);
    }
  }

  /// <summary>
  /// Gets the recruitment atlas for the nationality.
  /// </summary>
  /// <returns>UIAtlas.</returns>
  /// <param name="nationality">Nationality.</param>
  private UIAtlas GetRecruitmentAtlas(string nationality) {
    // First throws when no atlas is named "Recruit" plus the nationality plus "Atlas".
    return recruitmentAtlases.First(x => x.name == "Recruit" + nationality + "Atlas");
  }

  /// <summary>
  /// Gets the option atlas for the nationality.
  /// </summary>
  /// <returns>UIAtlas.</returns>
  /// <param name="nationality">Nationality.</param>
  private UIAtlas GetOptionAtlas(string nationality) {
    return optionAtlases.First(x => x.name == "Counter" + nationality + "Atlas");
  }

  private UIAtlas GetUnitAtlas(string nationality, bool isFront) {
    if (isFront) {
      return unitAtlases.First(x => x.name == "Unit" + nationality + "Atlas");
    }

    return unitAtlases.First(x => x.name == "Unit" + nationality + "Atlas_back");
  }

  private void PlaySound(AudioClip audioClip) {
    // Stopping first makes the clip start again from the beginning if it is still playing.
    audioSource.clip = audioClip;
    audioSource.Stop();
    audioSource.Play();
  }
}
