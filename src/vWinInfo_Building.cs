/*
 * Displays a details window for one map building. ShowBuilding stores the building, opens the
 * panel, fills the widgets through SetupBuilding, replays the scale tween and plays a select
 * sound. SetupBuilding loads the building image by the building's Name, sizes it by footprint
 * shape, and fills four trait rows covering defense bonus, damage state, doors and windows. Start
 * must run first, since it looks up every widget these calls use. Closing plays a sound, also
 * closes the vWinInfo_Unit_Square window and hides this window's buttons.
 */
using UnityEngine;

public class vWinInfo_Building : vNguiWindow
{
    public static string Name = "vWinInfo_Buildings";

    private Camera camera2D = null;
    private Camera camera3D = null;

    private UISprite sprBackArea = null;
    private UITexture texBuilding = null;


    private UILabel lblDescr = null;
    private UILabel lblDescr2 = null;

    private UISprite sprWTrait1 = null;
    private UITexture texWTrait2 = null;
    private UITexture texWTrait3 = null;
    private UITexture texWTrait4 = null;

    private UISprite btnClose = null;

    MapBuilding Building = null;

	// Use this for initialization
	void Start () 
    {
        Panel = transform.GetComponent<UIPanel>();
        camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
        camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();

        sprBackArea = getSprite("sprBackArea");
        texBuilding = getTexture("sprBuilding");
        sprWTrait1 = getSprite("sprWTrait1");
        texWTrait2 = getTexture("sprWTrait2");
        texWTrait3 = getTexture("sprWTrait3");
        texWTrait4 = getTexture("sprWTrait4");
        btnClose = getSprite("btnClose");
        lblDescr = getLabel("lblDescr");
        lblDescr2 = getLabel("lblDescr2");
        
        HideAllButtons();
	}
	
    public void ShowBuilding(MapBuilding b)
    {
        // A null building leaves the window as it is.
        if (b != null)
        {
            Building = b;

            Panel.enabled = true;
            ShowPanel(true,Panel);
            sprBackArea.gameObject.SetActive(true);
            SetupBuilding(b);
            
            TweenScale tween = base.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();

            Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.select_11.ToString(), 0.0f, audioSource);
        }
    }

    /// <summary>
    /// Clears the stored building without hiding anything.
    /// </summary>
    public void Reset()
    {
        Building = null;
    }

    private void SetupBuilding(MapBuilding b)
    {
        texBuilding.gameObject.SetActive(true);
        
        // get the texture of the building and show it
        texBuilding.mainTexture = (UnityEngine.Texture2D)Resources.Load("BuildingTextures/" + b.Name); 

        // set the width and height consistently with designed building
        if (b.Width == b.Height)
        {
            texBuilding.width = 280;
            texBuilding.height = 280;
        }
        else
        {
            texBuilding.width = 196;
            texBuilding.height = 280;
        }

        lblDescr.text = b.Name;
        lblDescr2.text = "Buildings can be used only by infantry";

        sprWTrait1.gameObject.SetActive(true);
        // Example: a DefenseBonus of 2 selects the sprite AREA_DEF2.
        sprWTrait1.spriteName = "AREA_DEF" + b.DefenseBonus.ToString();
        sprWTrait1.GetComponentInChildren<UILabel>().text = "[FF9900]Defensive bonus[-]: a bonus that applies to infantry units inside";

        string color = null;
        bool noDamage = false;

        string textTranslated = string.Empty;

        // A building whose current defense is below its full defense counts as damaged. Example:
        // DefenseValue 3 with ActualDefenseValue 1 selects BLD_RED_1, while 3 with 3 selects
        // BLD_3. Both texts insert ActualDefenseValue as the hit count.
        if (b.ActualDefenseValue < b.DefenseValue)
        {
            color = "BLD_RED_" + b.ActualDefenseValue.ToString();
            textTranslated = "[FF9900]Damage[-]: this bulding is damaged and can sustain {0} hits";
            textTranslated = LabelTranslator.Translate(textTranslated, b.ActualDefenseValue.ToString());
        }
        else
        {
            color = "BLD_" + b.DefenseValue.ToString();
            noDamage = true;
            textTranslated = "[FF9900]Damage[-]: this bulding has no damage and can sustain {0} hits";
            textTranslated = LabelTranslator.Translate(textTranslated, b.ActualDefenseValue.ToString());
        }

        // Loads a Sprite from GAME_TEXTURES/BUILDINGS and uses its underlying texture as the trait
        // image.
        texWTrait2.mainTexture = (Texture)Resources.Load<Sprite>("GAME_TEXTURES/BUILDINGS/" + color).texture;
        texWTrait2.GetComponentInChildren<UILabel>().text = textTranslated;

        texWTrait2.gameObject.SetActive(true);

        texWTrait3.GetComponentInChildren<UILabel>().text = "[FF9900]Doors[-]: unit can enter/leave buildings only through doors";
        texWTrait3.gameObject.SetActive(true);

        texWTrait4.GetComponentInChildren<UILabel>().text = "[FF9900]Windows[-]: units can fire from/to windows. Grenades can be launched inside only through windows/doors"; 
        texWTrait4.gameObject.SetActive(true);

    }

    public override void Button_Click()
    {
        GameObject go = UIButton.current.gameObject;

        if (go.gameObject.name == "btnClose")
        {
            Close();
        }
    }

    public void Close()
    {
        Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.putdown_woodlarge_01.ToString(), 0.0f, audioSource);
        // Closing this window also closes the unit square info window, which is looked up by name
        // through the windows manager.
        vWinInfo_Unit_Square win = (vWinInfo_Unit_Square)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinInfo_Unit_Square.Name);
        win.Close();
        HideAllButtons();
    }

    /// <summary>
    /// Returns the same string as Name, which differs from the class name by a trailing s.
    /// </summary>
    public override string GetType()
    {
        return "vWinInfo_Buildings";
    }
}
