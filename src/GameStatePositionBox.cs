/*
 * Runs an editor state in which one item from a box is placed on the 3D map, either by dragging
 * its 2D sprite from a panel or by dragging an already placed 3D object. On entry all map
 * buildings, units and objects turn transparent and the box's current item, if already on the map,
 * is made opaque and clickable. During a drag a preview follows the finger and is flagged valid
 * unless the square is river or already holds an item. Drag end commits the placement into the
 * editor game state or discards the preview. Exit restores the map and hands the placed item back
 * to the box handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class GameStatePositionBox : FSMStateEditor
{
	[System.NonSerialized]
	public GameState_Manager Parent; // So we can flow back

    public UIAtlas atlasTexture;

    /// <summary>
    /// Item picked by a simple tap; dropped and cleared on exit so the tool panel state does not
    /// leak into the next state.
    /// </summary>
    PositionableItem selectedItem;
    Ray ray;
    Ray ray3D;

    /// <summary>
    /// 2D sprite currently being dragged out of the panel; non-null only between the drag that
    /// grabbed it and the following drag end.
    /// </summary>
    GameObject objectItem;
    /// <summary>
    /// Local position the dragged sprite started from, so drag end can tween it back into its panel
    /// slot.
    /// </summary>
    Vector3 originPosition;
    /// <summary>
    /// Sprite of the dragged item; its spriteName picks the preview model shown on the map.
    /// </summary>
    UISprite currentSprite;

    RaycastHit hit;

    /// <summary>
    /// 3D object placed for the box's item during this session; drag end replaces it so at most one
    /// placed copy is tracked, and exit passes its item back to the handler.
    /// </summary>
    public PositionableObject currentItem = null;

    /// <summary>
    /// Result of the last placement check: true when the target square is not river and no item
    /// already sits on it.
    /// </summary>
    bool isPosRight = false;

    /// <summary>
    /// Grid hit by the most recent drag over the map; drag end converts its hit point through this
    /// grid, so it relies on a drag having set it first.
    /// </summary>
    GridManager tempGrid;
    /// <summary>
    /// Placed 3D object grabbed by a touch start; drag moves its preview and drag end re-places it.
    /// </summary>
    GameObject item3D_Selected = null;
	
	Vector2 lastPos;

    /// <summary>
    /// Panel hit on the UI layer when a drag begins; its drag is locked while a sprite is pulled
    /// out and unlocked at drag end.
    /// </summary>
    GameObject onDragPanel = null;

    public GameStatePositionBox():base()
	{
		
	}
	
	public override void OnEnter() 
	{
		Debug.Log(string.Format("{0}: Entering", this));

        Map3dManager.instance.MakeAllBuildingsTrasparent(true);
        Map3dManager.instance.MakeAllUnitsTrasparent(true);
		Map3dManager.instance.MakeAllObjectsTrasparent(true);

        // Only the item the box handler currently holds is looked up; with none, nothing is made
        // opaque or clickable.
        Item item = UseBoxItemHandler.instance.GetCurrentItem();

        if (item != null)
        {
            // Each child of the objects container must carry a PositionableObject, since aux is
            // used without a null check.
            foreach (Transform cur in Map3dManager.instance.objectsContainer)
            {
                PositionableObject aux = cur.GetComponent<PositionableObject>();

                Debug.Log("LOAD " + aux.itemReference.Square.Position.X + " " + aux.itemReference.Square.Position.Y + " CURR " + item.Square.Position.X + " "+ item.Square.Position.Y);
                // A match needs the same item reference and the same square coordinates, so a
                // stale object for the item at another square is not picked.
                if (aux.itemReference == item && aux.itemReference.Square.Position.X == item.Square.Position.X && aux.itemReference.Square.Position.Y == item.Square.Position.Y)
                {
                    currentItem = aux;

                    // Switching back to the opaque Diffuse shader with alpha 1 makes this one
                    // object stand out against the transparent map, and enabling its collider lets
                    // touches hit it.
                    aux.renderer.material.shader = Shader.Find("Diffuse");
                    aux.renderer.material.color = new Color(aux.renderer.material.color.r, aux.renderer.material.color.g, aux.renderer.material.color.b, 1.0f);

                    currentItem.GetComponent<BoxCollider>().enabled = true;
                }
            }
        }
	}
	
	public override void OnUpdate() 
	{
		
	}
	
	public override void OnEnterFromPop(FSMStateEditor state_pushed) 
	{

	}
	
	public override void OnExit() 
	{
		Debug.Log(string.Format("{0}: Exiting for {1}", this, Parent.NextState));

        // A tapped item still selected is dropped and the buttons panel hidden by the tap is shown
        // again.
        if (selectedItem != null)
        {
            selectedItem.OnDrop();
            UseBoxItemHandler.instance.buttonsPanel.SetActive(true);
            selectedItem = null;
        }

        Map3dManager.instance.MakeAllBuildingsTrasparent(false);
        Map3dManager.instance.MakeAllUnitsTrasparent(false);
        Map3dManager.instance.MakeAllObjectsTrasparent(false);

        // The handler gets the item of the object placed here so the box keeps track of where its
        // item ended up.
        if (currentItem != null)
        {
            UseBoxItemHandler.instance.SetCurrentItem(currentItem.itemReference);
        }
        currentItem = null;
	}
	
	public override void Event_SimpleTap( Hashtable obj3D, Hashtable obj2D, Gesture g) 
	{
		
        // The gesture library passes hit 3D objects keyed by index, so key 0 is the first object
        // under the tap.
        if (obj3D[0] != null)
        {
            PositionableObject item = ((GameObject) obj3D[0]).GetComponent<PositionableObject>();
            if (item != null)
            {
                Debug.Log("IN ITEM SELECTED");
                item.OnSelected();
                item = ((GameObject) obj3D[0]).GetComponent<PositionableObject>();
                selectedItem = item;

                // Hiding the box buttons leaves only the tool panel, opened at the tap position
                // with this state's atlas.
                UseBoxItemHandler.instance.buttonsPanel.SetActive(false);

				MenuManager.instance.OnToolPanel(item, g.position, item.itemName, atlasTexture, item.itemName, ToolEnum.Item);

                // Clearing the 3D drag target stops a tap from being followed by an unintended
                // drag of the same object.
                item3D_Selected = null;
            }
        }
	}
	
	public override void Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g) 
	{
		// Only single-finger touches pick a 3D object; multi-touch is left to camera gestures.
		if(g.touchCount == 1) 
		{
            ray3D = Camera.main.ScreenPointToRay(g.position);

            //If hit found
            if (Physics.Raycast(ray3D, out hit) && hit.collider.tag == "Item3D")
            {
                //get title of the hit items sprite
                if (hit.collider.GetComponent<PositionableObject>() != null)
                {
                    // Remembered here and consumed by the drag handlers; objects tagged Item3D
                    // without a PositionableObject are ignored.
                    item3D_Selected = hit.transform.gameObject;
                }
            }
		}
	}
	
	public override void Event_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g) 
	{
		
	}
	
	public override void Event_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g) 
	{
		
	}
	
	public override void Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g) 
	{

	}

	public override void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g) 
	{
		if(g.touchCount == 1) 
		{
		    // A sprite is pulled from the panel only on a rightward swipe; other directions just
		    // continue any drag already in progress.
		    if (g.swipe == EasyTouch.SwipeType.Right)
		    {
                // The first camera renders the UI panel; layer 8 gives mask 1 << 8 = 256, so this
                // cast, limited to 100 units, finds only the draggable panel.
                ray = Camera.allCameras[0].ScreenPointToRay(g.position);

                const int onDragLayer = 8;
                int layerMask = 1 << onDragLayer;

                if (Physics.Raycast(ray, out hit, 100f, layerMask))
                {
                    onDragPanel = hit.collider.gameObject;
                }

                //If hit found
                if (Physics.Raycast(ray, out hit))
                {
                    // A second unmasked cast checks whether the finger is on an item sprite rather
                    // than the panel background.
                    string title = hit.collider.tag; //get title of the hit items sprite

                    // The null check makes the first sprite hit stick for the whole drag; later
                    // swipes over other sprites do not switch it.
                    if (title == "ObjectItem" && this.objectItem == null)
                    {
                        // Locking the panel's own drag stops it scrolling while the sprite is
                        // pulled out; DontRequireReceiver tolerates panels without that handler.
                        if (onDragPanel != null)
                            onDragPanel.SendMessage("OnLockDrag", true, SendMessageOptions.DontRequireReceiver);

                            this.objectItem = hit.collider.gameObject; //update what sprite was hit
                            this.objectItem.SendMessage("OnSelected");
                            this.originPosition = this.objectItem.collider.transform.localPosition; //update that items position
                            this.currentSprite = this.objectItem.GetComponent<UISprite>();
                    }
                }
		    }

            ray3D = Camera.main.ScreenPointToRay(g.position);

            if (objectItem != null)
            {
                // The sprite follows the finger in UI world space but keeps its own z so its draw
                // depth does not change.
                Vector3 worldPos = Camera.allCameras[0].ScreenToWorldPoint(new Vector3(g.position.x, g.position.y, 0));
                objectItem.transform.position = new Vector3(worldPos.x, worldPos.y, objectItem.transform.position.z);

                Item item = objectItem.GetComponent<DraggableObject>().itemReference;

                // Layer 14 gives mask 1 << 14 = 16384; with a 10-unit range only nearby map tiles
                // count as drop targets.
                const int mapLayer = 14;
                int layerMask2 = 1 << mapLayer;

                //Cast Drag 
                if (Physics.Raycast(ray3D, out hit, 10, layerMask2) && hit.transform.tag == "Map3D")
                {
                    Camera.main.SendMessage("AutoZoom");

                    GameObject cube = hit.transform.gameObject;
                    tempGrid = cube.GetComponent<GridManager>();

                    // OnTurn false switches the sprite's appearance while it hovers over the map;
                    // drag end sends true to restore it.
                    objectItem.SendMessage("OnTurn", false);

                    // The hit point is moved into the tile's local space before the grid turns it
                    // into micro coordinates, truncated to ints for every lookup below.
                    Vector2 pos = tempGrid.CalculateWorldCoordinates_Micro(hit.transform.InverseTransformPoint(hit.point));


                    Debug.Log("QUERY " + (int)pos.x + " " + (int)pos.y + " "+ ScenarioCreator.instance.QueryOnPosition((int)pos.x, (int)pos.y));
                    
                    MapTerrainType aux = ScenarioCreator.instance.QueryOnPosition((int)pos.x, (int)pos.y);

                    // River squares are rejected outright; otherwise every item in the game state
                    // is checked and any one already on the target square makes the spot invalid.
                    // With no items at all the spot stays valid.
                    if (aux != MapTerrainType.RIVER)
                    {
                        isPosRight = true;

                        List<Item> itemsInMap = ScenarioCreator.instance.editorScenario.GameState.FindAll<Item>(null, null, true);
                        foreach (Item i in itemsInMap)
                        {
                            Debug.Log("CHECK ON IT " + i.Name + " POS IS " + i.Square.Position.X + "  " + i.Square.Position.Y);
                            if (i.Square == ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y)))
                            {
                                isPosRight = false;
                                break;
                            }
                            else
                                isPosRight = true;
                        }
                    }
                    else
                    {
                        isPosRight = false;
                    }
                                                            
                    // The preview is shown either way; the flag only tells the map manager whether
                    // to draw it as a valid or invalid spot.
                    if (isPosRight)
			            Map3dManager.instance.TurnOnObject(item, (int)pos.x, (int)pos.y, currentSprite.spriteName, true);
                    else
                        Map3dManager.instance.TurnOnObject(item, (int)pos.x, (int)pos.y, currentSprite.spriteName, false);
                }
            }

            if (item3D_Selected != null)
            {
                Debug.Log("IN OBJECT ITEM 3S CONTROLLER");
                PositionableObject ite = item3D_Selected.GetComponent<PositionableObject>();

                const int mapLayer = 14;
                int layerMask2 = 1 << mapLayer;
                Debug.Log("IN DRAG 3D OBJ");

                if (Physics.Raycast(ray3D, out hit, 10, layerMask2) && hit.collider.tag == "Map3D")
                {
                    Debug.Log("IN RAY CAST");

                    GameObject cube = hit.collider.gameObject;
                    tempGrid = cube.GetComponent<GridManager>();
					
                    // While dragged, the placed object is tinted a translucent yellow-green at
                    // alpha 0.75 so its preview position reads clearly.
                    item3D_Selected.renderer.material.shader = Shader.Find("Transparent/Diffuse");
                    item3D_Selected.renderer.material.color = new Color(0.6f, 0.7f, 0.0f, 0.75f);

                    Vector2 pos = tempGrid.CalculateWorldCoordinates_Micro(hit.transform.InverseTransformPoint(hit.point));
					// lastPos keeps the grid point of the latest drag frame over the map.
					lastPos = pos;

                    // The placement rule here is the same as for panel sprites, but the preview
                    // uses the object's own item and name.
                    if (ite != null)
                    {
                        Debug.Log("QUERY " + (int)pos.x + " " + (int)pos.y + " "+ ScenarioCreator.instance.QueryOnPosition((int)pos.x, (int)pos.y));
                    
                        MapTerrainType aux = ScenarioCreator.instance.QueryOnPosition((int)pos.x, (int)pos.y);

                        if (aux != MapTerrainType.RIVER)
                        {
                            isPosRight = true;

                            List<Item> itemsInMap = ScenarioCreator.instance.editorScenario.GameState.FindAll<Item>(null, null, true);
                            foreach (Item i in itemsInMap)
                            {
                                Debug.Log("CHECK ON IT " + i.Name + " POS IS " + i.Square.Position.X + "  " + i.Square.Position.Y);
                                if (i.Square == ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y)))
                                {
                                    isPosRight = false;
                                    break;
                                }
                                else
                                    isPosRight = true;
                            }
                        }
                        else
                        {
                            isPosRight = false;
                        }

                        if (isPosRight)
                            Map3dManager.instance.TurnOnObject(ite.itemReference, (int)pos.x, (int)pos.y, ite.itemName, true);
                        else
                            Map3dManager.instance.TurnOnObject(ite.itemReference, (int)pos.x, (int)pos.y, ite.itemName, false);
                     }
                }
			}
		}
	}
	
	public override void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g) 
	{
        // Unlocking first ensures the panel can scroll again whatever the outcome of the drop.
        if (onDragPanel != null)
        {
            onDragPanel.SendMessage("OnLockDrag", false, SendMessageOptions.DontRequireReceiver);
            onDragPanel = null;
        }

        ray3D = Camera.mainCamera.ScreenPointToRay(g.position);
        const int mapLayer = 14;
        int layerMask2 = 1 << mapLayer;

        if (objectItem != null)
        {    
            // Three outcomes: a valid map square commits, while an invalid square, a non-map hit
            // or no hit discards the preview with TurnOffObject(false, ...).
            if (Physics.Raycast(ray3D, out hit, 10, layerMask2))
            {
                if (hit.transform.tag == "Map3D")
                {
                    // The drop square is recomputed from the release point with the same river and
                    // occupancy rules used during the drag, so only the final position counts.
                    Vector2 pos = tempGrid.CalculateWorldCoordinates_Micro(hit.transform.InverseTransformPoint(hit.point));

                    MapTerrainType aux = ScenarioCreator.instance.QueryOnPosition((int)pos.x, (int)pos.y);

                    if (aux != MapTerrainType.RIVER)
                    {
                        isPosRight = true;

                        List<Item> itemsInMap = ScenarioCreator.instance.editorScenario.GameState.FindAll<Item>(null, null, true);
                        foreach (Item i in itemsInMap)
                        {
                            if (i.Square == ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y)))
                            {
                                isPosRight = false;
                                break;
                            }
                            else
                                isPosRight = true;
                        }
                    }
                    else
                    {
                        isPosRight = false;
                    }
                        
                    if (isPosRight)
                    {

                        // TurnOffObject(true, pos) turns the preview into a real object and
                        // returns it, which becomes the tracked placement.
                        if (currentItem == null)
                        {
                            currentItem = Map3dManager.instance.TurnOffObject(true, pos);
                        }
                        else
                        {
                            // An earlier placement for this session is detached from the game
                            // state and its object destroyed before the new one is stored, so the
                            // box's item is never placed twice.
                            Debug.Log("DELETE PRECIOUS ITEM AND STORE NEW ONE");
                            currentItem.itemReference.Detach(false);
                            Object.Destroy(currentItem.gameObject);

                            currentItem = Map3dManager.instance.TurnOffObject(true, pos);
                        }
                        Debug.Log("AAAAAAADDDDD OBJECT");
                         
                        //saving
                        MapSquare square = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y));
                        // The item only enters the game state when the map has a square at that
                        // point; the square is assigned before AddChild so the item is added
                        // already positioned.
                        if (square != null)
                        {
                            DraggableObject aux2 = this.objectItem.GetComponent<DraggableObject>();
							aux2.itemReference.Square = square;

                            Debug.Log("SET MAP " + square.Position.X + "  " + square.Position.Y);
                            ScenarioCreator.instance.editorScenario.GameState.AddChild(aux2.itemReference);
                        }
                    }
                    else
                    {
                        Map3dManager.instance.TurnOffObject(false, new Vector2());
                        Debug.Log("WRONG POOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOS");
                    }
                }
                else
                {
                    Map3dManager.instance.TurnOffObject(false, new Vector2());
                    // A drop off the map forgets the last grid so the next drop must come from a
                    // fresh drag over the map.
                    if (tempGrid != null)
                    {
                        tempGrid = null;
                    }
                }
            }
            else
            {
                Map3dManager.instance.TurnOffObject(false, new Vector2());
            }
                
            // Whatever the outcome, the sprite slides back to its slot in local space over one
            // second and receives OnTurn and OnDrop to restore its panel look.
            iTween.MoveTo(this.objectItem, iTween.Hash("position", originPosition, "islocal", true, "time", 1));
            this.objectItem.SendMessage("OnTurn", true);
            this.objectItem.SendMessage("OnDrop");
            this.objectItem = null;
        }
        // The 3D path re-places an existing object rather than adding a new item, so the game
        // state is not given a new child here.
        if (item3D_Selected != null)
        {
            if (Physics.Raycast(ray3D, out hit, 10, layerMask2))
            {
                if (hit.transform.tag == "Map3D")
                {
                    PositionableObject ite = item3D_Selected.GetComponent<PositionableObject>();

                    Vector2 pos = tempGrid.CalculateWorldCoordinates_Micro(hit.transform.InverseTransformPoint(hit.point));

                    MapTerrainType aux = ScenarioCreator.instance.QueryOnPosition((int)pos.x, (int)pos.y);

                    if (aux != MapTerrainType.RIVER)
                    {
                        isPosRight = true;

                        List<Item> itemsInMap = ScenarioCreator.instance.editorScenario.GameState.FindAll<Item>(null, null, true);
                        foreach (Item i in itemsInMap)
                        {
                            if (i.Square == ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y)))
                            {
                                isPosRight = false;
                                break;
                            }
                            else
                                isPosRight = true;
                        }
                    }
                    else
                    {
                        isPosRight = false;
                    }
                    if (isPosRight)
                    {
                        // The new object returned by the map manager replaces the old one as the
                        // tracked placement.
                        currentItem = Map3dManager.instance.TurnOffObject(true, pos);

                        MapSquare square = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt(MapPoint.FromMicro((int)pos.x, (int)pos.y));
                        if (square != null)
                        {
                            // After moving the item to its new square the map cache is rebuilt so
                            // square lookups see the new position.
                            ite.itemReference.Square = square;
                            ScenarioCreator.instance.editorScenario.GameState.CacheMap();
                        }
                        // The old object is told it is being destroyed because the new object from
                        // TurnOffObject now represents the item.
                        ite.OnDestroy();
                    }
                    else
                    {
                        // On an invalid drop the object stays where it was; only its opaque
                        // Diffuse look and white colour are restored.
                        Map3dManager.instance.TurnOffObject(false, new Vector2());
                        item3D_Selected.renderer.material.shader = Shader.Find("Diffuse");
                        item3D_Selected.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1f);
                    }

                }
                else
                {
                    Map3dManager.instance.TurnOffObject(false, new Vector2());
                    item3D_Selected.renderer.material.shader = Shader.Find("Diffuse");
                    item3D_Selected.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1f);
                }
            }
            else
            {
                Map3dManager.instance.TurnOffObject(false, new Vector2());
                item3D_Selected.renderer.material.shader = Shader.Find("Diffuse");
                item3D_Selected.renderer.material.color = new Color(1.0f, 1.0f, 1.0f, 1f);
            }
        }
        // Both drag targets are cleared so the next touch start or swipe must pick a new one.
        item3D_Selected = null;
        objectItem = null;
		
	}
}
