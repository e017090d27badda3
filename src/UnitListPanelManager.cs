/*
 * Builds the rows of a scrolling unit list under itemList, either from unit elements in an XML
 * TextAsset or from lists of Unit objects. Each loader clones the item prefab once per entry,
 * finds the clone's child named sprite, picks a unit atlas by side or nationality, sets and sizes
 * the sprite, then links the sprite's SelectableUnit or BuyableUnit component to the entry's data.
 * The clones are kept in items so that ClearItems can destroy them before a reload. Every loader
 * ends with the same layout chain: Reposition on itemList now, again a moment later in
 * RepositionPanel, then a simulated release on draggablePanel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

public class UnitListPanelManager : MonoBehaviour
{

    /// <summary>
    /// XML source for LoadAllItems and LoadItems(); its text is parsed again on every call, with
    /// nothing cached between loads.
    /// </summary>
    public TextAsset GameAsset;
    /// <summary>
    /// Tag name of the unit elements read from GameAsset; every element with this tag is a
    /// candidate row, filtered by its SIDE attribute.
    /// </summary>
    public string fileName;
    /// <summary>
    /// Name of the attribute on each unit element that holds the sprite name shown in the row.
    /// </summary>
    public string itemName;
    public string attributeName;
    public string attributeName2;

    /// <summary>
    /// Used only by LoadItemsAndMap: ALLIES picks the USA atlas, any other value the GER atlas.
    /// </summary>
    public PlayerSide playerSide;

    /// <summary>
    /// Compared with each element's SIDE attribute and used to choose the atlas in the XML loaders;
    /// SetSide changes it.
    /// </summary>
    public string side;

    /// <summary>
    /// Parent of the row clones; it must have a component with a Reposition method, because
    /// SendMessage reports an error when nothing receives it.
    /// </summary>
    public GameObject itemList;
    /// <summary>
    /// Prefab cloned for each row; it needs a child named sprite that carries a UISprite and the
    /// SelectableUnit or BuyableUnit component the loader links.
    /// </summary>
    public GameObject item;
    public GameObject itemLabel;
    public GameObject itemInfoButton;

    public UIDragScrollView draggablePanel;

    /// <summary>
    /// Maximum row sprite width. At 0 the width cap is skipped in every loader except
    /// LoadItemsToBuy, which always divides by the sprite width to fit this value.
    /// </summary>
    public float limitXSize;

    /// <summary>
    /// Uniform scale applied to the sprite's pixel size when the width cap does not apply.
    /// </summary>
    public float scaleFactor = 0.5f;

    /// <summary>
    /// Every row clone created since the last ClearItems; LoadAllItems and LoadItemsAndMap add to
    /// it without clearing first.
    /// </summary>
    private List<GameObject> items = new List<GameObject>();
    /// <summary>
    /// Filled by LoadItems() with the unit names from MenuManager; their order sets the row order.
    /// </summary>
    private List<string> units = new List<string>();
    private List<Dictionary<string, string>> levels = new List<Dictionary<string, string>>();

    private UISprite[] sortedItems;

    private Transform[] tempArray;
    private GameObject[] testSort;

    private GameObject tempItem;
    private UISprite tempSprite;
    private UILabel tempLabel;
    private GameObject tempButton;

    /// <summary>
    /// When true, Start builds the full XML list for the current side.
    /// </summary>
    public bool loadItemOnStart = true;
    /// <summary>
    /// Chooses the atlas source: MenuManager when true, InfoUnitsPanelHandler.instance otherwise.
    /// The chosen singleton must exist when a loader or SetSide runs.
    /// </summary>
    public bool listInEditor;
    private UIAtlas atlas;

    Dictionary<string, string> obj;


    void Awake()
    {

    }

    void Start()
    {

        // Start runs after every Awake, so the atlas singletons have had their Awake before
        // LoadAllItems asks them for atlases.
        if (loadItemOnStart)
            LoadAllItems();
    }

    /// <summary>
    /// Adds one row for each element of GameAsset whose SIDE equals side, in document order.
    /// Existing rows are not cleared, so a second call adds a second copy of the list.
    /// </summary>
    public void LoadAllItems()
    {
        XmlDocument dataBase = new XmlDocument();
        // With no resolver, the parser does not fetch external resources such as DTDs referenced
        // in the asset text.
        dataBase.XmlResolver = null;
        dataBase.LoadXml((GameAsset).text);
        // Matches elements with this tag at any depth in the document, not only the direct
        // children of the root.
        XmlNodeList listNodes = dataBase.GetElementsByTagName(itemName);
        int j = 0;

        for (int i = 0; i < listNodes.Count; i++)
        {
            // Each element must carry SIDE; a missing attribute makes the indexer return null and
            // .Value throws, which aborts the whole load.
            if (listNodes.Item(i).Attributes["SIDE"].Value == side)
            {

                // The clone starts at itemList's position; its final place is set by the
                // Reposition calls at the end of the load.
                tempItem = (GameObject)Instantiate(item, itemList.transform.position, Quaternion.identity);
                tempItem.transform.parent = itemList.transform;
                // Parenting under a scaled object changes localScale so the world scale stays the
                // same; resetting it to 1 makes the row take the parent's scale.
                tempItem.transform.localScale = new Vector3(1, 1, 1);
                // Unity names a clone after the prefab with a (Clone) suffix; the element index is
                // appended, with an x before it from 10 on, so the index 3 gives (Clone)3 and 12
                // gives (Clone)x12.
                if (i < 10) tempItem.name += i.ToString();
                else tempItem.name = tempItem.name + "x" + i.ToString();

                // No break here: if several direct children are named sprite, the last one's
                // UISprite is used.
                foreach (Transform child in tempItem.transform)
                {
                    if (child.name == "sprite")
                    {
                        tempSprite = child.GetComponentInChildren<UISprite>();
                    }
                }

                // The same side codes map to atlases as in GetAtlasFromNationality; only the
                // provider differs with listInEditor.
                if (!listInEditor)
                {
                    if (side == "GER" )
                    {
                        tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
                    }
                    else if (side == "USA" )
                        tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitUSA);

                    if (side == "ENG") tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitENG);
                    if (side == "FRA") tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
                    if (side == "RUS") tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
                }
                else
                {
                    if (side == "GER")
                    {
                        tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
                    }
                    else if (side == "USA")
                        tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);

                    if (side == "ENG") tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitENG);
                    if (side == "FRA") tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
                    if (side == "RUS") tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
                }

                tempSprite.spriteName = listNodes.Item(i).Attributes[attributeName].Value;
                // Assigning the sprite name and then calling MakePixelPerfect gives localSize the
                // pixel dimensions the scaling below reads.
                tempSprite.MakePixelPerfect();

                if (limitXSize != 0)
                {
                    // The cap applies when the width scaled by scaleFactor is too wide. With width
                    // 200, factor 0.5 and limit 80, 100 > 80, so both axes get 80 / 200 = 0.4 of the
                    // size and the aspect ratio is kept.
                    if (tempSprite.localSize.x * scaleFactor > limitXSize)
                    {
                        float f = limitXSize / tempSprite.localSize.x;
                        float g = f;
                        tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * f, tempSprite.localSize.y * g, 1);
                    }
                    else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
                }
                else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
                

                // Recorded before the data is linked, so ClearItems still removes the row if a
                // later step throws.
                items.Add(tempItem);


                // Child nodes of the unit element; only INFO and SKILL are read, and any other
                // child, text included, is ignored.
                XmlNodeList levelsList = listNodes.Item(i).ChildNodes;
                // SelectableUnit must sit on the same object as the UISprite; GetComponent returns
                // null otherwise and the calls below fail.
                SelectableUnit sUnit = tempSprite.GetComponent<SelectableUnit>();

                Vector2 sizeVect = new Vector2();
                // WIDTH and HEIGHT are parsed with the current culture, so the decimal separator
                // in the asset has to match it.
                sizeVect.x = float.Parse(listNodes.Item(i).Attributes["WIDTH"].Value);
                sizeVect.y = float.Parse(listNodes.Item(i).Attributes["HEIGHT"].Value);
                sUnit.SetSize(sizeVect);

                // The element's NAME becomes the sprite name kept by SelectableUnit, apart from
                // the displayed sprite set from attributeName.
                sUnit.SetSpriteName(listNodes.Item(i).Attributes["NAME"].Value);
                for (int k = 0; k < levelsList.Count; k++)
                {

                    // An INFO child must carry NAME, DESCRIPTION_ENG and BACK; an empty BACK value
                    // leaves the back sprite unset rather than failing.
                    if (levelsList.Item(k).Name == "INFO")
                    {
                        sUnit.SetUnitName(levelsList.Item(k).Attributes["NAME"].Value);
                        sUnit.SetUnitInfo(levelsList.Item(k).Attributes["DESCRIPTION_ENG"].Value);
                        if (levelsList.Item(k).Attributes["BACK"].Value.Length != 0)
                            sUnit.SetSpriteBack(levelsList.Item(k).Attributes["BACK"].Value);

                    }
                    else if (levelsList.Item(k).Name == "SKILL")
                        sUnit.SetSkill(levelsList.Item(k).Attributes["NAME_ENG"].Value, levelsList.Item(k).Attributes["SPRITE"].Value);
                }
                j++;
            }
        }
                Debug.Log("END OF LOAD");
        // First layout pass, right after the clones are added to itemList.
        itemList.SendMessage("Reposition");
        // Invoke runs during a later frame update, never inside this call, so the second pass sees
        // the hierarchy as it stands after this frame.
        Invoke("RepositionPanel", 0.005f);
    }


    /// <summary>
    /// Rebuilds the list from the units MenuManager reports as bought, one row per bought name in
    /// that list's order. A name with no element of the current side gives no row, and a name
    /// listed twice gives two rows.
    /// </summary>
    public void LoadItems()
    {
        // Destroy only takes effect at the end of the frame, so the old rows are still children of
        // itemList during the first Reposition below.
        ClearItems();

        XmlDocument dataBase = new XmlDocument();
        dataBase.XmlResolver = null;
        dataBase.LoadXml((GameAsset).text);
        XmlNodeList listNodes = dataBase.GetElementsByTagName(itemName);
        int j = 0;


        units = MenuManager.instance.GetUnitsBought();

        for (int k = 0; k < units.Count; k++)
        {
            // Linear search over all elements for each bought name, so the cost grows with bought
            // units times elements.
            for (int i = 0; i < listNodes.Count; i++)
            {
                // A row needs both the side and the NAME to match; NAME is compared exactly, with
                // case counting.
                if (listNodes.Item(i).Attributes["SIDE"].Value == side && listNodes.Item(i).Attributes["NAME"].Value == units[k])
                {

                    tempItem = (GameObject)Instantiate(item, itemList.transform.position, Quaternion.identity);
                    tempItem.transform.parent = itemList.transform;
                    tempItem.transform.localScale = new Vector3(1, 1, 1);
                    if (i < 10) tempItem.name += i.ToString();
                    else tempItem.name = tempItem.name + "x" + i.ToString();

                    foreach (Transform child in tempItem.transform)
                    {
                        if (child.name == "sprite")
                        {
                            tempSprite = child.GetComponentInChildren<UISprite>();
                        }
                    }

                    if (!listInEditor)
                    {
                        if (side == "GER")
                        {
                            tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
                        }
                        else if (side == "USA")
                            tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitUSA);

                        if (side == "ENG") tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitENG);
                        if (side == "FRA") tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
                        if (side == "RUS") tempSprite.atlas = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
                    }
                    else
                    {
                        if (side == "GER")
                        {
                            tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
                        }
                        else if (side == "USA")
                            tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);

                        if (side == "ENG") tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitENG);
                        if (side == "FRA") tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
                        if (side == "RUS") tempSprite.atlas = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
                    }

                    tempSprite.spriteName = listNodes.Item(i).Attributes[attributeName].Value;
                    tempSprite.MakePixelPerfect();

                    // Same width cap as in LoadAllItems.
                    if (limitXSize != 0)
                    {
                        if (tempSprite.localSize.x * scaleFactor > limitXSize)
                        {
                            float f = limitXSize / tempSprite.localSize.x;
                            float g = f;
                            tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * f, tempSprite.localSize.y * g, 1);
                        }
                        else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
                    }
                    else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
                  

                    items.Add(tempItem);


                    XmlNodeList levelsList = listNodes.Item(i).ChildNodes;
                    SelectableUnit sUnit = tempSprite.GetComponent<SelectableUnit>();

                    Vector2 sizeVect = new Vector2();
                    sizeVect.x = float.Parse(listNodes.Item(i).Attributes["WIDTH"].Value);
                    sizeVect.y = float.Parse(listNodes.Item(i).Attributes["HEIGHT"].Value);
                    sUnit.SetSize(sizeVect);

                    sUnit.SetSpriteName(listNodes.Item(i).Attributes["NAME"].Value);
                    for (int l = 0; l < levelsList.Count; l++)
                    {

                        if (levelsList.Item(l).Name == "INFO")
                        {
                            sUnit.SetUnitName(levelsList.Item(l).Attributes["NAME"].Value);
                            sUnit.SetUnitInfo(levelsList.Item(l).Attributes["DESCRIPTION_ENG"].Value);
                            if (levelsList.Item(l).Attributes["BACK"].Value.Length != 0)
                                sUnit.SetSpriteBack(levelsList.Item(l).Attributes["BACK"].Value);

                        }
                        else if (levelsList.Item(l).Name == "SKILL")
                            sUnit.SetSkill(levelsList.Item(l).Attributes["NAME_ENG"].Value, levelsList.Item(l).Attributes["SPRITE"].Value);
                    }
                    j++;

                    // Stops at the first matching element, so duplicate elements for a name yield
                    // one row per bought entry.
                    break;
                }
            }
        }

        Debug.Log("END OF LOAD");
        // Runs before the destroyed rows are gone; the delayed pass in RepositionPanel lays out
        // what remains.
        itemList.SendMessage("Reposition");
        Invoke("RepositionPanel", 0.005f);


    }

    /// <summary>
    /// Rebuilds the list from Unit objects in list order, with the atlas taken from each unit's own
    /// nationality and the sprite from its front side's editor texture.
    /// </summary>
    public void LoadItems(List<Unit> unitList)
    {
        ClearItems();

        Debug.Log("LOAD LIST " + unitList.Count);

        for (int i = 0; i < unitList.Count; i++)
        {
            Debug.Log("INSTANTIATE NEW OBJ");
            tempItem = (GameObject)Instantiate(item, itemList.transform.position, Quaternion.identity);
            tempItem.transform.parent = itemList.transform;
            tempItem.transform.localScale = new Vector3(1, 1, 1);
            if (i < 10) tempItem.name += i.ToString();
            else tempItem.name = tempItem.name + "x" + i.ToString();

            // Unlike the XML loaders, this takes the UISprite from the first direct child named
            // sprite and stops there.
            foreach (Transform child in tempItem.transform)
            {
                if (child.name == "sprite")
                {
                    tempSprite = child.GetComponent<UISprite>();
                    break;
                }
            }

            // The scale is reset before MakePixelPerfect so the size below is read from the sprite
            // itself, not from a scale left on the prefab.
            tempSprite.transform.localScale = new Vector3(1, 1, 1);
            // Nationality is turned into its string, so it has to match one of the codes
            // GetAtlasFromNationality tests.
            tempSprite.atlas = GetAtlasFromNationality(unitList[i].Nationality.ToString());

            Debug.Log("SET UNIT SPRITE " + unitList[i].FrontSide.Texture_Editor);
            tempSprite.spriteName = unitList[i].FrontSide.Texture_Editor;
	

            tempSprite.MakePixelPerfect();

            if (limitXSize != 0)
            {
                if (tempSprite.localSize.x * scaleFactor > limitXSize)
                {
                    float f = limitXSize / tempSprite.localSize.x;
                    float g = f;
                    tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * f, tempSprite.localSize.y * g, 1);
                }
                else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
            }
            else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
          

            items.Add(tempItem);

			SelectableUnit sUnit = tempSprite.GetComponent<SelectableUnit>();
            // The row keeps a reference to the same Unit object as the caller's list.
            sUnit.unitReference = unitList[i];
            // A unit with a Square is flagged as placed on the map; no call is made for units
            // without one.
            if (unitList[i].Square != null)
            {
                sUnit.OnMap(true);
            }

        }

        Debug.Log("END OF LOAD");
        itemList.SendMessage("Reposition");
        Invoke("RepositionPanel", 0.005f);

    }

	/// <summary>
	/// Purchase cards are linked through BuyableUnit, not SelectableUnit. Width is always fitted to
	/// limitXSize with the same factor on both axes, whatever scaleFactor is. A 160 wide sprite
	/// with a limit of 80 gets 0.5 of its size.
	/// </summary>
	public void LoadItemsToBuy(List<Unit> unitList){
		
		// Old rows are destroyed first, so the panel holds only purchase rows afterwards.
		ClearItems();
	
        Debug.Log("LOAD LIST " + unitList.Count);

        for (int i = 0; i < unitList.Count; i++)
        {
			
            Debug.Log("INSTANTIATE NEW OBJ");
            tempItem = (GameObject)Instantiate(item, itemList.transform.position, Quaternion.identity);
            tempItem.transform.parent = itemList.transform;
            tempItem.transform.localScale = new Vector3(1, 1, 1);
            if (i < 10) tempItem.name += i.ToString();
            else tempItem.name = tempItem.name + "x" + i.ToString();

            foreach (Transform child in tempItem.transform)
            {
                if (child.name == "sprite")
                {
                    tempSprite = child.GetComponent<UISprite>();
                    break;
                }
            }

            tempSprite.transform.localScale = new Vector3(1, 1, 1);
            tempSprite.atlas = GetAtlasFromNationality(unitList[i].Nationality.ToString());

            Debug.Log("SET UNIT SPRITE " + unitList[i].FrontSide.Texture_Editor);
            tempSprite.spriteName = unitList[i].FrontSide.Texture_Editor;



            tempSprite.MakePixelPerfect();

            // No branch on limitXSize here: a sprite 100 wide with a limit of 50 gets f = 0.5 and
            // a scale of 50 by half its height.
            float f = limitXSize / tempSprite.localSize.x;
            float g = f;
            tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * f, tempSprite.localSize.y * g, 1);
            items.Add(tempItem);

            // BuyableUnit must be on the sprite object; it receives the same Unit object as the
            // list entry.
            BuyableUnit bUnit = tempSprite.GetComponent<BuyableUnit>();
            bUnit.unitReference = unitList[i];
        }

        Debug.Log("END OF LOAD");
        itemList.SendMessage("Reposition");
        Invoke("RepositionPanel", 0.005f);

    }

    /// <summary>
    /// Rebuilds the list from the given units with the same steps as LoadItems(List&lt;Unit&gt;),
    /// but takes the UISprite from the last child named sprite and logs each unit's Src.
    /// </summary>
    public void UpdateItems(List<Unit> unitList)
    {
        ClearItems();

        for (int i = 0; i < unitList.Count; i++)
        {
            Debug.Log("IN UPDATE UNIT  RIGHT " + unitList[i].Src);
            tempItem = (GameObject)Instantiate(item, itemList.transform.position, Quaternion.identity);
            tempItem.transform.parent = itemList.transform;
            tempItem.transform.localScale = new Vector3(1, 1, 1);
            if (i < 10) tempItem.name += i.ToString();
            else tempItem.name = tempItem.name + "x" + i.ToString();

            foreach (Transform child in tempItem.transform)
            {
                if (child.name == "sprite")
                {
                    tempSprite = child.GetComponentInChildren<UISprite>();
                }
            }

            tempSprite.transform.localScale = new Vector3(1, 1, 1);

            // The atlas follows the unit's own nationality, not the side field.
            tempSprite.atlas = GetAtlasFromNationality(unitList[i].Nationality.ToString());

            if (unitList[i].Name != null)
                tempSprite.spriteName = unitList[i].FrontSide.Texture_Editor;
            else tempSprite.spriteName = unitList[i].FrontSide.Texture_Editor;


            tempSprite.MakePixelPerfect();
            if (limitXSize != 0)
            {
                if (tempSprite.localSize.x * scaleFactor > limitXSize)
                {
                    float f = limitXSize / tempSprite.localSize.x;
                    float g = f;
                    tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * f, tempSprite.localSize.y * g, 1);
                }
                else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
            }
            else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
            

            items.Add(tempItem);
            
			// SelectableUnit must be on the sprite object, as in the other loaders.
			SelectableUnit sUnit = tempSprite.GetComponent<SelectableUnit>();

            sUnit.unitReference = unitList[i];
            Debug.Log("CHECK IF ON MAP ");
            // Units with a Square are flagged as placed; others keep whatever state SelectableUnit
            // starts with.
            if (unitList[i].Square != null)
            {
                Debug.Log("THIS UNIT IS ON MAP " + unitList[i].Src);
				sUnit.OnMap(true);
            }

        }

        Debug.Log("END OF LOAD");
        itemList.SendMessage("Reposition");
        Invoke("RepositionPanel", 0.005f);

    }

    /// <summary>
    /// Adds rows for the given units without clearing existing ones and, for each unit that has a
    /// Square, asks Map3dManager to create its map object linked to the row's SelectableUnit.
    /// </summary>
    public void LoadItemsAndMap(List<Unit> unitList)
    {
        for (int i = 0; i < unitList.Count; i++)
        {
            Debug.Log("IN UNIT   " + unitList[i].Src);
            tempItem = (GameObject)Instantiate(item, itemList.transform.position, Quaternion.identity);
            tempItem.transform.parent = itemList.transform;
            tempItem.transform.localScale = new Vector3(1, 1, 1);
            if (i < 10) tempItem.name += i.ToString();
            else tempItem.name = tempItem.name + "x" + i.ToString();

            foreach (Transform child in tempItem.transform)
            {
                if (child.name == "sprite")
                {
                    tempSprite = child.GetComponentInChildren<UISprite>();
                }
            }

            // The atlas is chosen from playerSide for all rows here, not from each unit's
            // nationality.
            tempSprite.transform.localScale = new Vector3(1, 1, 1);
            //USA or GER

            if (playerSide == PlayerSide.ALLIES)
                tempSprite.atlas = GetAtlasFromNationality("USA");
            else tempSprite.atlas = GetAtlasFromNationality("GER");

            tempSprite.spriteName = unitList[i].FrontSide.Texture_Editor;

            tempSprite.MakePixelPerfect();

            if (limitXSize != 0)
            {
                if (tempSprite.localSize.x * scaleFactor > limitXSize)
                {
                    float f = limitXSize / tempSprite.localSize.x;
                    float g = f;
                    tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * f, tempSprite.localSize.y * g, 1);
                }
                else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
            }
            else tempSprite.transform.localScale = new Vector3(tempSprite.localSize.x * scaleFactor, tempSprite.localSize.y * scaleFactor, 1);
            

            items.Add(tempItem);

			SelectableUnit sUnit = tempSprite.GetComponent<SelectableUnit>();
            sUnit.unitReference = unitList[i];
            // Only units with a Square get a map object; the row is flagged first, then the map
            // object is created with that row's SelectableUnit.
            if (unitList[i].Square != null)
            {
				sUnit.OnMap(true);
                // Map3dManager.instance must exist when any unit in the list has a Square.
                Map3dManager.instance.CreateUnit(unitList[i], sUnit);
            }
            else
            {
                Debug.Log("UNIT IS NOT ON MAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAP");
            }

        }

        Debug.Log("END OF LOAD");
        itemList.SendMessage("Reposition");
        Invoke("RepositionPanel", 0.005f);

    }


    /// <summary>
    /// Invoked by name from RepositionPanel, so renaming it breaks the delayed call without a
    /// compile error.
    /// </summary>
    private void ResetPanelPosition()
    {
        // Sends a release to the drag handle, as if the user had let go of it after a drag.
        draggablePanel.SendMessage("OnPress", false);
    }


    /// <summary>
    /// Stores the atlas and logs its name; at must not be null because ToString is called on it
    /// first.
    /// </summary>
    public void SetAtlas(UIAtlas at)
    {
        Debug.Log("IN SET ATLAS " + at.ToString() + " HHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHHH");
        atlas = at;
    }

    /// <summary>
    /// Sets side and stores the matching atlas through SetAtlas; it does not rebuild the rows, so a
    /// loader must run for the new side to show.
    /// </summary>
    public void SetSide(string sd)
    {
        Debug.Log("SET SIDE " + sd);
        side = sd;

        // Same code-to-atlas mapping as GetAtlasFromNationality, with the same listInEditor choice
        // of provider.
        if (!listInEditor)
        {
            if (side == "GER")
                SetAtlas(InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER));
            else if (side == "USA")
                SetAtlas(InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitUSA));


            if (side == "ENG") SetAtlas(InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitENG));
            if (side == "FRA") SetAtlas(InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER));
            if (side == "RUS") SetAtlas(InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER));
        }
        else
        {
            if (side == "GER")
                SetAtlas(MenuManager.instance.GetAtlas(AtlasEnum.UnitGER));
            else if (side == "USA")
                SetAtlas(MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA));


            if (side == "ENG") SetAtlas(MenuManager.instance.GetAtlas(AtlasEnum.UnitENG));
            if (side == "FRA") SetAtlas(MenuManager.instance.GetAtlas(AtlasEnum.UnitGER));
            if (side == "RUS") SetAtlas(MenuManager.instance.GetAtlas(AtlasEnum.UnitGER));
        }


    }

    /// <summary>
    /// Maps a nationality code to a unit atlas. The code is matched exactly; GE2 is recognised only
    /// when listInEditor is true, where it gets the GER atlas.
    /// </summary>
    public UIAtlas GetAtlasFromNationality(string nat)
    {
        UIAtlas atTemp = new UIAtlas();


        // Separate if statements after the else-if chain test the codes in turn; since they are
        // distinct strings, at most one assignment runs.
        if (!listInEditor)
        {
            if (nat == "GER")
                atTemp = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
            else if (nat == "USA")
                atTemp = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitUSA);

            if (nat == "ENG") atTemp = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitENG);
            if (nat == "FRA") atTemp = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
            if (nat == "RUS") atTemp = InfoUnitsPanelHandler.instance.GetAtlas(AtlasEnum.UnitGER);
        }
        else
        {
            if (nat == "GER")
                atTemp = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
            else if (nat == "GE2" )
                atTemp = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
            else if (nat == "USA")
                atTemp = MenuManager.instance.GetAtlas(AtlasEnum.UnitUSA);


            if (nat == "ENG") atTemp = MenuManager.instance.GetAtlas(AtlasEnum.UnitENG);
            if (nat == "FRA") atTemp = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
            if (nat == "RUS") atTemp = MenuManager.instance.GetAtlas(AtlasEnum.UnitGER);
        }

        return atTemp;

    }

    /// <summary>
    /// Destroys every row recorded in items and empties the list. Rows parented to itemList by
    /// other code are not touched.
    /// </summary>
    public void ClearItems()
    {
        Debug.Log("IN CLEAR ITEMS");
        foreach (GameObject ips in items)
        {
            // Destroy is deferred, so the objects stay in the hierarchy until the end of the
            // current frame.
            Destroy(ips);
        }
        // Clearing the list at once means a loader called in the same frame starts from an empty
        // list even though the old objects still exist.
        items.Clear();
    }

   

    /// <summary>
    /// Second step of the layout chain started by each loader; invoked by name, so its name must
    /// match the Invoke strings.
    /// </summary>
    private void RepositionPanel()
    {


        Debug.Log("IN REPOS ((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((((");
        // By now the rows destroyed by ClearItems are gone, so this pass leaves no gaps for them.
        itemList.SendMessage("Reposition");
        // The release is sent 0.02 seconds after this pass so that it acts on the laid-out rows.
        Invoke("ResetPanelPosition", 0.02f);



    }

}
