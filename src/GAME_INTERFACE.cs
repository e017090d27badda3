/*
 * Scene hub for the game area. Awake runs first and finds the cameras, token manager, input
 * component, light and prefab objects, builds the info managers and registers itself in Settings.
 * Start then caches the screen size into static settings and finds the zoom-out cubes and
 * end-mission banners. Between OnEnable and OnDisable every input event is forwarded to the
 * current state of the game-state machine. The remaining methods move the camera rig (the main
 * camera's parent), by touch drag or fixed tile steps, keep it near the map, and play the
 * end-mission banner sequence before handing control to the end-scenario state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GAME_INTERFACE : MonoBehaviour
{
    /// <summary>
    /// Both info managers are built in Awake with this instance and resolve their atlases by name
    /// from SpriteInfoAtlases.
    /// </summary>
    [HideInInspector] public SpriteInfoTypeManager InfoTypeManager;
    [HideInInspector] public EventsInfoManager EventsInfoManager;
    /// <summary>
    /// Must hold at least one atlas, or Awake throws. Lookups compare names case-insensitively.
    /// </summary>
    public UIAtlas[] SpriteInfoAtlases;
    [HideInInspector]
    public vNguiWindowsManager NguiWindowsManager;
    [HideInInspector] public GAME_WORLD game_world;
    [HideInInspector]
    public Light DirectionalLight;
    [HideInInspector]
    public vWeather Weather;
    public Sprite[] goTexture_Numbers;
    public Sprite[] goTexture_Names;
    /// <summary>
    /// Whatever is assigned here is replaced in Awake by the scene object of the same name, which
    /// is then hidden.
    /// </summary>
    public GameObject MGcartridge_LV;
    public GameObject MGcartridge_MG;
    public GameObject MGcartridge_RI;
    public GameObject SmokeGrenade;
    public GameObject SmokeGrenadeSmall;

    /// <summary>
    /// Input handlers below forward to this machine's CurrentState, so it must be set before
    /// OnEnable subscribes them.
    /// </summary>
    [NonSerialized]
    public fsmGameStateBasic_GameArea GameStateBasic;    
    [HideInInspector]
    public Camera mainCamera3D;
    [HideInInspector]
    public Camera nguiCamera2D;
    [HideInInspector]
    public Camera diceCamera3D;
    [HideInInspector]
    public Vector2 ScreenSize;
    [HideInInspector]
    public cCamera cameraScript;
    [HideInInspector]
    public cInput MyInput;
    [HideInInspector]
    public cGameTokensMananger TokenManager;
    [HideInInspector]
    public vEffectsManager EffectsManager;

    /// <summary>
    /// Start appends the four scene cubes named CUBE_ONLY_FOR_ZOOMOUT1 to 4 and hides them.
    /// </summary>
    public List<GameObject> cubes_for_zoomout;
    public GameObject cube_for_enemylabel;  //cubo per con informazioni del nemico

    public cSelectableObject DraggingObject;

    /// <summary>
    /// Scratch values rewritten on every touch-drag call and not read elsewhere.
    /// </summary>
    private float sensitivity;
    private float cameraHeight;

    /// <summary>
    /// Found in Start while still active, then deactivated until EndMissionAnimation shows them.
    /// em_c and em_d are their EffectManagers.
    /// </summary>
    private GameObject goTextEffect_END_MISSION_FIR;
    private GameObject goTextEffect_END_MISSION_SEC;
    private EffectManager em_c;
    private EffectManager em_d;
    #region system
    /// <summary>
    /// Reseeds Unity's random generator from the clock; the cast of the 64-bit tick count keeps
    /// only its low 32 bits. Unity runs Awake before OnEnable, which relies on MyInput being set
    /// here.
    /// </summary>
    protected virtual void Awake()
    {
        //se non resetto il seed in questo punto ogni volta me lo carica come a prima.
        UnityEngine.Random.seed = (int)DateTime.Now.Ticks;
        //MEMBER VARIABLES...  

        mainCamera3D = (Camera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(Camera));
        nguiCamera2D = (Camera)GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent(typeof(Camera));
        diceCamera3D = (Camera)GameObject.FindGameObjectWithTag("CAMERADICE").GetComponent(typeof(Camera));
        // If the object exists but lacks the component, the null check below throws.
        TokenManager = (cGameTokensMananger)GameObject.Find("GO_TOKENMANAGER").GetComponent(typeof(cGameTokensMananger));
        if (TokenManager == null)
        {
            throw new Exception("GUITOKENMANAGER IS NULL");
        }

        MyInput = (cInput)transform.GetComponent(typeof(cInput));
        if (MyInput == null)
        {
            throw new Exception("MyInput3Base is NULL!");
        }

        // Checked before the info managers below are built, since both search this array.
        if (SpriteInfoAtlases == null || SpriteInfoAtlases.Length == 0)
        {
            throw new Exception("SpriteInfoAtlases is null or empty");
        }

        //se il prefab è stato istanziato dalla scena, posso salvare il riferimento al componente gameworld. - Altrimenti BOOOM!
        game_world = GetComponent<GAME_WORLD>();

        SetupObjectPools();
        //creo le istanze dei manager della GUI e dei singletons references
        Settings.GLOBAL_CIM_GameArea = this;
        // The instance is stored in Settings just above, so it is reachable globally by the time
        // the managers and the state machine are created.
        InfoTypeManager = new SpriteInfoTypeManager(this);
        EventsInfoManager = new EventsInfoManager(this);
        GameStateBasic = (fsmGameStateBasic_GameArea)GetComponent(typeof(fsmGameStateBasic_GameArea));
        // Gives the state machine a back reference to this hub.
        GameStateBasic.CIM = this;
        EffectsManager = GetComponent<vEffectsManager>();
        // Needs a parent transform carrying vNguiWindowsManager.
        NguiWindowsManager = transform.parent.transform.GetComponent<vNguiWindowsManager>();
        cameraScript = mainCamera3D.GetComponent<cCamera>();

        DirectionalLight = GameObject.Find("Directional light").GetComponent<Light>();
        Weather = new vWeather();
        
        // GameObject.Find returns only active objects, so these must start active in the scene.
        // Once deactivated here, a later Find by name would not locate them.
        MGcartridge_LV = GameObject.Find("MGcartridge_LV");
        MGcartridge_LV.SetActive(false);

        MGcartridge_MG = GameObject.Find("MGcartridge_MG");
        MGcartridge_MG.SetActive(false);

        MGcartridge_RI = GameObject.Find("MGcartridge_RI");
        MGcartridge_RI.SetActive(false);

        SmokeGrenade = GameObject.Find("SmokeGrenade");
        SmokeGrenade.gameObject.SetActive(false);

        SmokeGrenadeSmall = GameObject.Find("SmokeGrenadeSmall");
        SmokeGrenadeSmall.gameObject.SetActive(false);
    } 

    protected virtual void Start()
    {
        ScreenSize.x = Screen.width;
        ScreenSize.y = Screen.height;

        Utilities.ScreenSize = ScreenSize;
        Settings.ScreenWidth = (int)ScreenSize.x;
        Settings.ScreenHeight = (int)ScreenSize.y;
        // Integer halves. A width of 1366 gives 683, and an odd width of 1079 gives 539.
        Settings.ScreenWidthHalf = Settings.ScreenWidth / 2;
        Settings.ScreenHeightHalf = Settings.ScreenHeight / 2;
        Screen.showCursor = true;

        //we reference the ResourceLoader after the Awake and within the start because its awake is not guaranteed to happen before
        Utilities.ResourceLoader = new cResourceLoader();
        Application.targetFrameRate = Settings.targetFrameRate;
        Settings.DebugLog("STARTED");


        // i runs from 1 to 4. Every found cube must exist, because ShowCubesForZoomout calls
        // SetActive on each entry.
        for (int i=1; i<=4; i++)
        {
            cubes_for_zoomout.Add(GameObject.Find("CUBE_ONLY_FOR_ZOOMOUT" + i));
        }
        ShowCubesForZoomout(false);

        cube_for_enemylabel = GameObject.Find("CUBE_ONLY_FOR_ENEMYLABEL");


        // The EffectManager is cached before deactivation so the banner can be replayed later
        // without searching again.
        goTextEffect_END_MISSION_FIR = GameObject.Find("Epicx10_ENDMISSION_FIR");
        em_c = goTextEffect_END_MISSION_FIR.GetComponent<EffectManager>();
        goTextEffect_END_MISSION_FIR.SetActive(false);

        goTextEffect_END_MISSION_SEC = GameObject.Find("Epicx10_ENDMISSION_SEC");
        em_d = goTextEffect_END_MISSION_SEC.GetComponent<EffectManager>();
        goTextEffect_END_MISSION_SEC.SetActive(false);
    }

    /// <summary>
    /// The state passed in must be a BasicGameStateEndScenario, because EndMissionActions casts it.
    /// </summary>
    public void EndMissionAnimation(FSMState state)
    {
        StartCoroutine(routine_EndMissionAnimation(state));
    }

    /// <summary>
    /// Timeline with baseDelay 2: the camera heads to the map center at once, the first banner
    /// appears at 0.25 s and the second at 1.25 s. Both start fading at about 2.56 s, when the
    /// level change is also requested. Both are hidden at about 3.89 s, followed by a final 2 s
    /// wait.
    /// </summary>
    private IEnumerator routine_EndMissionAnimation(FSMState state)
    {
        float baseDelay = Settings.GAME_SETTINGS_BASEDELAYFORNEWTURNANIMATION;

        AnimateTextTransparent script1 = goTextEffect_END_MISSION_FIR.GetComponent<AnimateTextTransparent>();
        AnimateTextTransparent script2 = goTextEffect_END_MISSION_SEC.GetComponent<AnimateTextTransparent>();

        //prima di mostrare il banner deve centrare la vista sulla mappa
        Vector3 mapCenter = game_world.GAME_Scenario.MapManager.GetWholeMapCenter();
        cameraScript.scriptCamTest.GotoTarget(mapCenter, .5f);

        yield return new WaitForSeconds(0.25f);
        goTextEffect_END_MISSION_FIR.SetActive(true);
        script1.ResetColor();
        em_c.ResetAnimation();
        em_c.PlayAnimation(0);

        yield return new WaitForSeconds(baseDelay / 2f);

        goTextEffect_END_MISSION_SEC.SetActive(true);
        script2.ResetColor();
        em_d.ResetAnimation();
        em_d.PlayAnimation(0);

        yield return new WaitForSeconds(0.4f);



        yield return new WaitForSeconds(baseDelay / 2.2f);
        script1.startFade();
        script2.startFade();


        // Runs mid-sequence, after the fades start and before the banners are hidden.
        EndMissionActions(state);

        yield return new WaitForSeconds(baseDelay / 1.5f);

        script1.endFade();
        script2.endFade();
        goTextEffect_END_MISSION_FIR.SetActive(false);
        goTextEffect_END_MISSION_SEC.SetActive(false);

        yield return new WaitForSeconds(baseDelay);
    }

    private void EndMissionActions(FSMState state)
    {
        // Throws InvalidCastException for any other state type.
        BasicGameStateEndScenario currentState = (BasicGameStateEndScenario)state;

        currentState.GoToLevel();
    }
    #endregion

    #region base methods
    // Public  methods 
    public UIAtlas getAtlas(string name)
    {

        // Case-insensitive name match. The first matching atlas wins, and null is returned when
        // none matches.
        foreach (UIAtlas a in SpriteInfoAtlases)
        {
            if (a.name.ToUpper() == name.ToUpper()) return a;
        }
        return null;
    }

    public void ShowCubesForZoomout(bool show)
    {
        foreach(GameObject cube in cubes_for_zoomout)
        {
            cube.SetActive(show);
        }
    }


    /// <summary>
    /// Returns a fixed label string. Subclasses may override it.
    /// </summary>
    public virtual String GetType()
    {
        return "cInterfaceManager";
    }

    /// <summary>
    /// Pairs one-to-one with OnDisable. Each handler passes its arguments unchanged to the matching
    /// Event_ method of the current state.
    /// </summary>
    protected void OnEnable()
    {   
        MyInput.Event_SwipeStart += new cInput.EVENT_SwipeStart(MyInput2Base_Event_DragStart);
        MyInput.Event_SwipeEnd += new cInput.EVENT_SwipeEnd(MyInput2Base_Event_DragEnd);
        MyInput.Event_Swipe += new cInput.EVENT_Swipe(MyInput2Base_Event_Drag);
        MyInput.Event_TouchStart += new cInput.EVENT_TouchStart(MyInput2Base_Event_TouchStart);
        MyInput.Event_TouchDown += new cInput.EVENT_TouchDown(MyInput3Base_Event_TouchDown);
        MyInput.Event_TouchUp += new cInput.EVENT_TouchUp(MyInput3Base_Event_TouchUp);
        MyInput.Event_SimpleTap += new cInput.EVENT_SimpleTap(MyInput2Base_Event_SimpleTap);
        MyInput.Event_SwipeStart2Fingers += new cInput.EVENT_SwipeStart2Fingers(MyInput2Base_Event_SwipeStart2Fingers);
        MyInput.Event_Swipe2Fingers += new cInput.EVENT_Swipe2Fingers(MyInput2Base_Event_Swipe2Fingers);
        MyInput.Event_SwipeEnd2Fingers += new cInput.EVENT_SwipeEnd2Fingers(MyInput2Base_Event_SwipeEnd2Fingers);
        MyInput.Event_Cancel2Fingers += new cInput.EVENT_Cancel2Fingers(MyInput2Base_Event_Cancel2Fingers);
        MyInput.Event_DoubleTap += new cInput.EVENT_DoubleTap(MyInput2Base_Event_DoubleTap);
        MyInput.Event_RMB += new cInput.EVENT_RightMouseClick(MyInput2Base_Event_RMB);
        MyInput.Event_LMB += new cInput.EVENT_LeftMouseClick(MyInput2Base_Event_LMB);
    }    

    protected void OnDisable()
    {
        // Removing a fresh delegate works because delegate equality compares target and method, so
        // the instances added in OnEnable are removed.
        MyInput.Event_SwipeStart -= new cInput.EVENT_SwipeStart(MyInput2Base_Event_DragStart);
        MyInput.Event_SwipeEnd -= new cInput.EVENT_SwipeEnd(MyInput2Base_Event_DragEnd);
        MyInput.Event_Swipe -= new cInput.EVENT_Swipe(MyInput2Base_Event_Drag);
        MyInput.Event_TouchStart -= new cInput.EVENT_TouchStart(MyInput2Base_Event_TouchStart);
        MyInput.Event_TouchDown -= new cInput.EVENT_TouchDown(MyInput3Base_Event_TouchDown);
        MyInput.Event_TouchUp -= new cInput.EVENT_TouchUp(MyInput3Base_Event_TouchUp);
        MyInput.Event_SimpleTap -= new cInput.EVENT_SimpleTap(MyInput2Base_Event_SimpleTap);
        MyInput.Event_SwipeStart2Fingers -= new cInput.EVENT_SwipeStart2Fingers(MyInput2Base_Event_SwipeStart2Fingers);
        MyInput.Event_Swipe2Fingers -= new cInput.EVENT_Swipe2Fingers(MyInput2Base_Event_Swipe2Fingers);
        MyInput.Event_SwipeEnd2Fingers -= new cInput.EVENT_SwipeEnd2Fingers(MyInput2Base_Event_SwipeEnd2Fingers);
        MyInput.Event_Cancel2Fingers -= new cInput.EVENT_Cancel2Fingers(MyInput2Base_Event_Cancel2Fingers);
        MyInput.Event_DoubleTap -= new cInput.EVENT_DoubleTap(MyInput2Base_Event_DoubleTap);
        MyInput.Event_RMB -= new cInput.EVENT_RightMouseClick(MyInput2Base_Event_RMB);
        MyInput.Event_LMB -= new cInput.EVENT_LeftMouseClick(MyInput2Base_Event_LMB);
          
    }

    protected void OnDestroy()
    {
        
    }

    
    /// <summary>
    /// Reads CurrentState at call time, so events always reach whichever state is active when they
    /// fire.
    /// </summary>
    private void MyInput2Base_Event_RMB(Hashtable obj3D, Hashtable obj2D)
    {        
        GameStateBasic.CurrentState.Event_RMB(obj3D, obj2D);
    }

    private void MyInput2Base_Event_LMB(Hashtable obj3D, Hashtable obj2D)
    {      
        GameStateBasic.CurrentState.Event_LMB(obj3D, obj2D);
    }

    private void MyInput2Base_Event_DoubleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {      
        GameStateBasic.CurrentState.Event_DoubleTap(obj3D, obj2D, g);
    }

    private void MyInput2Base_Event_Cancel2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {       
        GameStateBasic.CurrentState.Event_Cancel2Fingers(obj3D, obj2D, g);
    }
    
    private void MyInput2Base_Event_SwipeStart2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {       
        GameStateBasic.CurrentState.Event_SwipeStart2Fingers(obj3D, obj2D, g);
    }

    private void MyInput2Base_Event_Swipe2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {       
        GameStateBasic.CurrentState.Event_Swipe2Fingers(obj3D, obj2D, g);
    }

    private void MyInput2Base_Event_SwipeEnd2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {        
        GameStateBasic.CurrentState.Event_SwipeEnd2Fingers(obj3D, obj2D, g);
    }


    private void MyInput2Base_Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {        
        GameStateBasic.CurrentState.Event_SimpleTap(obj3D, obj2D, g);
    }

    private void MyInput3Base_Event_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {        
        GameStateBasic.CurrentState.Event_TouchUp(obj3D, obj2D, g);
    }

    private void MyInput3Base_Event_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {        
        GameStateBasic.CurrentState.Event_TouchDown(obj3D, obj2D, g);
    }

    private void MyInput2Base_Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {        
        GameStateBasic.CurrentState.Event_TouchStart(obj3D, obj2D, g);
    }

    /// <summary>
    /// Swipe events from cInput map to the state's Drag methods.
    /// </summary>
    private void MyInput2Base_Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {        
        GameStateBasic.CurrentState.Event_DragStart(obj3D, obj2D, g);
    }

    private void MyInput2Base_Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {        
        GameStateBasic.CurrentState.Event_Drag(obj3D, obj2D, g);
    }

    private void MyInput2Base_Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g)
    {    
        GameStateBasic.CurrentState.Event_DragEnd(obj3D, obj2D, g);
    }

    /// <summary>
    /// Moves only for a one-finger gesture while the state allows dragging. Sensitivity falls with
    /// rig height: below 80 it is divided by 3, from 80 up to 110 by 2, otherwise it stays at base.
    /// Example: base 0.1 at height 90 gives 0.05, so delta (10,4) becomes shift (0.5,0,0.2).
    /// </summary>
    public void DragCamera(Gesture g)
    {
        if (g.touchCount == 1 && GameStateBasic.CurrentState.CameraCanDrag)
        {
            Vector2 vec = g.deltaPosition;

            sensitivity = Settings.GAME_SETTINGS_BASE_SENSITIVITY;

            cameraHeight = mainCamera3D.transform.parent.transform.position.y;
            if (cameraHeight < 80)
            {
                sensitivity /= 3;
            }
            else if (cameraHeight < 110)
            {
                sensitivity /= 2;
            }

            vec.x = vec.x * sensitivity;
            vec.y = vec.y * sensitivity;

            Vector3 shift = new Vector3(vec.x, 0, vec.y);

            Vector3 newpos = Vector3.zero;
            // With armydirection 0 the shift is subtracted, otherwise added, so drag direction
            // mirrors for the other side.
            if (cameraScript.armydirection == 0)
            {
                newpos = mainCamera3D.transform.parent.transform.position - shift;
            }
            else
            {
                newpos = mainCamera3D.transform.parent.transform.position + shift;
            }
            // Eases toward the target. At 60 fps t is about 0.17, so a sixth of the shift is
            // applied per call. Vector3.Lerp clamps t at 1.
            Vector3 pos = Vector3.Lerp(mainCamera3D.transform.parent.transform.position, newpos, Time.deltaTime * 10);

            mainCamera3D.transform.parent.transform.position = pos;
        }
    }

    /// <summary>
    /// Casts a ray from the screen center, up to 300 units, against the map layer. If it hits,
    /// nothing happens. Otherwise a hit on the map-back layer is required, and the nearest point on
    /// any map component's box bounds is found. If that point is over 10 units away, the camera is
    /// sent toward a point 10 units short of it. Example: minDist 25 gives percentage 0.6, so the
    /// target sits 15 units along, 10 from the bounds point.
    /// </summary>
    public void CheckCameraPosition()
    {
        bool MapHit = false;
        Vector3 HitPos = Vector3.zero;

        RaycastHit hit;
        Ray ray = mainCamera3D.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));

        if (Physics.Raycast(ray, out hit, 300, Settings.lmGUI_MAP))
        {
            if (hit.transform != null)
            {
                MapHit = true;
            }                        
        }

        if (!MapHit)
        {
            bool MapBackHit = false;
            if (Physics.Raycast(ray, out hit, 300, Settings.lmGUI_MAPBACK))
            {
                if (hit.transform != null)
                {
                    MapBackHit = true;
                    HitPos = hit.point;
                }
            }

            if (!MapBackHit)
            {
                return;
            }

            List<vMapComponent> lstMapComponent = game_world.GAME_Scenario.MapManager.lstMapComponent;

            Vector3 closestPoint = Vector3.zero;
            float minDist = 99999f;
            vMapComponent closestMapComp = null;
            foreach (vMapComponent mc in lstMapComponent)
            {
                // Every map component needs a BoxCollider here.
                BoxCollider box = mc.transform.GetComponent<BoxCollider>();
                Vector3 closestPointOnHex = box.ClosestPointOnBounds(HitPos);

                float dist = Math.Abs(Vector3.Distance(HitPos, closestPointOnHex));

                if (dist < minDist)
                {
                    minDist = dist;
                    closestMapComp = mc;
                    closestPoint = closestPointOnHex;
                }
            }

            float selectedMaxDist = 10.0f;
            if (minDist > selectedMaxDist)
            {
                Vector3 finalPoint = Vector3.zero;

                float percentage = 1.0f - (selectedMaxDist / minDist);
                finalPoint = Vector3.Lerp(HitPos, closestPoint, percentage);

                cameraScript.scriptCamTest.GotoTarget(finalPoint, .2f);
            }
            
        }
    }

    /// <summary>
    /// Works in the ground plane using the rig position with y set to 0, and compares it against
    /// component centers with a 16-unit limit. Example: rig (40,60,0) with the nearest center at
    /// the origin gives distance 40 and percentage 0.6, so the rig moves to (16,60,0) over 0.3 s
    /// through iTween.
    /// </summary>
    public void CheckCameraPosition2()
    {
        List<vMapComponent> lstMapComponent = game_world.GAME_Scenario.MapManager.lstMapComponent;

        Vector3 HitPos = mainCamera3D.gameObject.transform.parent.position;

        float cameraY = HitPos.y; //salvo il valore originale di y
        HitPos.y = 0; //sto lavorando in un piano

        Vector3 closestPoint = Vector3.zero;
        float minDist = 99999f;
        vMapComponent closestMapComp = null;
        foreach (vMapComponent mc in lstMapComponent)
        {
            float dist = Math.Abs(Vector3.Distance(mc.transform.position, HitPos));

            if (dist < minDist)
            {
                minDist = dist;
                closestMapComp = mc;
                closestPoint = mc.transform.position;
            }
        }        

        float selectedMaxDist = 16.0f;
        if (minDist > selectedMaxDist)
        {
            Vector3 finalPoint = Vector3.zero;

            float percentage = 1.0f - (selectedMaxDist / minDist);
            finalPoint = Vector3.Lerp(HitPos, closestPoint, percentage);
            
            // Restores the saved height so only x and z change.
            finalPoint.y = cameraY; //mi riporto la non persa y

            iTween.MoveTo(mainCamera3D.transform.parent.gameObject, finalPoint, 0.3f);
        }        
    }

    /// <summary>
    /// Turns a direction into a 2.5-unit step, mirrored by armydirection. Drag subtracts the step,
    /// so with direction 0, Left (+x) moves the rig toward -x. An unmatched direction gives a zero
    /// step. The scrolling flags are set on the state reached through Settings.GAMEWORLD.
    /// </summary>
    public void DragCamera(eCameraDragDirections dir)
    {
        Vector3 shift = Vector3.zero;
        float tileSize = 2.5f;

        if (cameraScript.armydirection == 0)
        {
            if (dir == eCameraDragDirections.Left)
            {
                shift = new Vector3(tileSize, 0, 0);
            }
            else if (dir == eCameraDragDirections.Top)
            {
                shift = new Vector3(0, 0, -tileSize);
            }
            else if (dir == eCameraDragDirections.Right)
            {
                shift = new Vector3(-tileSize, 0, 0);
            }
            else if (dir == eCameraDragDirections.Bottom)
            {
                shift = new Vector3(0, 0, tileSize);
            }
        }
        else
        {
            if (dir == eCameraDragDirections.Left)
            {
                shift = new Vector3(-tileSize, 0, 0);
            }
            else if (dir == eCameraDragDirections.Top)
            {
                shift = new Vector3(0, 0, tileSize);
            }
            else if (dir == eCameraDragDirections.Right)
            {
                shift = new Vector3(tileSize, 0, 0);
            }
            else if (dir == eCameraDragDirections.Bottom)
            {
                shift = new Vector3(0, 0, -tileSize);
            }
        }

        this.Drag(shift);
        Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState.bMapJustEndedScrolling = false;
        Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState.bMapStartedScrolling = true;
    }

    /// <summary>
    /// At 60 fps t is 100/60, clamped to 1, so the full step applies. The move is skipped entirely,
    /// not clamped, unless both truncated x and z distances from the map center are below 150. For
    /// example, 149.9 truncates to 149 and passes.
    /// </summary>
    private void Drag(Vector3 shift)
    {
        Vector3 newpos = mainCamera3D.transform.parent.transform.position - shift;
        Vector3 pos = Vector3.Lerp(mainCamera3D.transform.parent.transform.position, newpos, Time.deltaTime * 100);

        Vector3 centerpos = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWholeMapCenter();

        Vector3 finalvec = pos - centerpos;

        int distZ = (int)Math.Abs(finalvec.z);
        int distX = (int)Math.Abs(finalvec.x);

        int num = 150;
        if (distZ < num && distX < num )
        {
            mainCamera3D.transform.parent.transform.position = pos;
        }
    }

    #endregion

    #region helper methods
    private void SetupObjectPools()
    {

    }

    private System.Collections.IEnumerator myLoadLevel(string levelName)
    {
        yield return new WaitForSeconds(0.5f);
        Application.LoadLevel(levelName);
    }
    #endregion
}
