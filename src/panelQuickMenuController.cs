/*
 * Drives the skirmish menu: choosing a map width and map, a side and the time of day, then buying
 * and picking armies for both sides before StartNewGame runs. Button_Click dispatches on the
 * clicked button's name and on selectionState, which moves from -1 (map and side) to 0 (own army
 * purchase) to 1 (enemy army) and back. Map changes go through SelectMapButton or SelectMapIndex,
 * which set a scroll direction and call GoToNextMapPreviewer. That tween chains into
 * ShowNextMapPreviewer, FirstRotation and EnableRotation through iTween completion callbacks.
 * SaveProgress stores the best score after a won game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;



public partial class PanelQuickMenu : MonoBehaviour
{
    void Start()
    {
        // These panels are found by name and hidden until the purchase step shows them.
        panelPurchase = GameObject.Find("PanelPurchase").GetComponent<PanelPurchase>();
        panelPurchase.gameObject.SetActive(false);

        recruitmentName = GameObject.Find("RecruitmentName");
        recruitmentName.gameObject.SetActive(false);

        panelTitleBar = GameObject.Find("PanelTitleBar");
        panelQuickMenu = GameObject.Find("PanelQuickMenu");

        // Load the maps only once
        if (!hasLoadedMaps)
        {
            // When hasLoadedMaps is false, a nearly invisible cube is created for each map or
            // building material; Update destroys these cubes three frames later.
            var allMaterials = Resources.LoadAll<Material>("GAME_MATERIALS/");
            mapPreviewerContainer = GameObject.Find("MapPreviewerContainer");
            foreach (var aMaterial in allMaterials)
            {
                if (aMaterial.name.StartsWith("Map") || aMaterial.name.StartsWith("MAT_BUILDING"))
                {
                    var cube = (GameObject)GameObject.Instantiate(prefab);
                    cube.transform.localScale = new Vector3(0.00001f, 0.00001f, 0.00001f);
                    cube.renderer.material = aMaterial;
                    cubes.Add(cube);
                }
            }
        }

        // Find the locked
        IsLocked = new bool[mapDimensions.Length];
        // A width is locked when IsUnlocked is false for it, that is, when some map of a smaller
        // width has no score yet.
        for (int offset = 0; offset < mapDimensions.Length; offset++)
        {
            IsLocked[offset] = !IsUnlocked(offset);
        }

        var allMapsNode = XmlGameEntity.GetXmlRepository<Map>();
        XmlNodesForWidth = new List<XmlNode>[mapDimensions.Length];
        for (int i = 0; i < XmlNodesForWidth.Length; ++i) { XmlNodesForWidth[i] = new List<XmlNode>(); }
        foreach (XmlNode aMapNode in allMapsNode)
        {
            // The WIDTH attribute picks the bucket: 7 goes to index 0, 14 to 1 and 21 to 2,
            // matching the three entries of mapDimensions.
            int nWidth = (int.Parse(aMapNode.Attributes["WIDTH"].Value) / 7) - 1;
            XmlNodesForWidth[nWidth].Add(aMapNode);
        }

        // Select the first not completed map
        if (Scenario == null) // Only the first time that the panel is loaded
        {
            // Widths are scanned in order, and the maps within each width, stopping at the first
            // map without a stored score; if every map has one, the previous indices stay.
            bool found = false;
            for (int w = 0; !found && w < XmlNodesForWidth.Length; w++)
            {
                for (int nMap = 0; !found && nMap < XmlNodesForWidth[w].Count; nMap++)
                {
                    if (GetSkirmishWin(nMap, w) == null)
                    {
                        WidthIndex = w;
                        MapIndex = nMap;
                        found = true;
                    }
                }
            }
        }

        // Select the correct element
        SelectMapButton(WidthIndex, MapIndex);
        SelectSideButton(SideIndex);

        // When returning with an existing scenario, its time of day is put back on the slider.
        if (Scenario != null)
        {
            TimeOfDay = Scenario.GameState.ScenarioTimeOfDay;
        }

        mapPreviewerContainer = GameObject.Find("MapPreviewerContainer");

        System.Random r = new System.Random();
        // Each side starts at a random army index from 0 to 29; InitArmies later reduces it modulo
        // the number of available armies.
        currentArmyIndex[0] = r.Next(0, 30);
        currentArmyIndex[1] = r.Next(0, 30);

        OpenWinHelp();
    }

    void Update()
    {
        // Wait for three frames before loading the next level in order for the scene
        // to load all the materials
        if (!hasLoadedMaps)
        {
            // nFrame counts from 0 to 3 and then becomes 4, so the cubes are destroyed exactly
            // once before hasLoadedMaps turns true.
            if (nFrame < 3)
            {
                nFrame++;
            }
            else if (nFrame == 3)
            {

                nFrame++;
                foreach (GameObject cube in cubes)
                {
                    Destroy(cube);
                }
                hasLoadedMaps = true;
            }
        }

        // For one second after the last map change, arrow keys are ignored; since GetKey reports a
        // held key every frame, holding a key moves at most one step per second.
        bool isBouncingBack = Time.time - lastChange < 1;

        if (!isBouncingBack)
        {
            foreach (var aDirection in directions)
            {
                // The direction number is the key's position in directions: up 0, right 1, down 2,
                // left 3.
                if (Input.GetKey(aDirection))
                {
                    GoToDirection(Array.IndexOf(directions, aDirection));
                }
            }
        }
    }

    public void Button_Click()
    {
        var b = UIButton.current;

        if (b.name.StartsWith("armyArrow"))
        {
            // The last character of the name is a digit: armyArrow0 steps back one army, and any
            // other digit steps forward.
            char lastChar = b.name[b.name.Length - 1];
            int index = int.Parse(lastChar.ToString());
            SelectArmy(currentArmyIndex[CurrentSide] + (index == 0 ? -1 : 1));
        }

        if (b.name.StartsWith("sprBtnBack"))
        {
            // From the map step, Back leaves the skirmish menu for the main menu.
            if (selectionState == -1)
            {
                var sceneManager = GameEnvironment.Instance.SceneManager;
                sceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransition");

                UpdateButtons();
                return;
            }
            else if (selectionState == 0)
            {
                // From the own-purchase step, Back returns to map selection and shows the menu
                // panels again.
                selectionState--;
                panelPurchase.gameObject.SetActive(false);
                recruitmentName.gameObject.SetActive(false);
                panelTitleBar.gameObject.SetActive(true);
                panelQuickMenu.gameObject.SetActive(true);

                UpdateButtons();
            }
            else if (selectionState == 1)
            {
                // From the enemy step, Back returns to own purchase; InitArmies reloads the own
                // side's armies, because CurrentSide reads the own side again in state 0.
                selectionState--;

                InitArmies();
                SelectArmy(currentArmyIndex[CurrentSide]);

                UpdateButtons();
            }
        }

        if (b.name == "sprBtnPlay")
        {
            if (selectionState < 0)
            {
                // Leaving map selection stores the choices in the statics and builds a new
                // scenario with the chosen side, map and time. The purchase panel then opens with
                // the width's gold budget.
                selectionState++;
                MapIndex = currentMapSelectedIndex;
                WidthIndex = currentMapButton;
                SideIndex = currentSideButton;
                Scenario = new Scenario()
                {
                    GameState = new GameState()
                    {
                        OwnSide = (PlayerSide)currentSideButton,
                        Map = new Map() { Src = mapPreviewer.Map.Name },
                        ScenarioTimeOfDay = TimeOfDay
                    }
                };
                panelPurchase.scenario = Scenario;
                panelPurchase.campaign = new Campaign() { Gold = ArmyPointsForMapWidth[WidthIndex] };
                panelPurchase.playerSide = panelPurchase.scenario.GameState.OwnSide.Value;
                panelPurchase.gameObject.SetActive(true);
                recruitmentName.gameObject.SetActive(true);
                panelTitleBar.gameObject.SetActive(false);
                panelQuickMenu.gameObject.SetActive(false);
                panelPurchase.Init();
                InitArmies();
                SelectArmy(currentArmyIndex[CurrentSide]);
                UpdateButtons();
                return;
            }
            else if (selectionState == 0)
            {
                // The menu advances only if the purchase panel accepts the current orders.
                if (panelPurchase.CheckThatOrdersAreOk())
                {
                    selectionState++;
                    InitArmies();
                    SelectArmy(currentArmyIndex[CurrentSide]);
                    UpdateButtons();
                }
            }
            else
            {
                if (panelPurchase.CheckThatOrdersAreOk())
                {
                    // Any state above 0 starts the game once the orders pass the same check.
                    StartNewGame();
                }
            }
        }
        // Select a new Map button
        if (b.transform.parent.name.StartsWith("MapContainer"))
        {
            var theName = b.transform.parent.name;
            // The container's last character is the width digit, so MapContainer2 selects width 2,
            // with map 0 by default.
            SelectMapButton(int.Parse(theName[theName.Length - 1].ToString()));
        }
        // Select a new Side botton
        if (b.transform.parent.name.StartsWith("SideContainer"))
        {
            var theName = b.transform.parent.name;
            SelectSideButton(int.Parse(theName[theName.Length - 1].ToString()));
        }
        // Arrow scrolls maps
        if (b.name.StartsWith("arrow"))
        {
            // The arrow buttons end in the direction digit, which uses the same numbering as the
            // keys.
            int direction = int.Parse(b.name[b.name.Length - 1].ToString());
            GoToDirection(direction);
        }


    }

    public void GoToDirection(int direction)
    {
        // Up and down (0 and 2) cycle through the three widths, while right and left (1 and 3)
        // cycle through the n maps of the current width. Up from width 0 gives (3 + 0 - 1) % 3 =
        // 2; left from map 0 of 4 gives 3.
        int n = XmlNodesForWidth[currentMapButton].Count;
        var tn = GameObject.Find("arrow" + direction).GetComponent<TweenPosition>();
        tn.ResetToBeginning();
        tn.PlayForward();
        switch (direction)
        {
            case 0: this.SelectMapButton((3 + currentMapButton - 1) % 3); break;
            case 1: this.SelectMapIndex((currentMapSelectedIndex + 1) % n); break;
            case 2: this.SelectMapButton((currentMapButton + 1) % 3); break;
            case 3: this.SelectMapIndex((n + currentMapSelectedIndex - 1) % n); break;
        }
    }

    public void SelectMapIndex(int selectedIndex)
    {
        if (currentMapSelectedIndex != selectedIndex)
        {
            // The scroll direction follows the index change, but a jump of more than one is a
            // wrap-around and is flipped: going from 3 to 0 starts at -1 and becomes +1, the same
            // as a step forward.
            scrollDirection = new Vector2(currentMapSelectedIndex < selectedIndex ? 1 : -1, 0);
            if (Math.Abs(currentMapSelectedIndex - selectedIndex) > 1)
                scrollDirection *= -1f; // We are going back from the first to the last index
            currentMapSelectedIndex = selectedIndex;
            GoToNextMapPreviewer();
        }
    }

    public void SelectMapButton(int selectedButton, int mapIndex = 0)
    {
        // The width's victory points and last turn are set on every call, even when the width does
        // not change.
        PointsGroup = selectedButton;
        VictoryPoints = VictoryPointsForMapWidth[selectedButton];
        LastTurn = TurnsForMapWidth[selectedButton];
        // The buttons, lock panel and previewer are rebuilt only when the width actually changes;
        // mapIndex then selects the map within it.
        if (currentMapButton != selectedButton)
        {
            for (int nButton = 0; nButton < 3; nButton++)
            {
                var mapContainer = GameObject.Find("MapContainer" + nButton);
                var mapButton = mapContainer.transform.Find("Map").GetComponent<UISprite>();
                mapButton.spriteName = "map" + mapDimensions[nButton].x + "x" + mapDimensions[nButton].y + (nButton == selectedButton ? "_on" : "_off");
                mapButton.alpha = IsLocked[nButton] ? 0.4f : 1f;
                mapContainer.transform.Find("Checkmark").GetComponent<UIButton>().normalSprite = "interruttore" + (nButton == selectedButton ? "_on": "_off");
                // Lock overlays take the current side's color when the width is locked and are
                // clear otherwise.
                mapContainer.transform.Find("Lock").GetComponent<UITexture>().color = IsLocked[nButton] ? (currentSideButton == 0 ? GermanColor : UsColor) : Color.clear;
            }

            // EnableLockPanel
            var forbidder = GameObject.Find("sprLocked");
            if (IsLocked[selectedButton])
            {
                GameObject.Find("sprBtnPlay").GetComponent<UIButton>().state = UIButtonColor.State.Disabled;

                forbidder.transform.Find("Label").GetComponent<UILabel>().text =
                        "Complete all the " +
                        "[ffae00]" + selectedButton + "x2" + "[-]" + " maps to unlock this set";
                // The lock panel animates in only when coming from an unlocked width, so moving
                // between locked widths does not replay it.
                if (!IsLocked[currentMapButton])
                {
                    forbidder.GetComponent<TweenAlpha>().PlayForward();
                    forbidder.GetComponent<TweenScale>().PlayForward();
                    forbidder.GetComponent<AudioSource>().PlayDelayed(1f);
                }
            }
            else
            {
                forbidder.GetComponent<TweenAlpha>().PlayReverse();
                forbidder.GetComponent<TweenScale>().PlayReverse();
                GameObject.Find("sprBtnPlay").GetComponent<UIButton>().state = UIButtonColor.State.Normal;
            }


            // Width changes scroll vertically, with the same wrap-around flip as map changes.
            scrollDirection = new Vector2(0, currentMapButton < selectedButton ? -1 : 1);
            if (Math.Abs(currentMapButton - selectedButton) > 1)
                scrollDirection *= -1f; // We are going back from the first to the last index

            currentMapButton = selectedButton;
            currentMapSelectedIndex = mapIndex;
            GoToNextMapPreviewer();
        }
    }

    public void SelectSideButton(int selectedButton)
    {
        // Both main buttons take the side's sprite on every call.
        var playButton = GameObject.Find("sprBtnPlay").GetComponent<UIButton>();
        var backButton = GameObject.Find("sprBtnBack").GetComponent<UIButton>();
        var str = "btn_main_" + (selectedButton == 0 ? "GER" : "US");
        backButton.normalSprite = str;
        playButton.normalSprite = str;
        Debug.Log("Selecting side " + selectedButton);
        if (currentSideButton != selectedButton)
        {
            for (int nButton = 0; nButton < 2; nButton++)
            {
                var sideContainer = GameObject.Find("SideContainer" + nButton);
                sideContainer.transform.Find("Icon").GetComponent<UISprite>().alpha = nButton == selectedButton ? 1 : 0.2f;
                sideContainer.transform.Find("Checkmark").GetComponent<UIButton>().normalSprite = "interruttore" + (nButton == selectedButton ? "_on" : "_off");
            }
        }

        // Update the locks
        for (int nButton = 0; nButton < 3; nButton++)
        {
            // The lock tint, and its label and sprite, follow the selected side even when the side
            // did not change.
            if (IsLocked[nButton])
            {
                var locker = GameObject.Find("MapContainer" + nButton + "/Lock").GetComponent<UITexture>();
                locker.color = selectedButton == 0 ? GermanColor : UsColor;
                locker.GetComponentInChildren<UILabel>().color = locker.color;
                locker.GetComponentInChildren<UISprite>().color = locker.color;
            }
        }

        currentSideButton = selectedButton;
    }

    public void GoToNextMapPreviewer()
    {
        // lastChange starts the one-second key cooldown checked in Update.
        lastChange = Time.time;

        lastChange = Time.time;
        if (mapPreviewer != null)
        {
            var h = iTween.Hash
                (
                    "time", .8,
                    "easetype", "easeInCubic",
                    "oncomplete", "ShowNextMapPreviewer",
                    "oncompletetarget", this.gameObject
                );
            mapPreviewerContainer.GetComponent<AudioSource>().Play();
            mapPreviewer.HideBuildings();
            // The old previewer slides 50 units opposite the scroll direction, vertically for
            // width changes and horizontally for map changes; ShowNextMapPreviewer runs when the
            // 0.8 s tween completes.
            if (scrollDirection.x == 0)
            {
                h.Add("y", -scrollDirection.y * 50);
            }
            else
            {
                h.Add("x", -scrollDirection.x * 50);
            }
            iTween.MoveTo(mapPreviewer.gameObject, h);
        }
        else
        {
            // With no previewer yet, the new one is shown at once without a slide-out.
            ShowNextMapPreviewer();

        }
    }

    public void ShowNextMapPreviewer()
    {

        if (mapPreviewerContainer == null)
            mapPreviewerContainer = GameObject.Find("MapPreviewerContainer");

        // Any rotation tween still running from FirstRotation or EnableRotation is removed before
        // the rotation is reset.
        var tweeners = mapPreviewerContainer.GetComponents<iTween>();
        foreach (var tween in tweeners)
        {
            DestroyImmediate(tween);
        }

        // Reset the container to the position we began. At the runningTime we do the rotation with starts at the middle.
        // We do this to avoid moving the MapPreviewer around in space.
        mapPreviewerContainer.transform.rotation = Quaternion.Euler(0, 0, 0);

        if (mapPreviewerContainer.transform.childCount > 0)
        {
            // The old previewer is destroyed immediately, before the new one is added, so the
            // container keeps one child.
            var theChild = mapPreviewerContainer.transform.GetChild(0);
            theChild.name = "__todelete__";
            DestroyImmediate(theChild.gameObject);
        }

        var go = (GameObject)GameObject.Instantiate(this.mapPreviewerPrefab);
        go.transform.parent = mapPreviewerContainer.transform;
        go.transform.localRotation = new Quaternion();

        // The new previewer starts 58 units out along the scroll axis. A map change starts it at x
        // = ±58, y = 5.5; a width change to width 2 starts it at x = -13, y = ±58. From there it
        // tweens to its width's resting place.
        float x = currentMapButton * -6.5f;
        float y = 5.5f;

        if (scrollDirection.y == 0)
        {
            x = scrollDirection.x * 58;
        }
        else
        {
            y = scrollDirection.y * 58;
        }

        go.transform.localPosition = new Vector3(x, y, 0);
        mapPreviewer = go.GetComponent<MapPreviewer>();

        var aMap = new Map();

        // The preview map is loaded from the stored XML of the selected width and map index.
        aMap.LoadFromXml(XmlNodesForWidth[currentMapButton][currentMapSelectedIndex].OuterXml);
        mapPreviewer.Map = aMap;
        if (lblMapTitle == null)
            lblMapTitle = GameObject.Find("lblMapTitle").GetComponent<UILabel>();

        lblMapTitle.text = "" + (currentMapSelectedIndex + 1) + ". " + LabelTranslator.Translate(mapPreviewer.Map.Name);

        // A stored score shows as points with the cup icon; otherwise the label reads Locked or
        // Not Completed.
        int? thisHiScore = GetSkirmishWin(currentMapSelectedIndex, currentMapButton);
        string text = thisHiScore != null ?
                thisHiScore + " points" : string.Empty;
        GameObject.Find("lblHiScore").GetComponent<UILabel>().text = text;



        GameObject.Find("lblNotCompleted").GetComponent<UILabel>().text = thisHiScore != null ?
                string.Empty :
            (IsLocked[currentMapButton] ? "Locked" : "Not Completed");
        GameObject.Find("sprCupIcon").GetComponent<UITexture>().enabled = thisHiScore != null;
        // The largest width is scaled down to 0.8, and each width has its own resting x.
        float scale = currentMapButton == 2 ? 0.8f : 1;
        mapPreviewer.transform.localScale = new Vector3(scale, scale, scale);
        float[] mapPreviewerPositionX = new[] { 0f, -6.5f, -10.5f };
        iTween.MoveTo(mapPreviewer.gameObject, iTween.Hash
            (
                "x", mapPreviewerPositionX[currentMapButton],
                "z", 0,
                "y", 5.5,
                "time", 0.8,
                "easetype", "easeOutCubic",
                "oncomplete", "FirstRotation",
                "oncompletetarget", this.gameObject
            )
        );
    }



    public void FirstRotation()
    {
        // Buildings reappear once the slide-in ends; the container then tilts to z 3 over 5 s
        // before EnableRotation starts the endless swing.
        mapPreviewer.ShowBuildings();
        iTween.RotateTo(mapPreviewerContainer.gameObject, iTween.Hash
            (
                "z", 3,
                "time", 5,
                "easetype", "easeOutQuad",
                "oncomplete", "EnableRotation",
                "oncompletetarget", this.gameObject
            )
        );
    }

    public void EnableRotation()
    {
        // The container swings to z -3 and back without end; ShowNextMapPreviewer removes this
        // tween on the next map change.
        iTween.RotateTo(mapPreviewerContainer.gameObject, iTween.Hash
            (
                "z", -3,
                "time", 10,
                "easetype", "easeInOutQuad",
                "looptype", "pingPong"
                )
            );
    }

    public void OnChangeDayTime()
    {
        // Each slider step is two hours, starting at 4. TimeOfDay 4 gives 12, shown as 12:00 pm;
        // TimeOfDay 10 gives 24 % 24 = 0, shown as 12:00 am in the English format or 00:00
        // otherwise.
        int theHour = (4 + 2 * TimeOfDay) % 24;
        if (useEnglishTimeFormat)
        {
            GameObject.Find("lblHour").GetComponent<UILabel>().text = (theHour % 12 == 0 ? 12 : theHour % 12).ToString("00") + ":00 " + (theHour >= 12 ? "pm" : "am");
        }
        else
        {
            GameObject.Find("lblHour").GetComponent<UILabel>().text = theHour.ToString("00") + ":00 ";
        }
        var weather = new vWeather();
        var sun = GameObject.Find("Point light").GetComponent<Light>();
        iTween.ColorTo(sun.gameObject, iTween.Hash("color", weather.GetColorOfTime(TimeOfDay)));
        // The light moves with the hour. At noon z is -30 and x is -2.5 + sin 0 * 10 = -2.5; at
        // hour 6, x is -2.5 + 10 = 7.5 and z is -28.75.
        iTween.MoveTo(sun.gameObject, iTween.Hash("z", -30f + 2.5f * Math.Abs(12 - theHour) / 12f, "x", -2.5 + Math.Sin(Math.PI * (12f - theHour) / 12) * 10, "duration", 2));
    }

    public static bool SaveProgress()
    {
        if (Scenario != null)
        {
            var gameState = Scenario.GameState;
            // A win is saved only when it beats the stored score or no score exists yet; the
            // method returns true only when a score was written.
            if (
                gameState != null && 
                gameState.Winner == gameState.OwnSide &&
                (GetSkirmishWin(MapIndex, WidthIndex) == null || GetSkirmishWin(MapIndex, WidthIndex) < gameState.OwnArmy.TotalWinPoints)
                )
            {
                SetSkirmishWin(MapIndex, WidthIndex, gameState.OwnArmy.TotalWinPoints);
                return true;
            }
        }
        return false;
    }
}
