/*
 * Builds a preview of a Map under this object: one tile per MapTile, one scaled and rotated block
 * per top-level MapBuilding, and two deploy-zone sprites sized from the map width. Assigning Map
 * runs LoadScenario, which caches the sprite and label lookups and must run before ShowBuildings
 * or ShowDeployZones. ShowBuildings tweens the buildings into view and grows the deploy zones
 * once. iTween's completion callback clears isAnimatingBuildings, which HideBuildings checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPreviewer : MonoBehaviour
{
	public string ScenarioString;

    private Map map;
    public Map Map
    {
        get
        {
            return map;
        }
        // Each assignment instantiates a new set of tiles and buildings and replaces the Tiles and
        // Buildings lists.
        set
        {
            LoadScenario(value);
        }
    }

    public GameObject tilePrefab;
    public GameObject buildingPrefab;

	/// <summary>
	/// One entry per side, found under MainPanel as sprDeploy0/sprDeploy1 and
	/// lblDeploy0/lblDeploy1.
	/// </summary>
	private UISprite[] sprDeploy;
	private UILabel[] lblDeploy;

	/// <summary>
	/// One-shot flag that ShowDeployZones clears on first use.
	/// </summary>
	public bool MustShowDeployZones = true;

    public List<GameObject> Tiles { get; private set; }
    public List<GameObject> Buildings { get; private set; }

	private float time; 
	private Vector3 startpos;
	/// <summary>
	/// True from ShowBuildings until a building tween completes.
	/// </summary>
	private bool isAnimatingBuildings;
	
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void LoadScenario(Map map)
	{
		sprDeploy = new UISprite[2];
		lblDeploy = new UILabel[2];
		for (int i=0 ;i<2 ; i++) {
			sprDeploy[i]=transform.Find("MainPanel").transform.Find("sprDeploy"+i).GetComponent<UISprite>();
			lblDeploy[i]=transform.Find("MainPanel").transform.Find("lblDeploy"+i).GetComponent<UILabel>();
		}

        this.map = map;

        List<MapTile> mapTiles = map.FindAll<MapTile>();

        Tiles = new List<GameObject>();
        
        foreach (MapTile mapTile in mapTiles) 
		{
            GameObject theTile = Instantiate(tilePrefab) as GameObject;

			theTile.transform.parent = gameObject.transform;
			theTile.transform.localRotation = new Quaternion();
			// Turns the tile 180° about Y, then Rotation quarter turns about Z; Rotation 3 gives
			// 270°.
			theTile.transform.Rotate(new Vector3(0, 180, mapTile.Rotation * 90));
            theTile.name = "Tile_" + mapTile.Position;
			theTile.GetComponent<Renderer>().material = Resources.Load<Material>("GAME_MATERIALS/Map" + mapTile.Name);

            // Y is negated, so a larger Micro_y places the tile lower.
            theTile.transform.localPosition = new Vector3(
				mapTile.Position.Micro_x, 
				-mapTile.Position.Micro_y, 
				0);

			Tiles.Add(theTile);
        }

        // get all the buildings owned by the Map
        List<MapBuilding> mapBuildings = 
            map.FindAll<MapBuilding>(x => x.Parent is Map);

        Buildings = new List<GameObject>();
        
        // Indexed by Rotation, which must be 0..3.
        Vector3[] buildingRotations = new Vector3[] 
        {
           new Vector3(90, 0, 0),
           new Vector3(0, -90, -90),
           new Vector3(-90, 180, 0),
           new Vector3(0, 90, 90)
        };

        // create a list of mapBuildings
        foreach (MapBuilding mapBuilding in mapBuildings) 
		{
            GameObject building = Instantiate(buildingPrefab) as GameObject;
            building.transform.parent = gameObject.transform;
            int x = mapBuilding.Width;
            int y = mapBuilding.Height;

            // Buildings start at z -55; ShowBuildings later moves them to z -0.7.
            building.transform.localPosition = 
                new Vector3(
                    mapBuilding.Position.Micro_x - 7 + x - 0.25f, 
                    -mapBuilding.Position.Micro_y + 7 - y, 
                    -55);

            building.transform.localRotation = 
                Quaternion.Euler(buildingRotations[mapBuilding.Rotation]);

            building.name = "Building_" + mapBuilding.Position;

            // Odd rotations swap width and height, so a 3x2 building at Rotation 1 is scaled 2
            // units on X and 3 units on Z.
            building.transform.localScale = 
                new Vector3(0.1350634f * (mapBuilding.Rotation % 2 == 0
                                          ? mapBuilding.Width 
                                          : mapBuilding.Height) * 1f, 
							0.5f,
							0.1350634f * (mapBuilding.Rotation % 2 == 0
							              ? mapBuilding.Height 
							              : mapBuilding.Width) * 1f);

			building.GetComponent<Renderer>().material = (Material)Resources.Load("GAME_MATERIALS/" + mapBuilding.Texture);

            Buildings.Add(building);
        }


        // set the size and height of the red squares
        for (int i=0; i<2; i++)
		{
			// Uses integer division: map width 14 gives -2 + 232 - 4 = 226. Height 0 keeps the
			// zones hidden until ShowDeployZones runs.
			sprDeploy[i].width= -2 + 116*map.Width/7 - 4*(map.Width/7 -1);
			sprDeploy[i].height=0;
		}
    }


	public void ShowBuildings()
	{
		isAnimatingBuildings = true;
		
		ShowDeployZones();
		foreach (GameObject bld in Buildings)
		{
			iTween.MoveTo(bld, iTween.Hash("isLocal"
			                               , true
			                               , "z"
			                               , -0.7F
			                               , "time"
			                               , 1
			                               , "easetype"
			                               , "easeOutQuint"
			                               , "oncomplete"
			                               , "StopAnimatingBuildings"
			                               , "oncompletetarget"
			                               , gameObject));
		}
	}
	
	public void ShowDeployZones()
	{
		if (MustShowDeployZones && map.DeployRows != null)
		{
			MustShowDeployZones = false;
			for (int i=0; i<2; i++)
			{
				TweenHeight th = sprDeploy[i].GetComponent<TweenHeight>();
				// Target height is 4 plus 16 per deploy row, so 2 rows give 36.
				th.to = 4 + (int)(16f * map.DeployRows[i]);
				th.enabled = true;
				
				sprDeploy[i].GetComponent<TweenAlpha>().enabled = true; // spr flashing enabled
				lblDeploy [i].GetComponent<TweenAlpha> ().enabled = true;
			}
		}
	}
	
	/// <summary>
	/// Called through iTween's oncomplete on this object; the first building tween to finish clears
	/// the flag.
	/// </summary>
	public void StopAnimatingBuildings()
	{
		isAnimatingBuildings = false;
	}

	public void HideBuildings()
	{
		// Only deactivates buildings while they are still animating.
		if (isAnimatingBuildings)
		{
			foreach (GameObject bld in Buildings)
			{
				bld.SetActive(false);
			}
		}
	}

}
