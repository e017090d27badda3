/*
 * Builds a 3D board from one of six tile layouts, surrounds it with border quads, and manages the
 * buildings, units, items and deploy-area cubes placed on it. CalculateWorldPosition turns
 * micro-square coordinates into world x/z positions measured from firstMicroSquare, and every
 * placement method goes through it. Placing an object is a preview-then-commit cycle. A TurnOn…
 * method creates or moves one held object (tempBuilding, tempUnit or tempObject) and tints it
 * green or red. A TurnOff… method then either drops it with an iTween bounce or destroys it, and
 * the matching PlayEffect… callback releases the held reference once the bounce ends. Deploy-area
 * cubes live in areaList and are created, recoloured and destroyed by map position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Xml.Linq;

public class Map3dManager : MonoBehaviour
{
	/// <summary>
	/// Backing field for the singleton. Awake assigns it, so whichever instance woke last is the
	/// one returned.
	/// </summary>
	private static Map3dManager _instance;

	/// <summary>
	/// Lazy accessor. When no instance has been set, it creates a bare GameObject with this
	/// component and default inspector values, so the prefab and limit fields on that instance are
	/// empty.
	/// </summary>
	public static Map3dManager instance {get{if (_instance == null) {
				Debug.LogWarning("No Map3dManager component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details.");		
				GameObject oGameObject = new GameObject();
				oGameObject.name = "Map3dManager";
				// Adding the component runs its Awake, which also assigns _instance; the next line
				// assigns the same component again.
				oGameObject.AddComponent<Map3dManager>();
				_instance = oGameObject.GetComponent<Map3dManager>();
		}
			return _instance;} }
	public GameObject[] map3D;
	/// <summary>
	/// Prefab cloned once per map tile. It must accept a SetOffset message, and SetMapTiles and
	/// layout 1 read a GridManager from it.
	/// </summary>
	public GameObject mapQuad;
	/// <summary>
	/// Prefab for border pieces; the border code sets a texture on the first Renderer found in it
	/// or its children.
	/// </summary>
	public GameObject emptyQuad;
	/// <summary>
	/// Prefab for deploy-area markers; TurnOnCell(MapPoint, Color) reads a DeployArea component and
	/// a renderer from each clone.
	/// </summary>
	public GameObject cube;

	/// <summary>
	/// Parent of every deploy-area cube created by TurnOnCell(MapPoint, Color).
	/// </summary>
	public Transform gridContainer;

	public float cellSize = 1.2f;
	/// <summary>
	/// Copied into tempCellOffsetX in Start.
	/// </summary>
	public float cellOffsetX;
	public float cellOffsetY;

	/// <summary>
	/// Building prefabs indexed by footprint: 0 for 1x1, 1 for 2x1, 2 for 2x2, 3 for 3x2, 4 for 2x3
	/// and 5 for 3x3. The size-matching code can pick any index up to 5, so six entries are needed.
	/// </summary>
	public GameObject[] buildings;
	/// <summary>
	/// Unit prefabs indexed by unit length: 0 for 1, 1 for 1.5 and 2 for 2.
	/// </summary>
	public GameObject[] units;
	/// <summary>
	/// Single prefab used for every item, whether previewed or loaded.
	/// </summary>
	public GameObject item;
	/// <summary>
	/// The three x limits and three y limits are pairs chosen per layout and copied into
	/// actualXLimit/actualYLimit. For example, layout 1 uses xLimit2 with yLimit1, and layout 5
	/// uses xLimit3 with yLimit2.
	/// </summary>
	public Vector2 xLimit1;
	public Vector2 xLimit2;
	public Vector2 xLimit3;
	public Vector2 yLimit1;
	public Vector2 yLimit2;
	public Vector2 yLimit3;
	/// <summary>
	/// Start positions applied to this transform after a layout is built; x takes xStartPos and z
	/// takes yStartPos. Layouts read indexes 0 to 2 of each array, so both need three entries.
	/// </summary>
	public float[] xStartPos;
	public float[] yStartPos;
	/// <summary>
	/// zoomSize1 is sent to the camera for layouts 1 and 2 and zoomSize2 for layout 4; layouts 3, 5
	/// and 6 leave the zoom as it was.
	/// </summary>
	public float zoomSize1;
	public float zoomSize2;

	/// <summary>
	/// The three containers parent every placed building, unit and item. The TurnAll… methods
	/// toggle them, and the transparency and unit-deletion methods iterate their direct children.
	/// </summary>
	public Transform buildingsContainer;
	public Transform unitsContainer;
	public Transform objectsContainer;
	/// <summary>
	/// World origin of micro square (0,0) for CalculateWorldPosition.
	/// </summary>
	public Transform firstMicroSquare;
	/// <summary>
	/// World distance between neighbouring micro squares, along both x and z.
	/// </summary>
	public float microSquareSize;

	/// <summary>
	/// Tile GameObjects in creation order (row-major from the top-left). SetMapTiles indexes it by
	/// tile position, so it must hold at least as many entries as the tile array passed there.
	/// </summary>
	GameObject[] mapsArray;
	/// <summary>
	/// Grid markers indexed [x, y]. TurnOnCell(int, int, bool), DeleteCells and
	/// CreateBuilding(Vector2, …) read it, so it must be filled before those are called.
	/// </summary>
	GameObject[,] cubeGrid;
	/// <summary>
	/// Replaced with an all-zero array of cubeGrid's size by DeleteCells.
	/// </summary>
	int[,] cellMap;

	float tempCellOffsetX;
	float tempCellOffsetY;

	/// <summary>
	/// The single cube currently shown by TurnOnCell(int, int, bool); it is hidden again when
	/// another cell is turned on.
	/// </summary>
	GameObject cellActive;
	/// <summary>
	/// The building being previewed or dropped. While it is non-null, TurnOnBuilding… moves and
	/// recolours this object instead of creating a new one. PlayEffectBuilding, TurnOffBuilding's
	/// reject branch and both CreateBuilding overloads set it back to null.
	/// </summary>
	GameObject tempBuilding;
	/// <summary>
	/// The unit being previewed or dropped; PlayEffectUnit sets it back to null after the drop
	/// animation.
	/// </summary>
	GameObject tempUnit;
	/// <summary>
	/// PositionableUnit of tempUnit, cached when the preview is created so later moves can retint
	/// it without looking it up again.
	/// </summary>
	PositionableUnit posUnitTemp;
	/// <summary>
	/// The item being previewed or dropped; PlayEffectObject sets it back to null.
	/// </summary>
	GameObject tempObject;

	/// <summary>
	/// Every deploy-area marker created so far. TurnOffCell and SwapCellColor look entries up by
	/// map position, and TurnOffCells empties the list.
	/// </summary>
	List<DeployArea> areaList = new List<DeployArea>();

	/// <summary>
	/// Scratch offset shared by all placement methods. Each method sets it only when the size
	/// matches one of its cases, so an unmatched size reuses whatever offset the previous call
	/// left.
	/// </summary>
	Vector3 offsetTemp;

	/// <summary>
	/// Limits of the current layout, returned by GetXLimit/GetYLimit; they are zero vectors until a
	/// layout is built.
	/// </summary>
	Vector2 actualXLimit;
	Vector2 actualYLimit;

	/// <summary>
	/// Last resolved micro position. When a square lookup fails, the placement methods only log,
	/// and this previous value is used for the position.
	/// </summary>
	int currentXPos;
	int currentYPos;

	Vector3 finalTempUnitPosition;

	/// <summary>
	/// Registers the scene instance so the lazy accessor never creates a second one.
	/// </summary>
	void Awake(){
		_instance=this;
	}

	/// <summary>
	/// Keeps a copy of the inspector offsets taken at start-up.
	/// </summary>
	void Start(){

		tempCellOffsetX = cellOffsetX;
		tempCellOffsetY = cellOffsetY;

	}

	/// <summary>
	/// Coroutine that builds layout i (1 to 6). Tiles are cloned from mapQuad one world unit apart,
	/// +x per column and -z per row, each parented to this transform and given an offset of 7 per
	/// column and row. Borders and the grid are sized (columns, rows), the scenario's world map is
	/// created, and this transform then moves to its start position, carrying every child with it.
	/// Example for layout 4 (2x2): tiles at (0,0), (1,0), (0,-1), (1,-1) get offsets (0,0), (7,0),
	/// (0,7), (7,7). Any other i does nothing after the wait.
	/// </summary>
	public IEnumerator Create3DMap(int i)
	{
		// Short delay before any tile is created, so the build starts on a later frame than the
		// caller.
		yield return new WaitForSeconds(0.01f);
		print ("CREATE MAP");
		// Layout 1: two tiles side by side along x, one row.
		if(i==1)
		{

			actualXLimit=xLimit2;
			actualYLimit=yLimit1;

			int x=-1;
			int y=1;

			int worldXLimit=2;	
			int worldYLimit=-1;

			mapsArray = new GameObject[2];
			
			// Tile 0 sits at this transform's current position with the prefab's rotation;
			// parenting makes it follow the move made at the end of the branch.
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			GridManager gridTemp = tempMap.GetComponent<GridManager>();
			// Only this branch calls SetOffset directly on GridManager; the other branches use
			// SendMessage, which reaches every component on the tile that has a SetOffset method.
			gridTemp.SetOffset(new Vector2(0,0));
			mapsArray[0] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(7,0));
			mapsArray[1] = tempMap;

			// Borders are created before the grid and the world map, both sized 2 columns by 1
			// row.
			CreateMapBorders(2,1);
			CreateCubeGrid(2,1);
			ScenarioCreator.instance.CreateWorldMap(2,1);
			// Moving the parent now shifts the tiles and borders together, because all of them are
			// children of this transform.
			transform.position = new Vector3(xStartPos[1],transform.position.y, yStartPos[0]);
			CameraManager.instance.SetZoom(zoomSize1);
			
		}
		else if(i==2)
		{
			actualXLimit=xLimit1;
			actualYLimit=yLimit2;

			int x=-1;
			int y=1;
			
			int worldXLimit=1;	
			int worldYLimit=-2;

			mapsArray = new GameObject[2];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;

			// The second tile goes one unit toward -z, and its offset advances in y by 7.
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[1] = tempMap;
			CreateMapBorders(1,2);
			CreateCubeGrid(1,2);
			ScenarioCreator.instance.CreateWorldMap(1,2);
			transform.position = new Vector3(xStartPos[0],transform.position.y, yStartPos[1]);
			CameraManager.instance.SetZoom(zoomSize1);
		}
		else if(i==3)
		{
			actualXLimit=xLimit2;
			actualYLimit=yLimit3;
			
			int x=-1;
			int y=1;
			
			int worldXLimit=1;
			int worldYLimit=-3;
			
			mapsArray = new GameObject[3];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[1] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-2),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "2";
			tempMap.SendMessage("SetOffset",new Vector2(0,14));
			mapsArray[2] = tempMap;
			
			CreateMapBorders(1,3);
			CreateCubeGrid(1,3);
			ScenarioCreator.instance.CreateWorldMap(1,3);
			transform.position = new Vector3(xStartPos[1],transform.position.y, yStartPos[2]);
		}
		else if(i==4)
		{
			actualXLimit=xLimit2;
			actualYLimit=yLimit2;
			
			int x=-1;
			int y=1;
			
			int worldXLimit=2;	
			int worldYLimit=-2;

			mapsArray = new GameObject[4];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(7,0));
			mapsArray[1] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "2";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[2] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "3";
			tempMap.SendMessage("SetOffset",new Vector2(7,7));
			mapsArray[3] = tempMap;
			
			CreateMapBorders(2,2);
			CreateCubeGrid(2,2);
			ScenarioCreator.instance.CreateWorldMap(2,2);
			transform.position = new Vector3(xStartPos[1],transform.position.y, yStartPos[1]);
			CameraManager.instance.SetZoom(zoomSize2);
		}
		else if(i==5)
		{
			actualXLimit=xLimit3;
			actualYLimit=yLimit2;

			int x=-1;
			int y=1;
			
			int worldXLimit=3;	
			int worldYLimit=-2;

			mapsArray = new GameObject[6];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(7,0));
			mapsArray[1] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(2,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "2";
			tempMap.SendMessage("SetOffset",new Vector2(14,0));
			mapsArray[2] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "3";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[3] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "4";
			tempMap.SendMessage("SetOffset",new Vector2(7,7));
			mapsArray[4] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(2,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "5";
			tempMap.SendMessage("SetOffset",new Vector2(14,7));
			mapsArray[5] = tempMap;
			
			CreateMapBorders(3,2);
			CreateCubeGrid(3,2);
			ScenarioCreator.instance.CreateWorldMap(3,2);
			transform.position = new Vector3(xStartPos[2],transform.position.y, yStartPos[1]);
		}
		else if(i==6)
		{
			actualXLimit=xLimit2;
			actualYLimit=yLimit3;

			int x=-1;
			int y=1;
			
			int worldXLimit=2;	
			int worldYLimit=-3;
			
			mapsArray = new GameObject[6];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(7,0));
			mapsArray[1] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "2";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[2] = tempMap;

			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "3";
			tempMap.SendMessage("SetOffset",new Vector2(7,7));
			mapsArray[3] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-2),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "4";
			tempMap.SendMessage("SetOffset",new Vector2(0,14));
			mapsArray[4] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,-2),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "5";
			tempMap.SendMessage("SetOffset",new Vector2(7,14));
			mapsArray[5] = tempMap;
			
			CreateMapBorders(2,3);

			CreateCubeGrid(2,3);
			ScenarioCreator.instance.CreateWorldMap(2,3);

			transform.position = new Vector3(xStartPos[1],transform.position.y, yStartPos[2]);
		}
	}

	/// <summary>
	/// Lays a ring of border quads around a block of xSize columns by ySize rows of tiles, leaving
	/// the interior empty. The x index runs from -1 to xSize, and column runs from 1 down to -ySize
	/// to match the tiles' -z layout. Example xSize=2, ySize=1: the top row z=1 gets a left corner,
	/// two top pieces and a right corner; row z=0 gets two side quads each at x=-1 and x=2; the
	/// bottom row z=-1 gets a left corner, bottom pieces numbered 1 and 2, and a right corner. That
	/// makes 12 quads in all.
	/// </summary>
	public void CreateMapBorders(int xSize, int ySize)
	{
		int row =-1;
		int column = 1;
		
		int finalRow = xSize;	

		// Each pass handles one z position, starting one unit above the tiles and ending one unit
		// below the last row.
		for(column = 1; column >= -ySize; column--)
		{
			// The x index restarts at -1 so every row covers the left border column through the
			// right one.
			row =-1;
			for(; row <= finalRow; row++)
			{
				GameObject newEmptyQuad;
				// 1-(ySize+1) equals -ySize, the row just below the last tile row, so this picks
				// the top and bottom edges, including corners.
				if(column == 1 || column == 1-(ySize + 1))
				{

					if(column == 1)
					{

						// Top pieces sit a quarter unit toward -z so they meet the tile edge.
						newEmptyQuad = (GameObject)Instantiate(emptyQuad,transform.position + new Vector3(row,0,column-0.25f), mapQuad.transform.rotation);
						// x = -1 and x = xSize are the left and right corners; everything between
						// is a plain edge piece.
						if(row == -1)
						{
							newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_su-sx",typeof(Texture2D));
						}
						else if(row == xSize)
						{
							newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_su-dx",typeof(Texture2D));
						}
						else
						{
							newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_su",typeof(Texture2D));
						}

						

					}
					else
					{

						// Bottom pieces sit a quarter unit toward +z, again toward the tiles.
						newEmptyQuad = (GameObject)Instantiate(emptyQuad,transform.position + new Vector3(row,0,column+0.25f), mapQuad.transform.rotation);
						if(row == -1)
						{
							newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_giu-sx",typeof(Texture2D));
						}
						else if(row == xSize)
						{
							newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_giu-dx",typeof(Texture2D));
						}
						else
						{
							// Bottom edge pieces load a texture numbered by column, x+1, so a map
							// of n columns needs textures 1 to n under this name.
							newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_giu"+(row+1)+"",typeof(Texture2D));
						}


					}
					// Parented so the start-position move carries the borders along with the
					// tiles.
					newEmptyQuad.transform.parent=transform;
				}
				else if(row == -1 || row == xSize)
				{

					// Each side cell gets two quads, a quarter unit above and below its row
					// centre, so the strip stays continuous across rows.
					newEmptyQuad = (GameObject)Instantiate(emptyQuad,transform.position + new Vector3(row,0,column+0.25f), mapQuad.transform.rotation);
					newEmptyQuad.transform.parent=transform;
					if(row == -1)
					{
						newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_sx",typeof(Texture2D));
					}
					else
					{
						newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_dx",typeof(Texture2D));
					}


					newEmptyQuad = (GameObject)Instantiate(emptyQuad,transform.position + new Vector3(row,0,column-0.25f), mapQuad.transform.rotation);
					newEmptyQuad.transform.parent=transform;
					if(row == -1)
					{
						newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_sx",typeof(Texture2D));
					}
					else
					{
						newEmptyQuad.GetComponentInChildren<Renderer>().material.mainTexture = (Texture2D) Resources.Load("MapBorderTextures/bordo_dx",typeof(Texture2D));
					}

				}
			}
		}
	}

	/// <summary>
	/// Same six layouts as Create3DMap, built at once with no wait and without creating the
	/// scenario's world map. ScenarioCreator.SetUpMapTiles runs afterwards instead. Camera zoom is
	/// set only for layouts 1, 2 and 4, as in Create3DMap.
	/// </summary>
	public void Create3DMapFromLoad(int i)
	{
		print ("CREATE MAP");
		if(i==1)
		{
			actualXLimit=xLimit2;
			actualYLimit=yLimit1;
			
			int x=-1;
			int y=1;
			
			int worldXLimit=2;	
			int worldYLimit=-1;
			
			mapsArray = new GameObject[2];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(7,0));
			mapsArray[1] = tempMap;
			
			CreateMapBorders(2,1);
			CreateCubeGrid(2,1);
			transform.position = new Vector3(xStartPos[1],transform.position.y, yStartPos[0]);
			CameraManager.instance.SetZoom(zoomSize1);
			
		}
		else if(i==2)
		{
			actualXLimit=xLimit1;
			actualYLimit=yLimit2;
			
			int x=-1;
			int y=1;
			
			int worldXLimit=1;	
			int worldYLimit=-2;
			
			mapsArray = new GameObject[2];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[1] = tempMap;
			CreateMapBorders(1,2);
			CreateCubeGrid(1,2);

			transform.position = new Vector3(xStartPos[0],transform.position.y, yStartPos[1]);
			CameraManager.instance.SetZoom(zoomSize1);
		}
		else if(i==3)
		{
			actualXLimit=xLimit2;
			actualYLimit=yLimit3;
			
			int x=-1;
			int y=1;
			
			int worldXLimit=1;
			int worldYLimit=-3;
			
			mapsArray = new GameObject[3];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[1] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-2),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "2";
			tempMap.SendMessage("SetOffset",new Vector2(0,14));
			mapsArray[2] = tempMap;
			
			CreateMapBorders(1,3);
			CreateCubeGrid(1,3);

			transform.position = new Vector3(xStartPos[1],transform.position.y, yStartPos[2]);
		}
		else if(i==4)
		{
			actualXLimit=xLimit2;
			actualYLimit=yLimit2;
			
			int x=-1;
			int y=1;
			
			int worldXLimit=2;	
			int worldYLimit=-2;
			
			mapsArray = new GameObject[4];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(7,0));
			mapsArray[1] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "2";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[2] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "3";
			tempMap.SendMessage("SetOffset",new Vector2(7,7));
			mapsArray[3] = tempMap;
			
			CreateMapBorders(2,2);
			CreateCubeGrid(2,2);

			transform.position = new Vector3(xStartPos[1],transform.position.y, yStartPos[1]);
			CameraManager.instance.SetZoom(zoomSize2);
		}
		else if(i==5)
		{
			actualXLimit=xLimit3;
			actualYLimit=yLimit2;
			
			int x=-1;
			int y=1;
			
			int worldXLimit=3;	
			int worldYLimit=-2;
			
			mapsArray = new GameObject[6];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(7,0));
			mapsArray[1] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(2,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "2";
			tempMap.SendMessage("SetOffset",new Vector2(14,0));
			mapsArray[2] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "3";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[3] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "4";
			tempMap.SendMessage("SetOffset",new Vector2(7,7));
			mapsArray[4] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(2,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "5";
			tempMap.SendMessage("SetOffset",new Vector2(14,7));
			mapsArray[5] = tempMap;
			
			CreateMapBorders(3,2);
			CreateCubeGrid(3,2);

			transform.position = new Vector3(xStartPos[2],transform.position.y, yStartPos[1]);
		}
		else if(i==6)
		{
			actualXLimit=xLimit2;
			actualYLimit=yLimit3;
			
			int x=-1;
			int y=1;
			
			int worldXLimit=2;	
			int worldYLimit=-3;
			
			mapsArray = new GameObject[6];
			
			GameObject tempMap = (GameObject)Instantiate(mapQuad,transform.position,mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "0";
			tempMap.SendMessage("SetOffset",new Vector2(0,0));
			mapsArray[0] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,0),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "1";
			tempMap.SendMessage("SetOffset",new Vector2(7,0));
			mapsArray[1] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "2";
			tempMap.SendMessage("SetOffset",new Vector2(0,7));
			mapsArray[2] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,-1),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "3";
			tempMap.SendMessage("SetOffset",new Vector2(7,7));
			mapsArray[3] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(0,0,-2),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "4";
			tempMap.SendMessage("SetOffset",new Vector2(0,14));
			mapsArray[4] = tempMap;
			
			tempMap =(GameObject)Instantiate(mapQuad,transform.position +new Vector3(1,0,-2),mapQuad.transform.rotation);
			tempMap.transform.parent = transform;
			tempMap.name+= "5";
			tempMap.SendMessage("SetOffset",new Vector2(7,14));
			mapsArray[5] = tempMap;
			
			CreateMapBorders(2,3);
			CreateCubeGrid(2,3);

			transform.position = new Vector3(xStartPos[1],transform.position.y, yStartPos[2]);
		}
		
		// Runs after whichever branch was taken, and also when i matched no layout.
		ScenarioCreator.instance.SetUpMapTiles();
	}
	
	/// <summary>
	/// Instantiates each loaded building through CreateBuilding(MapBuilding), skipping those whose
	/// Parent is a MapTile.
	/// </summary>
	public void CreateBuildingsFromLoad(List<MapBuilding>buildList)
	{
		foreach(MapBuilding build in buildList)
		{
			if(!(build.Parent is MapTile))
			{
				CreateBuilding(build);
			}
		}
	}
	
	public void CreateUnitsFromLoad(List<Unit>unitList)
	{
		foreach(Unit unit in unitList)
		{
		}
	}
	
	void CreateCubeGrid(int x, int y)
	{
	}

	/// <summary>
	/// Shows exactly one grid marker at a time. The condition reduces to "target differs from the
	/// current marker", so calling again for the same cell changes neither its colour nor its
	/// visibility, even if rightPos differs.
	/// </summary>
	public void TurnOnCell(int x, int y, bool rightPos)
	{
		if(cellActive == null || (cellActive != null && cellActive != cubeGrid[x,y]))
		{
			// Hides the previously shown marker before switching to the new one.
			if(cellActive!= null)
			{
				cellActive.SetActive(false);
			}
			// Green for a valid position, red for an invalid one.
			if(rightPos)
				cubeGrid[x,y].renderer.material.color = new Color(0.1f, 1.0f, 0.1f);
			else
				cubeGrid[x,y].renderer.material.color = new Color(1.0f, 0.1f, 0.1f);
			cubeGrid[x,y].SetActive(true);
			cellActive = cubeGrid[x,y];
		}
	}

	/// <summary>
	/// Creates a new deploy-area cube at the point's micro position (y stays 0 from
	/// CalculateWorldPosition), colours it and records it in areaList. Each call adds a new cube,
	/// so the same point passed twice gives two entries.
	/// </summary>
	public void TurnOnCell(MapPoint mp,Color c)
	{
		
		Vector3 newPos = CalculateWorldPosition(mp.Micro_x,mp.Micro_y);
		
		GameObject cell = (GameObject)Instantiate(cube,newPos,cube.transform.rotation);
		
		cell.transform.parent = gridContainer;

		
		cell.renderer.material.color = c;

		DeployArea area = cell.GetComponent<DeployArea>();
		area.mapPoint = mp;
		// The side comes from the red channel alone, compared exactly. For example, a colour with
		// r = 1 becomes GERMAN, while (0.1, 1, 0.1) becomes ALLIES.
		if(c.r == 1.0f)
		{
			area.areaSide = PlayerSide.GERMAN;
		}
		else
		{
			area.areaSide = PlayerSide.ALLIES;
		}

		
		areaList.Add(area);


	}
	
	/// <summary>
	/// Removes the first area whose map point has the same X and Y as the square's position, and
	/// destroys its cube. If there is no match, it logs and returns without changing anything.
	/// </summary>
	public void TurnOffCell(MapSquare sq)
	{
		print ("TURN OFF CELL "+ sq.Position);
		DeployArea toDestroy = areaList.Find(x => x.mapPoint.X == sq.Position.X && x.mapPoint.Y == sq.Position.Y);
		if(toDestroy == null)
		{
			print("AREA NOT FOUND");
			return;
		}
		areaList.Remove(toDestroy);
		Destroy(toDestroy.gameObject);


	}

	public void SwapCellColor(MapSquare sq, Color c)
	{

		// The area for this square must already be in areaList; matching here uses MapPoint's ==
		// operator rather than the X/Y comparison used in TurnOffCell.
		DeployArea toCheck = areaList.Find(x => x.mapPoint == sq.Position);
		
		// Only a red channel of exactly 0 or exactly 1 changes the area; any other colour leaves
		// both its side and its colour unchanged.
		if(c.r == 0f)
		{
			toCheck.areaSide = PlayerSide.ALLIES;
			
			toCheck.gameObject.renderer.material.color = c;
		}
		else if(c.r == 1f)
		{
			toCheck.areaSide = PlayerSide.GERMAN;
			
			toCheck.gameObject.renderer.material.color = c;
		}

	}

	/// <summary>
	/// Reactivates every recorded deploy-area cube.
	/// </summary>
	public void LoadCells()
	{
		foreach(DeployArea cell in areaList)
		{
			cell.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Creates one deploy cube per point, all in the same colour, and so the same side.
	/// </summary>
	public void LoadCellList(List<MapPoint> aList, Color c)
	{
		foreach(MapPoint point in aList)
		{
			TurnOnCell(point,c);
		}
	}

	/// <summary>
	/// Same as the MapPoint overload, using each square's Position.
	/// </summary>
	public void LoadCellList(List<MapSquare> aList, Color c)
	{
		foreach(MapSquare point in aList)
		{
			TurnOnCell(point.Position,c);
		}
	}

	public void LoadDeployAreas(List<DeployArea> depList)
	{


	}
	public void SaveCells()
	{
		
	}
	
	/// <summary>
	/// Resets cellMap to zeros, sized from cubeGrid's two dimensions.
	/// </summary>
	public void DeleteCells()
	{
		cellMap = new int[cubeGrid.GetLength(0),cubeGrid.GetLength(1)];
	}

	/// <summary>
	/// Destroy removes the cubes at the end of the frame, but the list is cleared at once, so later
	/// lookups see no areas.
	/// </summary>
	public void TurnOffCells()
	{
		
		foreach(DeployArea d in areaList)
		{

			Destroy(d.gameObject);
		}
		areaList.Clear();
	}

	/// <summary>
	/// Applies tile i's texture, loaded from MapTextures/ by Name, to mapsArray[i], and passes its
	/// rotation value to the GridManager. Rotation r of 1 to 3 turns the renderer to 90*r degrees
	/// about y, with x fixed at 90 and z kept. Rotation 0, or any other value, leaves the
	/// renderer's current orientation.
	/// </summary>
	public void SetMapTiles(MapTile[]tiles)
	{
		for(int i=0; i<tiles.Length;i++)
		{
			print("LENGTH "+mapsArray.Length);
				print("SET MAP TILE "+i+" WITH "+tiles[i].Src);
				GridManager map = mapsArray[i].GetComponent<GridManager>();
				map.toRender.material.mainTexture = (Texture2D) Resources.Load("MapTextures/"+tiles[i].Name,typeof(Texture2D));
			map.SetRotationValue (tiles [i].Rotation);
				if(tiles[i].Rotation == 1)
				{
					map.toRender.transform.rotation = Quaternion.Euler(90,90f,map.toRender.transform.rotation.eulerAngles.z);
				}
				else if(tiles[i].Rotation == 2)
				{
					map.toRender.transform.rotation = Quaternion.Euler(90,180f,map.toRender.transform.rotation.eulerAngles.z);
				}
				else if(tiles[i].Rotation == 3)
				{
					map.toRender.transform.rotation = Quaternion.Euler(90,270f,map.toRender.transform.rotation.eulerAngles.z);
				}
		}
	}

	/// <summary>
	/// Preview for a building given only its footprint size. Size picks the prefab and offset: each
	/// extra column adds 0.07 in x, each extra row adds -0.07 in z, and y is lifted 0.05, so 3x2
	/// gives (0.14, 0.05, -0.07). Sizes not listed (such as 1x2) use prefab 0 and the previous
	/// offset. The first call creates and selects a new building with a fresh MapBuilding reference
	/// whose Src is the texture name; later calls only move and retint it.
	/// </summary>
	public void TurnOnBuilding(Vector2 size,int x, int y,string texture,bool rightPos)
	{
		print ("IN TURN ON BUILDING ===============================================================");
		int buildIndex=0;
		
		if(size.x == 1 && size.y == 1)
		{
			buildIndex=0;
			offsetTemp = new Vector3(0,0.05f,0);
		}
		else if(size.x == 2 && size.y == 1)
		{
			buildIndex=1;
			offsetTemp = new Vector3(0.07f,0.05f,0f);
		}
		else if(size.x == 2 && size.y == 2)
		{
			buildIndex=2;
			offsetTemp = new Vector3(0.07f,0.05f,-0.07f);
		}
		else if(size.x == 3 && size.y == 2)
		{
			buildIndex=3;
			offsetTemp = new Vector3(0.14f,0.05f,-0.07f);
		}
		else if(size.x == 2 && size.y == 3)
		{
			buildIndex=4;
			offsetTemp = new Vector3(0.07f,0.05f,-0.14f);
		}
		else if(size.x == 3 && size.y == 3)
		{
			buildIndex=5;
			offsetTemp = new Vector3(0.14f,0.05f,-0.14f);
		}
		
		// Resolves the micro point to its map square and uses that square's own micro position.
		MapSquare sq = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt( MapPoint.FromMicro(x,y));
		if(sq!=null)
		{
			currentXPos = sq.Position.Micro_x;
			currentYPos = sq.Position.Micro_y;
			print("MICRO POS "+currentXPos+"  "+currentYPos);
		}
		else
		{
			print ("SQUARE NOT FOUND");
		}
		
		Vector3 newPos = CalculateWorldPosition(currentXPos,currentYPos);

		if(tempBuilding==null)
		{
			print ("CREATE BRAND NEW 3D BUILDING !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
			tempBuilding = (GameObject)Instantiate(buildings[buildIndex],newPos,buildings[buildIndex].transform.rotation);
			tempBuilding.transform.parent = buildingsContainer;

			PositionableBuilding posBuilding = tempBuilding.GetComponent<PositionableBuilding>();
			posBuilding.OnSelected();
			posBuilding.SetName(texture);

			List<MapBuilding>catalogBuildingList = XmlGameEntity.GetAllFromRepository<MapBuilding>();
			MapBuilding b = new MapBuilding();
			b.Src = texture;

			posBuilding.SetBuildingReference(b);
			print ("CREATE NEW "+texture+" SIZE IS "+posBuilding.buildingReference.Width+" "+posBuilding.buildingReference.Height);

			tempBuilding.renderer.material.mainTexture = (Texture2D) Resources.Load("BuildingTextures/"+texture,typeof(Texture2D));
		}
		
		// Runs on every call, so repeated calls while the pointer moves drag the one held preview.
		tempBuilding.transform.position = newPos+ offsetTemp;
		
		if(rightPos)
		{
			tempBuilding.renderer.material.color = new Color(0.1f, 1.0f, 0.1f);
		}
		else
		{
			tempBuilding.renderer.material.color = new Color(1.0f, 0.1f, 0.1f);
		}
		
	}

	/// <summary>
	/// Same preview flow as the size overload, but the footprint comes from build's Width and
	/// Height, and build itself becomes the building reference.
	/// </summary>
	public void TurnOnBuilding(MapBuilding build,int x, int y,string texture,bool rightPos)
	{
		print ("IN TURN ON BUILDING ===============================================================");
		int buildIndex=0;
		
		if(build.Width == 1 && build.Height == 1)
		{
			buildIndex=0;
			offsetTemp = new Vector3(0,0.05f,0);
		}
		else if(build.Width == 2 && build.Height == 1)
		{
			buildIndex=1;
			offsetTemp = new Vector3(0.07f,0.05f,0f);
		}
		else if(build.Width == 2 && build.Height == 2)
		{
			buildIndex=2;
			offsetTemp = new Vector3(0.07f,0.05f,-0.07f);
		}
		else if(build.Width == 3 && build.Height == 2)
		{
			buildIndex=3;
			offsetTemp = new Vector3(0.14f,0.05f,-0.07f);
		}
		else if(build.Width == 2 && build.Height == 3)
		{
			buildIndex=4;
			offsetTemp = new Vector3(0.07f,0.05f,-0.14f);
		}
		else if(build.Width == 3 && build.Height == 3)
		{
			buildIndex=5;
			offsetTemp = new Vector3(0.14f,0.05f,-0.14f);
		}
		
		MapSquare sq = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt( MapPoint.FromMicro(x,y));
		if(sq!=null)
		{
			currentXPos = sq.Position.Micro_x;
			currentYPos = sq.Position.Micro_y;
			print("MICRO POS "+currentXPos+"  "+currentYPos);
		}
		else
		{
			print ("SQUARE NOT FOUND");
		}
		
		Vector3 newPos = CalculateWorldPosition(currentXPos,currentYPos);

		if(tempBuilding==null)
		{
			tempBuilding = (GameObject)Instantiate(buildings[buildIndex],newPos,buildings[buildIndex].transform.rotation);
			tempBuilding.transform.parent = buildingsContainer;
			tempBuilding.SendMessage("OnSelected");
			PositionableBuilding posB = tempBuilding.GetComponent<PositionableBuilding>();
			posB.SetName(build.Name);
			posB.SetBuildingReference(build);
			tempBuilding.renderer.material.mainTexture = (Texture2D) Resources.Load("BuildingTextures/"+texture,typeof(Texture2D));
		}
		
		tempBuilding.transform.position = newPos+ offsetTemp;
		
		if(rightPos)
		{
			tempBuilding.renderer.material.color = new Color(0.1f, 1.0f, 0.1f);
		}
		else
		{
			tempBuilding.renderer.material.color = new Color(1.0f, 0.1f, 0.1f);
		}
	}


	
	/// <summary>
	/// Starts the landing animation for the held building. It is first raised by a net 0.15, then
	/// bounced down by 0.2, so it ends 0.05 below where the preview sat. For example, a preview at
	/// y = 0.05 jumps to 0.2 and lands at 0. itemBusy stays true until PlayEffectBuilding runs.
	/// </summary>
	public void DropBuilding()
	{
		float liftAmount=0.2f;
		tempBuilding.GetComponent<PositionableBuilding>().itemBusy =true;
		tempBuilding.transform.position = new Vector3(tempBuilding.transform.position.x, tempBuilding.transform.position.y + liftAmount-0.05f,tempBuilding.transform.position.z);
		
		
		EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop,tempBuilding.transform.position);
		
		// After 0.75 s iTween calls PlayEffectBuilding on this GameObject, which reads
		// tempBuilding. The held building therefore has to stay assigned until then.
		iTween.MoveTo(tempBuilding,iTween.Hash("position",tempBuilding.transform.position+new Vector3(0,-liftAmount,0),"oncompletetarget"
		                                       ,gameObject,"easetype","easeOutBounce","oncomplete","PlayEffectBuilding","time",0.75f));
	}
	
	/// <summary>
	/// Places a building at once at grid marker [x, y], without a preview. The prefab comes from
	/// the unrotated size, and the offset comes from the rotated footprint, where rot 1 or 3 swaps
	/// width and height. For example, size (3,2) with rot 1 uses prefab 3 and footprint 2x3, giving
	/// offset (0.07, 0, -0.14). Rotation r of 1 to 3 sets y to 90*r degrees; rot 0 keeps the
	/// prefab's rotation.
	/// </summary>
	public void CreateBuilding(Vector2 size, int x, int y, string texture, int rot)
	{

		
		int buildIndex=0;
		int finalWidth =(int) size.x;
		int finalHeight = (int)size.y;
		// Quarter turns of 1 or 3 lay the building sideways, so its footprint on the grid swaps
		// axes.
		if(rot == 1 || rot == 3)
		{
			finalWidth =(int) size.y;
			finalHeight = (int)size.x;
		}

		if(size.x == 1 && size.y == 1)
		{
			
			buildIndex=0;
		}
		else if(size.x == 2 && size.y == 1)
		{
			buildIndex=1;
		}
		else if(size.x == 2 && size.y == 2)
		{
			buildIndex=2;
		}
		else if(size.x == 3 && size.y == 2)
		{
			buildIndex=3;
		}
		else if(size.x == 2 && size.y == 3)
		{
			buildIndex=4;
		}
		else if(size.x == 3 && size.y == 3)
		{
			buildIndex=5;
		}
		// Offsets here have no y lift, unlike the preview methods, because the building is placed
		// directly on the board.
		if(finalWidth == 1 && finalHeight == 1)
		{
			offsetTemp = new Vector3(0,0,0);
		}
		else if(finalWidth == 2 && finalHeight == 1)
		{
			
			offsetTemp = new Vector3(0.07f,0f,0f);
		}
		else if(finalWidth == 1 && finalHeight == 2)
		{
			offsetTemp = new Vector3(0,0f,-0.07f);
		}
		else if(finalWidth == 2 && finalHeight == 2)
		{
			
			offsetTemp = new Vector3(0.07f,0f,-0.07f);
		}
		else if(finalWidth == 3 && finalHeight == 2)
		{
	
			offsetTemp = new Vector3(0.14f,0f,-0.07f);
		}
		else if(finalWidth == 2 && finalHeight == 3)
		{
			offsetTemp = new Vector3(0.07f,0f,-0.14f);
		}
		else if(finalWidth == 3 && finalHeight == 3)
		{
			offsetTemp = new Vector3(0.14f,0f,-0.14f);
		}
		
		tempBuilding = (GameObject)Instantiate(buildings[buildIndex],cubeGrid[x,y].transform.position,buildings[buildIndex].transform.rotation);
		tempBuilding.transform.parent = buildingsContainer;
		
		// These messages reach every component on the new building that has a method with that
		// name.
		tempBuilding.SendMessage("SetName",texture);
		tempBuilding.SendMessage("SetSize",size);
		tempBuilding.SendMessage("SetRotation",rot);
		tempBuilding.SendMessage("SetWorldPos",new Vector2(x,y));
		
		tempBuilding.renderer.material.mainTexture = (Texture2D) Resources.Load("BuildingTextures/"+texture,typeof(Texture2D));
		
		tempBuilding.transform.position = cubeGrid[x,y].transform.position + offsetTemp;
		
		
		if(rot == 1)
		{
			tempBuilding.transform.rotation = Quaternion.Euler(tempBuilding.transform.rotation.eulerAngles.x,90f,tempBuilding.transform.rotation.eulerAngles.z);
		}
		else if(rot == 2)
		{
			tempBuilding.transform.rotation = Quaternion.Euler(tempBuilding.transform.rotation.eulerAngles.x,180f,tempBuilding.transform.rotation.eulerAngles.z);
		}
		else if(rot == 3)
		{
			tempBuilding.transform.rotation = Quaternion.Euler(tempBuilding.transform.rotation.eulerAngles.x,270f,tempBuilding.transform.rotation.eulerAngles.z);
		}
		// Clears the shared reference; a preview held before this call is no longer tracked.
		tempBuilding = null;
		
		
	}

	/// <summary>
	/// Places a loaded building at its saved micro position. Unlike the Vector2 overload, the
	/// prefab comes from the swapped (rotated) size and the offset from the unswapped Width and
	/// Height. Rotation maps to y angles as 1 → 270, 0 → 180 and 3 → 90; rotation 2 keeps the
	/// prefab's angle. Example: Width 2, Height 3, Rotation 1 gives size (3,2) → prefab 3, offset
	/// (0.07, 0, -0.14), y 270.
	/// </summary>
	public void CreateBuilding(MapBuilding buildToLoad)
	{
		int buildIndex=0;
		Vector2 size = new Vector2(buildToLoad.Width,buildToLoad.Height);
		int finalWidth = buildToLoad.Width;
		int finalHeight = buildToLoad.Height;
		
		if(buildToLoad.Rotation == 1 || buildToLoad.Rotation == 3)
		{
			size = new Vector2(buildToLoad.Height,buildToLoad.Width);
		}
		
		if(size.x == 1 && size.y == 1)
		{
			
			buildIndex=0;
		}
		else if(size.x == 2 && size.y == 1)
		{
			buildIndex=1;
		}
		else if(size.x == 2 && size.y == 2)
		{
			buildIndex=2;
		}
		else if(size.x == 3 && size.y == 2)
		{
			buildIndex=3;
		}
		else if(size.x == 2 && size.y == 3)
		{
			buildIndex=4;
		}
		else if(size.x == 3 && size.y == 3)
		{
			buildIndex=5;
		}
		if(finalWidth == 1 && finalHeight == 1)
		{
			offsetTemp = new Vector3(0,0,0);
		}
		else if(finalWidth == 2 && finalHeight == 1)
		{
			
			offsetTemp = new Vector3(0.07f,0f,0f);
		}
		else if(finalWidth == 1 && finalHeight == 2)
		{
			offsetTemp = new Vector3(0,0f,-0.07f);
		}
		else if(finalWidth == 2 && finalHeight == 2)
		{
			
			offsetTemp = new Vector3(0.07f,0f,-0.07f);
		}
		else if(finalWidth == 3 && finalHeight == 2)
		{
			
			offsetTemp = new Vector3(0.14f,0f,-0.07f);
		}
		else if(finalWidth == 2 && finalHeight == 3)
		{
			offsetTemp = new Vector3(0.07f,0f,-0.14f);
		}
		else if(finalWidth == 3 && finalHeight == 3)
		{
			offsetTemp = new Vector3(0.14f,0f,-0.14f);
		}

		MapPoint pos = buildToLoad.Position;
		Vector3 newPos = CalculateWorldPosition((int)pos.Micro_x,(int)pos.Micro_y);

		tempBuilding = (GameObject)Instantiate(buildings[buildIndex],newPos,buildings[buildIndex].transform.rotation);
		tempBuilding.transform.parent = buildingsContainer;

		PositionableBuilding posBuild = tempBuilding.GetComponent<PositionableBuilding>();
		// Links the view to the loaded MapBuilding so later drops can update that same object's
		// Position.
		posBuild.SetBuildingReference(buildToLoad);

		tempBuilding.transform.position = newPos + offsetTemp;
		
		tempBuilding.renderer.material.mainTexture = (Texture2D) Resources.Load("BuildingTextures/"+buildToLoad.Src,typeof(Texture2D));
		if(buildToLoad.Rotation == 1)
		{
			tempBuilding.transform.rotation = Quaternion.Euler(tempBuilding.transform.rotation.eulerAngles.x,270f,tempBuilding.transform.rotation.eulerAngles.z);
			
		}
		else if(buildToLoad.Rotation == 0)
		{
			tempBuilding.transform.rotation = Quaternion.Euler(tempBuilding.transform.rotation.eulerAngles.x,180f,tempBuilding.transform.rotation.eulerAngles.z);
			
		}
		else if(buildToLoad.Rotation == 3)
		{
			tempBuilding.transform.rotation = Quaternion.Euler(tempBuilding.transform.rotation.eulerAngles.x,90f,tempBuilding.transform.rotation.eulerAngles.z);
			
		}
		// Cleared so the next preview creates its own object instead of moving this one.
		tempBuilding = null;
		
		
	}


	/// <summary>
	/// Preview for a unit. Length 1, 1.5 or 2, compared exactly, picks prefab 0, 1 or 2; any other
	/// length keeps prefab 0 and the previous offset. On creation the unit's Direction is
	/// overwritten: ALLIES faces 0, and any other side faces 4 and has its model turned -180
	/// degrees. Later calls only move and tint.
	/// </summary>
	public void TurnOnUnit(Unit unRef, int x, int y, string texture, bool rightPos)
	{
		print("UNIT LENGTH IS "+unRef.Length+" OR "+unRef.Length);
		int buildIndex=0;

		if(unRef.Length == 1)
		{
			buildIndex=0;
			offsetTemp = new Vector3(0,0.05f,0);
		}
		else if(unRef.Length == 1.5f)
		{
			buildIndex=1;
			offsetTemp = new Vector3(0.023f,0.05f,0f);
		}
		else if(unRef.Length == 2)
		{
			buildIndex=2;
			offsetTemp = new Vector3(0,0.05f,0f);
		}
		print("GET MAP SQUARE AT "+x+"  "+y);
		MapSquare sq = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt( MapPoint.FromMicro(x,y));
		if(sq!=null)
		{
			currentXPos = sq.Position.Micro_x;
			currentYPos = sq.Position.Micro_y;
			print("MICRO POS "+currentXPos+"  "+currentYPos);
		}
		else
		{
			print ("SQUARE NOT FOUND");
		}
		
		Vector3 newPos = CalculateWorldPosition(currentXPos,currentYPos);
		if(tempUnit==null)
		{
			// Created only once per preview; later calls reuse tempUnit and the cached
			// posUnitTemp.
			tempUnit = (GameObject)Instantiate(units[buildIndex],newPos,units[buildIndex].transform.rotation);
			tempUnit.transform.parent = unitsContainer;
			posUnitTemp = tempUnit.GetComponent<PositionableUnit>();
			posUnitTemp.SetName(texture);
			posUnitTemp.SetUnitReference(unRef);
			posUnitTemp.OnSelected();
			if(unRef.PlayerSide == PlayerSide.ALLIES)
			{
				print("IN USA SET ROTATION");
				unRef.Direction = new Direction45(0);
			}
			else
			{
				print("IN GER SET ROTATION");
				unRef.Direction = new Direction45(4);
				tempUnit.transform.Rotate(0,-180,0);
			}
			// The texture path is built from the unit's nationality and its current side's editor
			// texture name.
			posUnitTemp.toRender.material.mainTexture = (Texture2D) Resources.Load("UnitTextures/"+unRef.Nationality+"/"+unRef.CurrentSide.Texture_Editor,typeof(Texture2D));
		}
		tempUnit.transform.position = newPos+ offsetTemp;
		
		if(rightPos)
		{
			posUnitTemp.toRender.material.color = new Color(0.1f, 1.0f, 0.1f);
		}
		else
		{
			posUnitTemp.toRender.material.color = new Color(1.0f, 0.1f, 0.1f);
		}
	}

	/// <summary>
	/// Same as TurnOnUnit, but keeps the unit's existing Direction and turns the model 45 degrees
	/// per direction step, so DirectionValue 2 gives 90 degrees.
	/// </summary>
	public void TurnOnUnitCustomRot(Unit unRef, int x, int y, string texture, bool rightPos)
	{
		print("UNIT LENGTH IS "+unRef.Length+" OR "+unRef.Length);
		int buildIndex=0;
		
		if(unRef.Length == 1)
		{
			buildIndex=0;
			offsetTemp = new Vector3(0,0.05f,0);
		}
		else if(unRef.Length == 1.5f)
		{
			buildIndex=1;
			offsetTemp = new Vector3(0.023f,0.05f,0f);
		}
		else if(unRef.Length == 2)
		{
			buildIndex=2;
			offsetTemp = new Vector3(0,0.05f,0f);
		}
		MapSquare sq = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt( MapPoint.FromMicro(x,y));
		if(sq!=null)
		{
			currentXPos = sq.Position.Micro_x;
			currentYPos = sq.Position.Micro_y;
			print("MICRO POS "+currentXPos+"  "+currentYPos);
		}
		else
		{
			print ("SQUARE NOT FOUND");
		}
		
		Vector3 newPos = CalculateWorldPosition(currentXPos,currentYPos);
		if(tempUnit==null)
		{
			tempUnit = (GameObject)Instantiate(units[buildIndex],newPos,units[buildIndex].transform.rotation);
			tempUnit.transform.parent = unitsContainer;
			posUnitTemp = tempUnit.GetComponent<PositionableUnit>();
			posUnitTemp.SetName(texture);
			posUnitTemp.SetUnitReference(unRef);
			posUnitTemp.OnSelected();
			tempUnit.transform.Rotate(0,(45*(int)unRef.Direction.DirectionValue),0);
			posUnitTemp.toRender.material.mainTexture = (Texture2D) Resources.Load("UnitTextures/"+unRef.Nationality+"/"+unRef.CurrentSide.Texture_Editor,typeof(Texture2D));
		}
		tempUnit.transform.position = newPos+ offsetTemp;
		
		if(rightPos)
		{
			posUnitTemp.toRender.material.color = new Color(0.1f, 1.0f, 0.1f);
		}
		else
		{
			posUnitTemp.toRender.material.color = new Color(1.0f, 0.1f, 0.1f);
		}
	}

	
	/// <summary>
	/// Starts the landing animation for the held unit. The unit is raised by a net 0.15, restored
	/// to white, marked busy, then bounced down to an absolute y of 0.01, the height CreateUnit
	/// uses. PlayEffectUnit runs when the bounce completes.
	/// </summary>
	public void DropUnit()
	{
		
		
		float liftAmount=0.2f;
		
		tempUnit.transform.position = new Vector3(tempUnit.transform.position.x, tempUnit.transform.position.y + liftAmount-0.05f,tempUnit.transform.position.z);
		PositionableUnit posUnit = tempUnit.GetComponent<PositionableUnit>();
		posUnit.itemBusy=true;
		posUnit.toRender.material.color = new Color(1.0f,1.0f,1.0f);
		EffectManagerEditor.instance.PlayEffect(EffectEnum.BuildingDrop,tempUnit.transform.position);
		
		iTween.MoveTo(tempUnit,iTween.Hash("position",new Vector3(tempUnit.transform.position.x,0.01f,tempUnit.transform.position.z),"oncompletetarget"
		                                   ,gameObject,"easetype","easeOutBounce","oncomplete","PlayEffectUnit","time",0.75f));
	}
	
	/// <summary>
	/// Places a loaded unit at once at its square's micro position, 0.01 above the board. The model
	/// is rotated 45 degrees per direction step, and the unit is linked to both its data reference
	/// and its GUI entry.
	/// </summary>
	public void CreateUnit(Unit unRef, SelectableUnit unGUIRef)
	{
		int buildIndex=0;

		if(unRef.Length == 1)
		{
			buildIndex=0;
			offsetTemp = new Vector3(0,0.01f,0);
		}
		else if(unRef.Length == 1.5f)
		{
			buildIndex=1;
			offsetTemp = new Vector3(0.023f,0.01f,0f);
		}
		else if(unRef.Length == 2)
		{
		
			buildIndex=2;
			offsetTemp = new Vector3(0,0.01f,0f);
		}
		int x = unRef.Square.Position.X;
		int y = unRef.Square.Position.Y;
		Vector3 newPos = CalculateWorldPosition((int)unRef.Square.Position.Micro_x,(int)unRef.Square.Position.Micro_y);

		GameObject obj = (GameObject)Instantiate(units[buildIndex],newPos,units[buildIndex].transform.rotation);
		obj.transform.parent = unitsContainer;
		
		obj.transform.Rotate(0,(45*(int)unRef.Direction.DirectionValue),0);
		
		PositionableUnit posUnit = obj.GetComponent<PositionableUnit>();
		posUnit.SetName(unRef.Src);
		posUnit.SetUnitReference(unRef);
		posUnit.SetUnitGUIReference(unGUIRef);
		
		posUnit.toRender.material.mainTexture = (Texture2D) Resources.Load("UnitTextures/"+unRef.Nationality+"/"+unRef.CurrentSide.Texture_Editor,typeof(Texture2D));
		
		obj.transform.position = newPos + offsetTemp;
	}

	/// <summary>
	/// For each unit, destroys the first child of unitsContainer whose PositionableUnit refers to
	/// it. Every child must carry a PositionableUnit. Units with no matching child are skipped, and
	/// the method returns true in every case.
	/// </summary>
	public bool DeleteUnitsFromMap(List<Unit> unitsToDelete)
	{


		foreach(Unit un in unitsToDelete)
		{
			print("DELETE UNIT "+un.Src+" =====================================================");
			foreach(Transform child in unitsContainer.transform)
			{
				PositionableUnit pos = child.GetComponent<PositionableUnit>();
				if(pos.unitReference == un)
				{
					Destroy(child.gameObject);

					// Stops after one match, so each unit in the list removes at most one view.
					break;
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Preview for an item, lifted 0.1. It follows the same create-once, then move-and-tint flow as
	/// the building and unit previews, with the texture loaded from itemTextures/.
	/// </summary>
	public void TurnOnObject(Item itemRef, int x, int y, string texture, bool rightPos)
	{
		
		offsetTemp = new Vector3(0,0.1f,0);
		MapSquare sq = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt( MapPoint.FromMicro(x,y));
		if(sq!=null)
		{
			currentXPos = sq.Position.Micro_x;
			currentYPos = sq.Position.Micro_y;
			print("MICRO POS "+currentXPos+"  "+currentYPos);
		}
		else
		{
			print ("SQUARE NOT FOUND");
		}
		
		Vector3 newPos = CalculateWorldPosition(currentXPos,currentYPos);
	

		if(tempObject==null)
		{
			tempObject = (GameObject)Instantiate(item,newPos,item.transform.rotation);
			tempObject.transform.parent = objectsContainer;
			tempObject.SendMessage("OnSelected");
			tempObject.SendMessage("SetName",texture);
			PositionableObject posObj = tempObject.GetComponent<PositionableObject>();
			posObj.itemReference = itemRef;
			
			tempObject.renderer.material.mainTexture = (Texture2D) Resources.Load("itemTextures/"+texture,typeof(Texture2D));
		}
		
		tempObject.transform.position = newPos+ offsetTemp;
		
		if(rightPos)
		{
			tempObject.renderer.material.color = new Color(0.1f, 1.0f, 0.1f);
		}
		else
		{
			tempObject.renderer.material.color = new Color(1.0f, 0.1f, 0.1f);
		}
	}
	
	/// <summary>
	/// Raises the held item by a net 0.15, restores it to white, then bounces it down to y = 0.035,
	/// the same height CreateObject uses. The result is that dropped and loaded items rest at the
	/// same level.
	/// </summary>
	public void DropObject()
	{
		
		
		float liftAmount=0.2f;
		tempObject.GetComponent<PositionableObject>().itemBusy =true;
		tempObject.transform.position = new Vector3(tempObject.transform.position.x, tempObject.transform.position.y + liftAmount-0.05f,tempObject.transform.position.z);
		tempObject.renderer.material.color = new Color(1.0f,1.0f,1.0f);
		
		iTween.MoveTo(tempObject,iTween.Hash("position",new Vector3(tempObject.transform.position.x,0.035f,tempObject.transform.position.z),"oncompletetarget"
		                                     ,gameObject,"easetype","easeOutBounce","oncomplete","PlayEffectObject","time",0.75f));
	}
	
	/// <summary>
	/// Places a loaded item at once at its square's micro position, 0.035 above the board.
	/// </summary>
	public void CreateObject(Item itRef)
	{
		
		
		offsetTemp = new Vector3(0,0.035f,0);
		Vector3 newPos = CalculateWorldPosition(itRef.Square.Position.Micro_x,itRef.Square.Position.Micro_y);
		GameObject obj = (GameObject)Instantiate(item,newPos,item.transform.rotation);
		obj.transform.parent = objectsContainer;
		
		
		PositionableObject posObj = obj.GetComponent<PositionableObject>();
		posObj.itemReference = itRef;
		posObj.SetName(itRef.Src);
		
		obj.renderer.material.mainTexture = (Texture2D) Resources.Load("itemTextures/"+itRef.Src,typeof(Texture2D));
		
		obj.transform.position = newPos + offsetTemp;
		
		
	}


	/// <summary>
	/// iTween completion callback from DropBuilding. It unlocks the building, asks the main camera
	/// to reset its zoom, and releases the held reference so the next preview creates a new
	/// building.
	/// </summary>
	public void PlayEffectBuilding()
	{
		print("BUILDING DROPPED");
		
		
		tempBuilding.GetComponent<PositionableBuilding>().itemBusy=false;
		Camera.main.SendMessage("ResetZoom");
		
		tempBuilding = null;
		
	}

	/// <summary>
	/// iTween completion callback from DropUnit. It snaps the unit to its reference's square
	/// position at y = 0.01, which discards the preview's x offset (for example 0.023 for length
	/// 1.5). It then unlocks the unit, resets the camera zoom and releases tempUnit.
	/// </summary>
	public void PlayEffectUnit()
	{
		print("BUILDING DROPPED");
		PositionableUnit posBuild =tempUnit.GetComponent<PositionableUnit>(); 
		// The unit's position is read from its data reference rather than its transform, so it
		// lands on the square that reference points to.
		MapSquare sq = ScenarioCreator.instance.editorScenario.GameState.GetMapSquareAt( MapPoint.FromMicro(posBuild.unitReference.GetPosition().Micro_x,posBuild.unitReference.GetPosition().Micro_y));
		if(sq!=null)
		{
			currentXPos = sq.Position.Micro_x;
			currentYPos = sq.Position.Micro_y;
			print("MICRO POS "+currentXPos+"  "+currentYPos);
		}
		else
		{
			print ("SQUARE NOT FOUND");
		}
		
		Vector3 newPos = CalculateWorldPosition(currentXPos,currentYPos);
		tempUnit.transform.position = new Vector3(newPos.x,0.01f,newPos.z);
		
		tempUnit.GetComponent<PositionableUnit>().itemBusy=false;
		Camera.main.SendMessage("ResetZoom");
		
		tempUnit = null;
		
	}

	/// <summary>
	/// iTween completion callback from DropObject: unlocks the item, resets the camera zoom and
	/// releases tempObject.
	/// </summary>
	public void PlayEffectObject()
	{
		print("BUILDING DROPPED");
		
		
		tempObject.GetComponent<PositionableObject>().itemBusy=false;
		Camera.main.SendMessage("ResetZoom");
		
		tempObject = null;
		
	}
	
	/// <summary>
	/// Commits or cancels the building preview. When accepted, it starts the drop, turns the
	/// building white and finds the first map square containing the micro point worldPos that is
	/// not itself part of a building. The reference's Position moves there only when it differs,
	/// followed by a check of unit positions, and that reference is returned. When rejected, or
	/// with nothing held, any preview is destroyed and null is returned.
	/// </summary>
	public MapBuilding TurnOffBuilding(bool rightPos, Vector2 worldPos)
	{

		MapBuilding build = null;
		if(rightPos && tempBuilding != null)
		{
			print("IN TURN OFF BUIILDING "+worldPos);
			// tempBuilding is left set here; PlayEffectBuilding releases it after the animation.
			DropBuilding();
			PositionableBuilding posBuild = tempBuilding.GetComponent<PositionableBuilding>();
			if(posBuild.buildingReference == null)
			{
				print("IS POS REF SETTED? ");
			}
			// DropBuilding does not change the colour, so the green tint is removed here.
			tempBuilding.renderer.material.color = new Color(1.0f, 1.0f, 1.0f);
			posBuild.OnDrop();
			MapPoint point = MapPoint.FromMicro((int)worldPos.x,(int)worldPos.y);
			// A matching square must exist, because its Position is read on the next line.
			MapSquare realPosSquare = ScenarioCreator.instance.editorScenario.GameState.Map.FindFirst<MapSquare>(s => !(s.Parent is MapBuilding) && s.Contains(point),true);
			
			if(posBuild.buildingReference.Position!=realPosSquare.Position)
			{
				posBuild.buildingReference.Position = realPosSquare.Position;
				posBuild.CheckUnitPosition();
			}

			build = posBuild.buildingReference;
			print ("NEW BUILD POS IS "+posBuild.buildingReference.Position.ToString());
			print ("NEW BUILD SIDE IS "+posBuild.buildingReference.Width+" "+posBuild.buildingReference.Height);
			
		}
		else
		{
			if(tempBuilding!=null)
			{
				Destroy(tempBuilding.gameObject);
				tempBuilding = null;
				
			}
		}
		
		return build;
	}
	
	/// <summary>
	/// Commits the unit preview at worldPos through drop, OnDrop and SetWorldPos, or destroys it
	/// when rejected. tempUnit is released only by PlayEffectUnit.
	/// </summary>
	public void TurnOffUnit(bool rightPos, Vector2 worldPos)
	{


		if(rightPos && tempUnit != null)
		{

			DropUnit();
			
			PositionableUnit posUnit = tempUnit.GetComponent<PositionableUnit>();

			posUnit.toRender.material.color = new Color(1.0f, 1.0f, 1.0f);
			posUnit.OnDrop();

			posUnit.SetWorldPos(worldPos);
			
		}
		else
		{
			if(tempUnit!=null)
			{
				Destroy(tempUnit.gameObject);
				
			}
		}

	}
	
	/// <summary>
	/// Commits the item preview at worldPos and returns its component, or destroys the preview and
	/// returns null when rejected or when nothing is held.
	/// </summary>
	public PositionableObject TurnOffObject(bool rightPos, Vector2 worldPos)
	{
		print("IN TURN OFF OBJECT");
		
		if(rightPos && tempObject != null)
		{
			DropObject();
			
			PositionableObject posObj = tempObject.GetComponent<PositionableObject>();
			tempObject.renderer.material.color = new Color(1.0f, 1.0f, 1.0f);
			posObj.OnDrop();

			posObj.SetWorldPos(worldPos);
			return posObj;
		}
		else
		{
			if(tempObject!=null)
			{
				Destroy(tempObject.gameObject);

			}
		}
		return null;
	}

	/// <summary>
	/// Limits of the last layout built; both are zero vectors before any layout has been built.
	/// </summary>
	public Vector2 GetXLimit()
	{
		return actualXLimit;
	}

	public Vector2 GetYLimit()
	{
		return actualYLimit;
	}

	/// <summary>
	/// Preview for a building that already has a rotation. The lifted offset comes from the
	/// unrotated Width and Height, and the prefab from the rotated footprint, where 1x2 shares
	/// prefab 1 with 2x1. The position uses the first non-building map square containing the micro
	/// point, but only when some entity exists there; otherwise the last currentXPos/currentYPos is
	/// reused. Rotation r of 1 to 3 is applied as 90*r degrees about y when the preview is created.
	/// </summary>
	public void TurnOnBuildingCustomRot(MapBuilding buildRef,int x, int y, bool rightPos)
	{
		int buildIndex=0;
		Vector3 rotationOffset = new Vector3(0,0,0);
		
		int finalW = buildRef.Width;
		int finalH = buildRef.Height;

		// Quarter turns of 1 or 3 swap the footprint used for choosing the prefab.
		if(buildRef.Rotation == 1 || buildRef.Rotation == 3)
		{
			finalW = buildRef.Height;
			finalH = buildRef.Width;
			print("INVERT SIZE KKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKKK");
		}
		
		if(buildRef.Width == 1 && buildRef.Height == 1)
		{
			offsetTemp = new Vector3(0,0.05f,0);
		}
		else if(buildRef.Width == 2 && buildRef.Height == 1)
		{
			
			offsetTemp = new Vector3(0.07f,0.05f,0f);
		}
		else if(buildRef.Width == 1 && buildRef.Height == 2)
		{
			
			offsetTemp = new Vector3(0,0.05f,-0.07f);
		}
		else if(buildRef.Width == 2 && buildRef.Height == 2)
		{
			
			offsetTemp = new Vector3(0.07f,0.05f,-0.07f);
		}
		else if(buildRef.Width == 3 && buildRef.Height == 2)
		{
			
			offsetTemp = new Vector3(0.14f,0.05f,-0.07f);
		}
		else if(buildRef.Width == 2 && buildRef.Height == 3)
		{
			
			offsetTemp = new Vector3(0.07f,0.05f,-0.14f);
		}
		else if(buildRef.Width == 3 && buildRef.Height == 3)
		{
			
			offsetTemp = new Vector3(0.14f,0.05f,-0.14f);
		}
		if(finalW == 1 && finalH == 1)
		{
			buildIndex=0;
		}
		else if(finalW == 2 && finalH == 1)
		{
			buildIndex=1;
		}
		else if(finalW == 1 && finalH == 2)
		{
			buildIndex=1;
		}
		else if(finalW == 2 && finalH == 2)
		{
			buildIndex=2;
		}
		else if(finalW == 3 && finalH == 2)
		{
			buildIndex=3;
		}
		else if(finalW == 2 && finalH == 3)
		{
			buildIndex=4;
		}
		else if(finalW == 3 && finalH == 3)
		{
			buildIndex=5;
		}
		MapEntity entity = ScenarioCreator.instance.editorScenario.GameState.Map.GetMapEntityAt( MapPoint.FromMicro(x,y));
		print ("GET ENTITY");
		if(entity!=null)
		{
			MapPoint point = MapPoint.FromMicro(x,y);
			// Replaces the entity found at the point with the first square containing it that does
			// not belong to a building.
			MapSquare realPosSquare = ScenarioCreator.instance.editorScenario.GameState.Map.FindFirst<MapSquare>(s => !(s.Parent is MapBuilding) && s.Contains(point),true);
			entity = realPosSquare;
			
			MapSquare square = null;
			// Only an entity tagged MAPSQUARE updates the position; any other tag keeps the
			// previous one.
			if(entity.XmlTag == "MAPSQUARE")
			{
				square= (MapSquare)entity;
			}

			if(square != null)
			{
				currentXPos = square.Position.Micro_x;
				currentYPos = square.Position.Micro_y;
				print("AREA IS "+square.TerrainType.ToString()+" MICRO POS "+currentXPos+"  "+currentYPos);
			}
		}else
		{
			print("ENTITY WAS NUlL");
		}
		
		Vector3 newPos = CalculateWorldPosition(currentXPos,currentYPos);
		if(tempBuilding == null)
		{
			
			Quaternion finalRot = Quaternion.Euler(0,0,0);
			if(buildRef.Rotation == 1)
			{
				finalRot = Quaternion.Euler(0,90f,0);
				if(buildRef.Width>buildRef.Height)
				{
					rotationOffset = new Vector3(7,0,0.7f);
					print("IN CHANGEEEE OOOOOOOOFESET");
				}
				else if(buildRef.Width<buildRef.Height)
				{
					rotationOffset = new Vector3(0.7f,0f,0.7f);
				}
			}
			else if(buildRef.Rotation == 2)
			{
				finalRot = Quaternion.Euler(0,180f,0);
			}
			else if(buildRef.Rotation == 3)
			{
				finalRot = Quaternion.Euler(0,270f,0);
				if(buildRef.Width>buildRef.Height)
				{
					rotationOffset = new Vector3(-0.7f,0f,-0.7f);
				}
				else if(buildRef.Width<buildRef.Height)
				{
					rotationOffset = new Vector3(-0.7f,0f,-0.7f);
				}
			}

			// Uses the computed rotation instead of the prefab's own rotation.
			tempBuilding = (GameObject)Instantiate(buildings[buildIndex],newPos,finalRot);
			PositionableBuilding posBuilding = tempBuilding.GetComponent<PositionableBuilding>();
			
			tempBuilding.transform.parent = buildingsContainer;
			posBuilding.OnSelected();
			posBuilding.SetName(buildRef.Name);
			// Size is stored unrotated, matching buildRef.
			posBuilding.SetSize(new Vector2(buildRef.Width,buildRef.Height));
			posBuilding.SetBuildingReference(buildRef);
			
			tempBuilding.renderer.material.mainTexture = (Texture2D) Resources.Load("BuildingTextures/"+buildRef.Src,typeof(Texture2D));
		}
		
		tempBuilding.transform.position = newPos+ offsetTemp;
		
		print("POS IS "+rightPos);
		
		if(rightPos)
		{
			tempBuilding.renderer.material.color = new Color(0.1f, 1.0f, 0.1f);
		}
		else
		{
			tempBuilding.renderer.material.color = new Color(1.0f, 0.1f, 0.1f);
		}
	}

	/// <summary>
	/// Toggling the container shows or hides every placed building at once.
	/// </summary>
	public void TurnAllBuildings(bool b)
	{
		buildingsContainer.gameObject.SetActive(b);
	}

	/// <summary>
	/// With b true, switches every placed building to a transparent shader at alpha 0.55 and
	/// disables its collider, so physics raycasts pass through it. With b false, restores the
	/// diffuse shader at full alpha and re-enables the collider. Each child needs a Renderer and a
	/// BoxCollider.
	/// </summary>
	public void MakeAllBuildingsTrasparent(bool b)
	{


		foreach(Transform child in buildingsContainer)
		{
			print("TURN BUILD OFF "+child.name);
			Renderer building = child.gameObject.GetComponent<Renderer>();
			BoxCollider boxCol = child.gameObject.GetComponent<BoxCollider>();
			if(b)
			{
				building.material.shader = Shader.Find("Transparent/Diffuse");
				building.material.color = new Color(building.material.color.r,building.material.color.g,building.material.color.b,0.55f);
				boxCol.enabled=false;
			}
			else
			{
				building.material.shader = Shader.Find("Diffuse");
				building.material.color = new Color(building.material.color.r,building.material.color.g,building.material.color.b,1f);
				boxCol.enabled=true;
			}
		}
	}

	/// <summary>
	/// Toggling the container shows or hides every placed unit at once.
	/// </summary>
	public void TurnAllUnits(bool b)
	{
		unitsContainer.gameObject.SetActive(b);
	}

	/// <summary>
	/// Same transparency switch as for buildings, applied to each unit's toRender renderer; each
	/// child needs a PositionableUnit and a BoxCollider.
	/// </summary>
	public void MakeAllUnitsTrasparent(bool b)
	{
		foreach(Transform child in unitsContainer)
		{
			Renderer building = child.gameObject.GetComponent<PositionableUnit>().toRender;
			BoxCollider boxCol = child.gameObject.GetComponent<BoxCollider>();
			if(b)
			{
				building.material.shader = Shader.Find("Transparent/Diffuse");
				building.material.color = new Color(building.material.color.r,building.material.color.g,building.material.color.b,0.55f);
				boxCol.enabled=false;
			}
			else
			{
				building.material.shader = Shader.Find("Diffuse");
				building.material.color = new Color(building.material.color.r,building.material.color.g,building.material.color.b,1f);
				boxCol.enabled=true;
			}
		}
	}

	/// <summary>
	/// Toggling the container shows or hides every placed item at once.
	/// </summary>
	public void TurnAllObjects(bool b)
	{
		objectsContainer.gameObject.SetActive(b);
	}
	
	/// <summary>
	/// Same transparency switch as for buildings, applied to each item's own Renderer and
	/// BoxCollider.
	/// </summary>
	public void MakeAllObjectsTrasparent(bool b)
	{
		foreach(Transform child in objectsContainer)
		{
			print("IN OBJ TRANSP "+child.name);
			Renderer building = child.gameObject.GetComponent<Renderer>();
			BoxCollider boxCol = child.gameObject.GetComponent<BoxCollider>();
			if(b)
			{
				building.material.shader = Shader.Find("Transparent/Diffuse");
				building.material.color = new Color(building.material.color.r,building.material.color.g,building.material.color.b,0.55f);
				boxCol.enabled=false;
			}
			else
			{
				building.material.shader = Shader.Find("Diffuse");
				building.material.color = new Color(building.material.color.r,building.material.color.g,building.material.color.b,1f);
				boxCol.enabled=true;
			}
		}
	}

	/// <summary>
	/// Maps a micro-square coordinate to world space: x grows and z shrinks by microSquareSize per
	/// step from firstMicroSquare, and y is always 0. Example: origin x=1, z=5, size 0.1, micro
	/// (3,4) gives (1.3, 0, 4.6).
	/// </summary>
	private Vector3 CalculateWorldPosition(int microX ,int microY)
	{

		Vector3 posToReturn = new Vector3();

		posToReturn.x = firstMicroSquare.position.x + ((float)microX * microSquareSize);
		posToReturn.z = firstMicroSquare.position.z - ((float)microY * microSquareSize);

		return posToReturn;

	}
}
