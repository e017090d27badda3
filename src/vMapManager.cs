/*
 * Builds the visible map from the game state's map tiles and converts between grid coordinates and
 * world positions. LoadScenarioMap_NEW clones the tile template once per MapTile, places each
 * clone on a 110-unit grid and attaches a vMapComponent. It records the tile at column 0, row 0,
 * derives the top-left and reference-center points from it, then surrounds the grid with border
 * planes. The position getters offset from firstCoordCenter in steps of AreaWidth, and the
 * hit-point lookups reverse this from firstCoordTopLeft, so both rely on the load having run
 * first. The remaining methods hide templates, average tile positions and toggle per-tile weather
 * children.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class vMapManager: MonoBehaviour {
	public GameObject goPREFAB_MAP;
	public GameObject goPREFAB_MAP_BACK;
	public GameObject PREFAB_TANK_1;
	public GameObject PREFAB_UNIT_1;
	public GameObject PREFAB_JEEP_1;
	public GameObject PREFAB_ITEM;
	public GameObject PREFAB_BUILDING;

	/// <summary>
	/// Top-left corner of the grid's first tile, 55 units left of and above its center. Hit-point
	/// to square conversion measures from here.
	/// </summary>
	private Vector3 firstCoordTopLeft = Vector3.zero;
	/// <summary>
	/// One AreaWidth inside the top-left corner on both axes. All world-position getters offset
	/// from here.
	/// </summary>
	private Vector3 firstCoordCenter = Vector3.zero;
	public GameState gs;
	private List<MapTile> lstMapTiles;
	public List<vMapComponent> lstMapComponent;
	public vMapComponent Tile00;

	/// <summary>
	/// World width of one square. Fourteen squares span a 110-unit tile (110 / 14 ≈ 7.857143), and
	/// seven of them make the 55-unit half tile used in the corner calculations.
	/// </summary>
	public float AreaWidth = 7.857143f;

	public Light UsefulSpotlight;

	// Use this for initialization
	void Start () {
		UsefulSpotlight.gameObject.SetActive (false);
	}

	public Vector3 GetFirstCoordinateTopLeft() {
		return firstCoordTopLeft;
	}

	public Vector3 GetFirstCoordinateCenter() {
		return firstCoordCenter;
	}

	/// <summary>
	/// Must run before any position or hit-point method, since those read gs and the reference
	/// points set here. A tile at column 0, row 0 must exist, because Tile00 feeds the reference
	/// calculations.
	/// </summary>
	public void LoadScenarioMap_NEW(GameState _gs) {
		this.gs = _gs;

		// The template is activated so its clones start active, and it is deactivated after the
		// loop so only the clones stay visible.
		goPREFAB_MAP.SetActive(true);

		lstMapTiles = gs.Map.FindAll<MapTile>(null, null, true);

		this.lstMapComponent = new List<vMapComponent>();

		foreach (MapTile mt in lstMapTiles) {
			int col=0, row=0;
			string sMapCategoryAndIndex = mt.Name; // ES: "B1"		[Category(B) Index(1)]	[Category(A) 00_00 -> Index(00)]
			eMapOrientation orientation = eMapOrientation.NORTH;
			// Rotation values 1, 2 and 3 map to EAST, SOUTH and WEST; any other value keeps NORTH.
			if (mt.Rotation == 1) orientation = eMapOrientation.EAST;
			else if (mt.Rotation == 2) orientation = eMapOrientation.SOUTH;
			else if (mt.Rotation == 3) orientation = eMapOrientation.WEST;

			GameObject go = (GameObject)GameObject.Instantiate(goPREFAB_MAP);
			// The material is loaded by tile name, e.g. a tile named B1 loads
			// GAME_MATERIALS/MapB1.
			string sTxtMatos = "Map" + sMapCategoryAndIndex;
			Material matMap = (Material)Resources.Load("GAME_MATERIALS/" + sTxtMatos, typeof(Material));
			go.renderer.material = matMap;

			// Assegna posizione
			col = mt.Position.X/7;
			row = mt.Position.Y/7;
			// Integer division by 7 turns Position into a tile column and row, e.g. Position (14,
			// 7) gives column 2, row 1.
			go.transform.position = GetMapPosition(col, row);

			// Init
			vMapComponent nMap = go.AddComponent<vMapComponent>();
			nMap.Setup(col, row, mt, orientation, sMapCategoryAndIndex);
			this.lstMapComponent.Add(nMap);

			// Assegno la Tile00
			if (col==0 && row==0) {
				// If several tiles land on column 0, row 0, the last one processed is kept.
				this.Tile00 = nMap;
			}

			go.isStatic = true;

		}

		goPREFAB_MAP.SetActive(false);


		// Calcolo il primo punto del mondo
		firstCoordTopLeft = CalcFirstWorldCoordinateTopLeft(Tile00);
		firstCoordCenter = CalcFirstWorldCoordinateCenter(Tile00);

		PrepareMabBorders(this.lstMapComponent);
	}

	/// <summary>
	/// Clones border planes around the outer edge of the tile grid, but only when the graphics
	/// level is above zero. The ten template planes are found by name in the scene and are hidden
	/// afterwards in every case. Each plane sits at the tile center plus 55 (half a tile) plus half
	/// the plane's own size; that size is localScale times 10, the width of Unity's default plane.
	/// </summary>
	private void PrepareMabBorders(List<vMapComponent> lstMapComponent) {
		GameObject go_border_sx = GameObject.Find("Plane_SX");
		GameObject go_border_dx = GameObject.Find("Plane_DX");
		GameObject go_border_su = GameObject.Find("Plane_SU");
		GameObject go_border_giu1 = GameObject.Find("Plane_GIU1");
		GameObject go_border_giu2 = GameObject.Find("Plane_GIU2");
		GameObject go_border_giu3 = GameObject.Find("Plane_GIU3");
		GameObject go_border_su_sx = GameObject.Find("Plane_SU_SX");
		GameObject go_border_su_dx = GameObject.Find("Plane_SU_DX");
		GameObject go_border_giu_sx = GameObject.Find("Plane_GIU_SX");
		GameObject go_border_giu_dx = GameObject.Find("Plane_GIU_DX");

		GameObject go2 = null;
		int max_col=0;
		int max_row=0;

		// Seed
		UnityEngine.Random.seed = (int)System.DateTime.Now.Ticks;

		// Solo sui grossi
		if (Settings.GET_GRAPHICS_LEVEL() > 0) {

			// Cerco la tile piu a DX e quella piu in giù
			foreach (vMapComponent map in lstMapComponent) {
				// The largest X and Y across all tiles mark the right and bottom edges; the left
				// and top edges are taken as 0.
				if (map.mt.X > max_col) max_col = map.mt.X;
				if (map.mt.Y > max_row) max_row = map.mt.Y;
			}

			foreach (vMapComponent map in lstMapComponent) {
				GameObject go = map.gameObject;
				Vector3 pos = go.transform.position;

				int col=0, row=0;
				MapTile mt = map.mt;
				col = mt.X;
				row = mt.Y;

				// Tile a SX
				if (col==0) {
					// Four planes are stacked downward along z from the tile's top edge, one plane
					// length apart, just outside its left edge.
					float sz = pos.z + 55 - go_border_sx.transform.localScale.z*10/2;
					float dx = pos.x - 55 - go_border_sx.transform.localScale.x*10/2;
					for (int i=0; i<4; i++) {
						float posy=0;
						if (i==3) posy = -0.1f;
						go2 = (GameObject)GameObject.Instantiate(go_border_sx);
						Vector3 vec = new Vector3(dx,posy,sz-i*go2.transform.localScale.z*10);
						vec.y = 0;
						go2.transform.position = vec;
						go2.isStatic = true;
					}
				}

				// Tile a DX
				if (col==max_col) {
					// Same four-plane column, mirrored to just outside the right edge.
					float sz = pos.z + 55 - go_border_dx.transform.localScale.z*10/2;
					float dx = pos.x + 55 + go_border_dx.transform.localScale.x*10/2;
					for (int i=0; i<4; i++) {
						float posy=0;
						if (i==3) posy = -0.1f;
						go2 = (GameObject)GameObject.Instantiate(go_border_dx);
						Vector3 vec = new Vector3(dx,posy,sz-i*go2.transform.localScale.z*10);
						vec.y = 0;
						go2.transform.position = vec;
						go2.isStatic = true;
					}
				}

				//Tile in SU
				if (row==0) {
					// Two planes are placed side by side along x from the tile's left edge, just
					// above its top edge.
					float dx = pos.x - 55 + go_border_su.transform.localScale.x*10/2;
					float sz = pos.z + 55 + go_border_su.transform.localScale.z*10/2;

					for (int i=0; i<2; i++) {
						float posy=0;
						if (i==1) posy = -0.1f;

						go2 = (GameObject)GameObject.Instantiate(go_border_su);
						Vector3 vec = new Vector3(dx + (i*go_border_su.transform.localScale.x*10),posy,sz);
						vec.y = 0;
						go2.transform.position = vec;
						go2.isStatic = true;
					}
				}

				//Tile in GIU
				if (row==max_row) {
					float dx = pos.x - 55 + go_border_su.transform.localScale.x*10/2;
					// The bottom row uses the top border's scale for placement and sits just below
					// the tile's bottom edge.
					float sz = pos.z - 55 -  go_border_su.transform.localScale.z*10/2;

					for (int i=0; i<2; i++) {
						float posy=0;
						if (i==1) posy = -0.1f;

						// Range(1, 11) yields 1 to 10, with the seed reset from the clock on each
						// call. Values 1–5 and 10 pick GIU1 (60%), 6–7 pick GIU2 (20%) and 8–9
						// pick GIU3 (20%).
						int rand = UnityEngine.Random.Range(1,10+1);
						if (rand <= 5) {
							go2 = (GameObject)GameObject.Instantiate(go_border_giu1);
						} else if (rand < 8) {
							go2 = (GameObject)GameObject.Instantiate(go_border_giu2);
						} else if (rand < 10) {
							go2 = (GameObject)GameObject.Instantiate(go_border_giu3);
						} else {
							go2 = (GameObject)GameObject.Instantiate(go_border_giu1);
						}
						Vector3 vec = new Vector3(dx + (i*go_border_su.transform.localScale.x*10),posy,sz);
						vec.y = 0;
						go2.transform.position = vec;
						go2.isStatic = true;
					}
				}

				// In SU a SX
				if (row == 0 && col==0) {
					// Each corner piece sits diagonally outside one of the grid's four corner
					// tiles, added only for the tile that matches that corner.
					float sz = pos.z + 55 + go_border_su_sx.transform.localScale.z*10/2;
					float dx = pos.x - 55 - go_border_su_sx.transform.localScale.x*10/2;
					float posy=0;
					go2 = (GameObject)GameObject.Instantiate(go_border_su_sx);
					Vector3 vec = new Vector3(dx,posy,sz);
					vec.y = 0;
					go2.transform.position = vec;
					go2.isStatic = true;
				}

				// In SU a DX
				if (row == 0 && col==max_col) {
					float sz = pos.z + 55 + go_border_su_dx.transform.localScale.z*10/2;
					float dx = pos.x + 55 + go_border_su_dx.transform.localScale.x*10/2;
					float posy=0;
					go2 = (GameObject)GameObject.Instantiate(go_border_su_dx);
					Vector3 vec = new Vector3(dx,posy,sz);
					vec.y = 0;
					go2.transform.position = vec;
					go2.isStatic = true;
				}

				// In GIU a SX
				if (row == max_row && col==0) {
					float sz = pos.z - 55 - go_border_giu_sx.transform.localScale.z*10/2;
					float dx = pos.x - 55 - go_border_giu_sx.transform.localScale.x*10/2;
					float posy=0;
					go2 = (GameObject)GameObject.Instantiate(go_border_giu_sx);
					Vector3 vec = new Vector3(dx,posy,sz);
					vec.y = 0;
					go2.transform.position = vec;
					go2.isStatic = true;
				}

				// In GIU a DX
				if (row == max_row && col==max_col) {
					float sz = pos.z - 55 - go_border_giu_dx.transform.localScale.z*10/2;
					float dx = pos.x + 55 + go_border_giu_dx.transform.localScale.x*10/2;
					float posy=0;
					go2 = (GameObject)GameObject.Instantiate(go_border_giu_dx);
					Vector3 vec = new Vector3(dx,posy,sz);
					vec.y = 0;
					go2.transform.position = vec;
					go2.isStatic = true;
				}

			}
		}

		// Templates are hidden whatever the graphics level, so only clones remain visible.
		go_border_dx.gameObject.SetActive(false);
		go_border_sx.gameObject.SetActive(false);
		go_border_su.gameObject.SetActive(false);
		go_border_giu1.gameObject.SetActive(false);
		go_border_giu2.gameObject.SetActive(false);
		go_border_giu3.gameObject.SetActive(false);
		go_border_su_sx.gameObject.SetActive(false);
		go_border_su_dx.gameObject.SetActive(false);
		go_border_giu_sx.gameObject.SetActive(false);
		go_border_giu_dx.gameObject.SetActive(false);
	}



	/// <summary>
	/// Offsets from the reference center, with columns going +x and rows going -z. E.g. micror 1,
	/// microc 2 gives center + (15.71, yy, -7.86), where yy depends on whether the unit is
	/// infantry.
	/// </summary>
	public Vector3 GetWorldPosition_Units(int micror, int microc, UnitType unitType) {

		// Posizione originale
		float yy=0;
		if (unitType == UnitType.INFANTRY) {
			yy = Settings.units_posy_inf;
		} else {
			yy = Settings.units_posy_tank;
		}
		Vector3 defaultPos = this.firstCoordCenter + new Vector3((this.AreaWidth * microc), yy, -(this.AreaWidth * micror)); 

		return defaultPos;
	}

	public Vector3 GetWorldPosition_Intersection(int micror, int microc) {

		// Posizione originale
		float yy=0;
		yy = Settings.units_posy_tank;
		// Same grid point as for units at tank height, then shifted one AreaWidth right and one
		// down, onto the point diagonal from it. That AreaWidth is read through the global
		// scenario's MapManager.
		Vector3 defaultPos = this.firstCoordCenter + new Vector3((this.AreaWidth * microc), yy, -(this.AreaWidth * micror)); 

		defaultPos.x = defaultPos.x + Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
		defaultPos.z = defaultPos.z - Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
		return defaultPos;
	}

	/// <summary>
	/// Parameters come in row-then-column order, and the height is 0.
	/// </summary>
	public Vector3 GetWorldPosition_Square(int microy, int microx) {
		// Posizione originale
		Vector3 vec = this.firstCoordCenter + new Vector3((this.AreaWidth * microx), 0, -(this.AreaWidth * microy)); 
		return vec;
	}

	/// <summary>
	/// Same as GetWorldPosition_Square but raised to y = 3.
	/// </summary>
	public Vector3 GetWorldPosition_Item(int microy, int microx) {
		// Posizione originale
		Vector3 vec = this.firstCoordCenter + new Vector3((this.AreaWidth * microx), 3, -(this.AreaWidth * microy)); 
		return vec;
	}

	/// <summary>
	/// Inverse of the getters, measured from the top-left corner. The offset is truncated toward
	/// zero and then the sign is dropped, so the row comes out positive even though z decreases.
	/// E.g. an offset of (20, 0, -10) gives column 2, row 1. Returns x = column, y = row.
	/// </summary>
	public Vector2 GetMapMicroCoordinatesByHitPoint(Vector3 hitpoint) {
		hitpoint = hitpoint - firstCoordTopLeft;
		int col = System.Math.Abs((int)(hitpoint.x / AreaWidth));
		int row = System.Math.Abs((int)(hitpoint.z / AreaWidth));

		Vector2 ret = new Vector2(col, row);
		return ret;
	}

	public MapSquare GetMapSquareByHitPoint(Vector3 hitpoint) {
		Vector2 p2 = GetMapMicroCoordinatesByHitPoint(hitpoint);

		// Column and row are passed as micro coordinates, and the square is looked up in the game
		// state stored by the load.
		MapPoint pt = MapPoint.FromMicro((int)p2.x, (int)p2.y);
		return gs.GetMapSquareAt(pt);
	}

	public MapEntity GetMapEntityByHitPoint(Vector3 hitpoint) {
		Vector2 p2 = GetMapMicroCoordinatesByHitPoint(hitpoint);

		MapPoint pt = MapPoint.FromMicro((int)p2.x, (int)p2.y);
		return gs.GetMapEntityAt(pt);
	}


	// Ritorna unita e quadrato
	public MapSquareContent GetMapSquareContentByHitPoint(Vector3 hitpoint) {
		MapSquare mSquare = GetMapSquareByHitPoint(hitpoint);
		// Searches both armies for a unit on the square just found.
		cGameUnit unit = Settings.GAMEWORLD.GAME_Scenario.GetUnitBySquareInBothArmies(mSquare, true);

		return new MapSquareContent() {
			Square = mSquare,
			Unit = unit
		};
	}

	private Vector3 CalcFirstWorldCoordinateTopLeft(vMapComponent tile0) {
		// Half a tile (7 × AreaWidth = 55) left of and up from Tile00's center is its top-left
		// corner.
		Vector3 fcoord = new Vector3(-(7*AreaWidth), 0, 7*AreaWidth);
		fcoord = fcoord + tile0.transform.position;

		// DEBUG: FRECCIA SU PRIMO BLOCCO
		GameObject go = GameObject.Find("Triangle");
		go.transform.position = fcoord;

		return fcoord;
	}

	private Vector3 CalcFirstWorldCoordinateCenter(vMapComponent tile0) {
		// 6 × AreaWidth ≈ 47.14, which lands one AreaWidth inside that corner on each axis.
		Vector3 fcoord = new Vector3(-(6*AreaWidth), 0, 6*AreaWidth);
		fcoord = fcoord + tile0.transform.position;
		return fcoord;
	}



	private Vector3 GetMapPosition(int col, int row) {
		// Tiles are 110 units apart, with columns along +x and rows along -z; e.g. column 2, row 1
		// gives (220, 0, -110).
		Vector3 vec = new Vector3(col*110, 0, -row*110);
		return vec;
	}


	/// <summary>
	/// Deactivates each template object so none shows in the scene.
	/// </summary>
	public void HIDE_PREFABS() {

		goPREFAB_MAP.SetActive(false);

		PREFAB_UNIT_1.SetActive(false);
		PREFAB_ITEM.SetActive(false);
		PREFAB_TANK_1.SetActive(false);
		PREFAB_JEEP_1.SetActive(false);
		PREFAB_BUILDING.SetActive(false);

	}


	/// <summary>
	/// Averages all tile positions. The divisor is the MapTile count, which equals the component
	/// count because the load adds one component per tile.
	/// </summary>
	public Vector3 GetWholeMapCenter() {
		Vector3 centro = Vector3.zero;
		int cnt = lstMapTiles.Count;

		foreach (vMapComponent map in lstMapComponent) {
			centro += map.transform.position;
		}
		centro.x = centro.x/cnt;
		centro.z = centro.z/cnt;
		centro.y = centro.y/cnt;

		return centro;
	}

	/// <summary>
	/// Toggles each tile's child named rain_square; the dust method does the same with dust_square.
	/// </summary>
	public void Effect_ActivateRain(bool activate) {
		foreach (vMapComponent map in this.lstMapComponent) {
			GameObject go = map.gameObject.transform.FindChild("rain_square").gameObject;
			if (go != null) {
				go.SetActive(activate);
			}
		}
	}
	public void Effect_ActivateDust(bool activate) {
		foreach (vMapComponent map in this.lstMapComponent) {
			GameObject go = map.gameObject.transform.FindChild("dust_square").gameObject;
			if (go != null) {
				go.SetActive(activate);
			}
		}
	}


}
