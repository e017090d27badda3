/*
 * Drives on-map visuals: a pool of effect objects for each eEffectTypes value, map markers for
 * moves, shots, grenades, bombs and paths, aiming arrows, smoke on squares, and coroutine-driven
 * combat, spotting and event animations. Awake must run first: it registers a disabled template
 * for each enum name found under GO_EFFECTS, and later requests go through GetEffects, which
 * reuses inactive clones and instantiates more from the template when too few are free. Pooled
 * objects come back inactive, and the caller positions them and either switches them on or passes
 * them to AnimateRotateObject.Setup. Highlight_AllActions_Areas stores the move, assault and shoot
 * lists that Highlight_MovementPath later searches, and the move-symbol array it fills is reused
 * when a path is drawn.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Utilities;
using System.Linq;

/// <summary>
/// Sits on the same GameObject as GAME_WORLD, vEffectsManagerFire, vEffectsManagerAssault, an
/// AudioSource and the simulator components, because Awake and the properties below fetch all of
/// them with GetComponent on this object.
/// </summary>
public class vEffectsManager : MonoBehaviour {
	
	/// <summary>
	/// Pool: maps each eEffectTypes name string to the list of clones made so far for that type. A
	/// list starts empty and only grows; DeleteEffects is the one place that empties it.
	/// </summary>
	private Hashtable htEffects = new Hashtable();
	/// <summary>
	/// Maps each eEffectTypes name to its disabled template child under GO_EFFECTS.
	/// CreateNewEffects clones from it, so the template must survive even after DeleteEffects has
	/// emptied the pool for that type.
	/// </summary>
	private Hashtable htEffectsBase = new Hashtable();
	/// <summary>
	/// Scratch set for DrawLOSPenalties: records which squares, keyed by ToString, already had
	/// their smoke penalties summed. It is cleared at the start of each draw.
	/// </summary>
	private Hashtable htSquares = new Hashtable();
	/// <summary>
	/// Scratch map for DrawLOSPenalties from a MapSquare to the summed smoke penalty shown on its
	/// label; cleared at the start of each draw.
	/// </summary>
	private Hashtable htPenalties = new Hashtable();
	
	/// <summary>
	/// Cached in Awake from this object; used for world-position lookups and handed to every
	/// AnimateRotateObject.Setup call.
	/// </summary>
	private GAME_WORLD game_world;
	/// <summary>
	/// Root object whose direct children are the effect templates, one for each eEffectTypes name.
	/// </summary>
	private GameObject goEffects;

    /// <summary>
    /// Set only by the list overload of Highlight_AllActions_Areas and read by
    /// Highlight_MovementPath to find the action whose destination the player picked. They stay
    /// null until that overload has run once.
    /// </summary>
    List<AssaultAction> current_assaults;
    List<MovementAction> current_moves;
    List<ShootingAction> current_shoots;

	/// <summary>
	/// Last batch of move-area markers. goSymbolMoveAreas is also read by SHOW_SYMBOLSINPATH and
	/// Highlight_MovementPath to re-show symbols or hide those lying under a path.
	/// </summary>
	GameObject[] goInsideMoveAreas;
	GameObject[] goSymbolMoveAreas;

	/// <summary>
	/// Last batch fetched by the shooting, grenade and bomb highlight methods; each of those
	/// methods overwrites both arrays.
	/// </summary>
	GameObject[] goInsideShootingAreas;
	GameObject[] goSymbolShootingAreas;

	/// <summary>
	/// Both are fetched from this object in Awake.
	/// </summary>
	public vEffectsManagerFire EffectsFire;
	public vEffectsManagerAssault EffectsAssault;

	/// <summary>
	/// Ten preallocated markers each, fetched in Awake, for LOS terrain penalties of -1 and -2.
	/// DrawLOSPenalties indexes them directly and never places more than ten of either.
	/// </summary>
	GameObject[] goSquareHighLosMinus1;
	GameObject[] goSquareHighLosMinus2;

	/// <summary>
	/// Public, but Awake replaces each of these with a scene object found by name and hides it, so
	/// any value set in the inspector is discarded.
	/// </summary>
	public GameObject goArrow;
	public GameObject goArrow_shadow;
    public GameObject goArrow_dot;
    public GameObject goArrow_dot_shadow;
    public GameObject goArrow_circle;
    public GameObject goArrow_circle_shadow;
	/// <summary>
	/// Placed on the target point by DrawMirino and shown there only for a valid fire result.
	/// </summary>
	public GameObject goMirino;
    public GameObject goMirinoOrders;

	/// <summary>
	/// Current arrow colour; lastArrowColor holds the colour last pushed to the arrow material, so
	/// the material is updated only when the colour changes.
	/// </summary>
	Color arrowColor = Color.white;
	Color lastArrowColor = Color.white;

	/// <summary>
	/// Maps a square's ToString key to the smoke instance PlaceSmoke created for it. PlaceSmoke
	/// compares it with the game state to find squares whose smoke appeared, changed size or
	/// vanished.
	/// </summary>
	Hashtable htSmokeSquares = new Hashtable();

    /// <summary>
    /// Each of these properties calls GetComponent on every access; nothing is cached.
    /// </summary>
    public vInfantrySimulator scriptInfantrySimulator { get { return this.GetComponent<vInfantrySimulator>(); } }
    public vInfantrySimulatorAI scriptInfantrySimulatorAI { get { return this.GetComponent<vInfantrySimulatorAI>(); } }
    public vTankSimulator scriptTankSimulator { get { return this.GetComponent<vTankSimulator>(); } }
    public vTankSimulatorAI scriptTankSimulatorAI { get { return this.GetComponent<vTankSimulatorAI>(); } }

    /// <summary>
    /// True while a spotting-events coroutine is running, reset to false when it ends, so other
    /// code can wait for the sequence to finish.
    /// </summary>
    public bool ExecutingSpottedEvents;

    /// <summary>
    /// Used for the click played in DrawMirino when the locked unit changes.
    /// </summary>
    AudioSource audioSource;

	/// <summary>
	/// Setup order matters: templates are registered before the LOS marker arrays are fetched,
	/// because GetEffects reads htEffects and htEffectsBase.
	/// </summary>
	void Awake(){
		
		// Every effect template has to be a direct child of this object and carry exactly the name
		// of its eEffectTypes value.
		goEffects = GameObject.Find("GO_EFFECTS");
		
		/*
		 * Register all effects
		 */
		 
		string[] arrEffects = Enum.GetNames(typeof(eEffectTypes));
		
		// One pass for each enum name: find the template, disable it and create an empty pool list
		// for it.
		foreach(string effect in arrEffects){
            Debug.Log("Adding " + effect);
			
			// FindChild returns null for a missing name, so a template missing from the scene
			// makes the .gameObject access throw and aborts the rest of Awake.
			GameObject baseEffect = goEffects.transform.FindChild(effect).gameObject;
            // setta le frecce delle direzioni dei carristi
            if (effect == eEffectTypes.MAP_MINITANKS.ToString()){
                // The minitank template must have at least eight children, one for each direction
                // 0 to 7; their icon scripts are initialised here, before the template is
                // disabled.
                for(int i=0; i<=7; i++){
                    GameObject go = baseEffect.transform.GetChild(i).gameObject;
                    AnimateTankDirectionIcon a = go.GetComponent<AnimateTankDirectionIcon>();
                    a.Init();
                }
            }

            // The template stays disabled so it never shows itself; only its clones are handed
            // out.
            baseEffect.SetActive(false);

            List<GameObject> lstEffects = new List<GameObject>();
            // Hashtable.Add throws on a duplicate key; enum names are unique, so each type is
            // registered once.
            htEffects.Add(effect, lstEffects);
            htEffectsBase.Add(effect, baseEffect);

		}

        // Each arrow and its shadow is looked up by scene name and hidden until ShowArrows
        // switches the matching pair on.
        goArrow = GameObject.Find("Arrows2");
        goArrow.gameObject.SetActive(false);
        goArrow_shadow = GameObject.Find("Arrows2_shadow");
        goArrow_shadow.gameObject.SetActive(false);

        goArrow_dot = GameObject.Find("Arrows2_dot");
        goArrow_dot.gameObject.SetActive(false);
        goArrow_dot_shadow = GameObject.Find("Arrows2_dot_shadow");
        goArrow_dot_shadow.gameObject.SetActive(false);

        goArrow_circle = GameObject.Find("Arrows2_circle");
        goArrow_circle.gameObject.SetActive(false);
        goArrow_circle_shadow = GameObject.Find("Arrows2_circle_shadow");
        goArrow_circle_shadow.SetActive(false);

        goMirino = GameObject.Find("MIRINO");
        goMirino.gameObject.SetActive(false);
        goMirinoOrders = GameObject.Find("MIRINO_ORDERS");
        goMirinoOrders.gameObject.SetActive(false);

        // Read from this object; DrawMirino plays its click through this source.
        audioSource = GetComponent<AudioSource>();
		
		game_world = this.transform.GetComponent<GAME_WORLD>();

        // Both helper components must sit on this same object.
        EffectsFire = GetComponent<vEffectsManagerFire>();
        EffectsAssault = GetComponent<vEffectsManagerAssault>();

        // Preallocates the LOS penalty markers. DrawLOSPenalties and HideLosPenalties index these
        // arrays directly instead of calling GetEffects, so both depend on Awake having run.
        goSquareHighLosMinus1 = GetEffects(10, eEffectTypes.MAP_LOSPEN_1);
        goSquareHighLosMinus2 = GetEffects(10, eEffectTypes.MAP_LOSPEN_2);
		
	}
	
	/// <summary>
	/// Public entry that always hides every existing instance of the type before handing out num
	/// inactive objects, so a second call for the same type cancels the first batch.
	/// </summary>
	public GameObject[] GetEffects(int num, eEffectTypes effectType){
		
		return GetEffects(num, effectType, true);
		
	}
	/// <summary>
	/// Core of the pool. Example: a pool of 5 with 2 inactive and num 4 gives count 2, so 2 clones
	/// are added; the first 4 inactive objects in list order are then returned. Passing HideAll
	/// false keeps other instances of the type as they are.
	/// </summary>
	private GameObject[] GetEffects(int num, eEffectTypes effectType, bool HideAll){
		
		if(HideAll)
			this.HideAll(effectType);
		
		// For num of zero or less the result is null, so callers may index it only when they asked
		// for at least one object.
		if(num > 0){
			
			GameObject[] goEff = new GameObject[num];
			
			int count = 0;
			// Counts the clones that are not active, either switched off themselves or under an
			// inactive parent.
			foreach(GameObject go in (List<GameObject>)htEffects[effectType.ToString()]){
				if(!go.activeInHierarchy || !go.activeSelf)
					count ++;
			}
			
			// Only the shortfall is cloned; the pool never shrinks here.
			if(count < num){
				int exceed = num - count;
				
				this.CreateNewEffects(exceed, effectType, (List<GameObject>)htEffects[effectType.ToString()]);
			}

			int count2 = 0;
			// Objects are picked in pool order; the loop walks the whole list but stops collecting
			// once num objects are found.
			foreach(GameObject go2 in (List<GameObject>)htEffects[effectType.ToString()]){
				if(count2 < num){
					if(!go2.activeSelf || !go2.activeInHierarchy){
						// Returned objects are left inactive; the caller positions them and
						// switches them on, directly or through an animation script.
						go2.SetActive(false);
						goEff[count2] = go2;
						count2 ++;
					}
				}
			}
			return goEff;
		}
		return null;
	}
	
    /// <summary>
    /// Hides and then destroys every clone of the type; the template stays registered, so the next
    /// GetEffects for this type rebuilds the pool from scratch.
    /// </summary>
    public void DeleteEffects(eEffectTypes effectType)
    {
		this.HideAll(effectType);
		
		int count = 0;
		List<GameObject> LIST = (List<GameObject>)htEffects[effectType.ToString()];
		if(LIST != null && LIST.Count > 0){
			foreach(GameObject go in LIST){
				// DestroyImmediate removes the clones at once, so the list is cleared right after
				// to drop the dead references.
				DestroyImmediate(go);
			}
			LIST.Clear();
		}
    }

	/// <summary>
	/// Two passes: count the clones whose own active flag is set, then copy them into an array of
	/// exactly that size, in pool order. Only activeSelf is checked, so a clone switched on under
	/// an inactive parent still counts.
	/// </summary>
	public GameObject[] GetActiveEffects(eEffectTypes effectType){
		

			List<GameObject> LIST = (List<GameObject>)htEffects[effectType.ToString()];
			int count = 0;
			foreach(GameObject go in LIST){
				if(go.activeSelf){ 
					count ++;
				}
			}
			
			GameObject[] goEff = new GameObject[count];
			
			int count2 = 0;
			foreach(GameObject go in LIST){
				if(go.activeSelf){
					goEff[count2] = go;
					count2 ++;
				}
			}
			
			return goEff;
	}
	
	/// <summary>
	/// Adds num inactive clones of the type's template to lst; GetEffects passes the pool list
	/// itself, so the new clones join the pool.
	/// </summary>
	protected void CreateNewEffects(int num, eEffectTypes effectType, List<GameObject> lst){
		

		GameObject baseEffect = (GameObject)htEffectsBase[effectType.ToString()];

		for(int i=0; i<num; i++){

            GameObject newEffect = (GameObject)GameObject.Instantiate(baseEffect);
			
			// Same parent and local scale as the template. Instantiate names a clone after its
			// template with a (Clone) suffix, so prefix searches by template name still find it.
			newEffect.transform.parent = baseEffect.transform.parent;
			newEffect.transform.localScale = baseEffect.transform.localScale;
			
			newEffect.SetActive(false);
			lst.Add(newEffect);
				
		}

	}
	
	/// <summary>
	/// Deactivates every pooled clone of the type, including clones reparented under units; the
	/// template is not touched.
	/// </summary>
	public void HideAll(eEffectTypes effectType){
		

		List<GameObject> lst = (List<GameObject>)htEffects[effectType.ToString()];
		foreach(GameObject go in lst){
			go.SetActive(false);	
		}

	}

    #region VEHICLE WRECK STUFF

    /// <summary>
    /// Units longer than one square get the large wreck effect, one-square units the small one.
    /// GetEffects gets false as its third argument so wreck effects already burning on other units
    /// stay on.
    /// </summary>
    public void ActivateVehicleWreckFire(cGameUnit unit)
    {
        GameObject goNew = null;

        if(unit.unit.Length > 1){
            goNew = GetEffects(1, eEffectTypes.Alpha_Core08_mod_tank_wreck, false)[0];
        }
        else{
            goNew = GetEffects(1, eEffectTypes.Alpha_Core08_mod_tank_wreck_small, false)[0];
        }

        // The effect sits at height 3 over the unit, shifted by a random amount between -4 and 4
        // on x and z.
        Vector3 pos = unit.gameObject.transform.position;
        pos.y = 3f;

        // piccole modifiche random locali.. per fare in modo che non siano tutte uguali
        UnityEngine.Random.seed = 2;
        float rndX = UnityEngine.Random.Range(-4f, 4f);
        float rndZ = UnityEngine.Random.Range(-4f, 4f);

        pos.x += rndX;
        pos.z += rndZ;

        goNew.transform.position = pos;
        // Parenting to the unit makes the effect follow it and lets DeactivateVehicleWreckSmoke
        // find it among the unit's children; the clone stays in the pool list, so HideAll on its
        // type still reaches it.
        goNew.transform.parent = unit.gameObject.transform;
        goNew.SetActive(true);

        // deattiva il SMOKE standard
        DeactivateVehicleDamageSmoke(unit);
    }

    /// <summary>
    /// Hides each direct child whose name starts with the wreck prefix; both the large and the
    /// small wreck type names begin with that prefix, so both are matched.
    /// </summary>
    public void DeactivateVehicleWreckSmoke(cGameUnit unit)
    {
        for(int i=0; i<unit.transform.childCount; i++){
            string childName = unit.transform.GetChild(i).gameObject.name;
            if(childName.StartsWith("Alpha_Core08_mod_tank_wreck")) {
                unit.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds a damage smoke only when no child of the unit already carries a name with the smoke
    /// prefix, so repeated damage does not stack smoke columns on one unit.
    /// </summary>
    public void ActivateVehicleDamageSmoke(cGameUnit unit)
    {
        bool hasSmoke = false;
        for(int i=0; i<unit.transform.childCount; i++){
            string childName = unit.transform.GetChild(i).gameObject.name;
            if(childName.StartsWith("Alpha_Core08_mod_tank_smoke")){
                hasSmoke = true;
            }
        }

        if(!hasSmoke){
            GameObject goNew = GetEffects(1, eEffectTypes.Alpha_Core08_mod_tank_smoke, false)[0];
            // The smoke rises from the unit's rear square; units whose DIMENSION_Z is below 1 use
            // their own position instead. Height is fixed at 2.6.
            Vector3 pos = unit.WorldPosition_Rear;
            if(unit.DIMENSION_Z < 1f)
                pos = unit.WorldPosition;
            pos.y = 2.6f;
            goNew.transform.position = pos;
            goNew.transform.parent = unit.gameObject.transform;
            goNew.SetActive(true);
        }
    }

    public void DeactivateVehicleDamageSmoke(cGameUnit unit)
    {
        for (int i = 0; i < unit.transform.childCount; i++)
        {
            string childName = unit.transform.GetChild(i).gameObject.name;
            if (childName.StartsWith("Alpha_Core08_mod_tank_smoke"))
            {
                unit.transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region UNIT STUFF
    
	/// <summary>
	/// Picks the rock-fall effect that matches the unit type; for any other type goSmoke stays null
	/// and is passed on as null. The hide-all overload is used, so only the latest raise keeps its
	/// effect on screen.
	/// </summary>
	public void RaiseUnitUp(cGameUnit unit)
    {

        GameObject goSmoke = null;
        if (unit.unit.UnitType == UnitType.INFANTRY)
        {
            goSmoke = GetEffects(1, eEffectTypes.RockFall_INF)[0];
        }
        else if (unit.unit.UnitType == UnitType.TANK || unit.unit.UnitType == UnitType.VEHICLE)
        {
            goSmoke = GetEffects(1, eEffectTypes.RockFall_TANK)[0];
        }
        unit.scriptAnimateUnit.RaiseUp(goSmoke);
    }

	/// <summary>
	/// Same selection pattern as RaiseUnitUp but with the large smoke effects; the false passed to
	/// RaiseDown is forwarded unchanged to the unit's animation script.
	/// </summary>
	public void RaiseUnitDown(cGameUnit unit)
    {

        GameObject goSmoke = null;
        if (unit.unit.UnitType == UnitType.INFANTRY)
        {

            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF)[0];

        }
        else if (unit.unit.UnitType == UnitType.TANK || unit.unit.UnitType == UnitType.VEHICLE)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_TANK)[0];
        }
        unit.scriptAnimateUnit.RaiseDown(goSmoke, false);
    }
	
	/// <summary>
	/// Infantry gets white or black smoke according to black; tanks and vehicles always get the
	/// tank smoke and ignore black. GetEffects gets false, so smoke from other units' returns keeps
	/// running; fast picks between the two return animations.
	/// </summary>
	public void AnimateUnitReturn(cGameUnit unit, bool fast, bool black){
        GameObject goSmoke = null;
		if(unit.unit.UnitType == UnitType.INFANTRY && !black){
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF, false)[0];
        }
		else if(unit.unit.UnitType == UnitType.INFANTRY && black){
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF_BLACK, false)[0];
        }
        else if(unit.unit.UnitType == UnitType.TANK || unit.unit.UnitType == UnitType.VEHICLE){
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_TANK, false)[0];
        }

        if(fast)
            unit.scriptAnimateUnit.AnimateReturnFast(goSmoke);
        else
            unit.scriptAnimateUnit.AnimateReturn(goSmoke);
	}

    /// <summary>
    /// Same effect choice as AnimateUnitReturn, but it always calls the AI-spotted fast return on
    /// the unit's animation script and ignores fast.
    /// </summary>
    public void AnimateUnitReturnAI_Spotted(cGameUnit unit, bool fast, bool black)
    {
        GameObject goSmoke = null;
        if (unit.unit.UnitType == UnitType.INFANTRY && !black)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF, false)[0];
        }
        else if (unit.unit.UnitType == UnitType.INFANTRY && black)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF_BLACK, false)[0];
        }
        else if (unit.unit.UnitType == UnitType.TANK || unit.unit.UnitType == UnitType.VEHICLE)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_TANK, false)[0];
        }

        unit.scriptAnimateUnit.AnimateReturnFastAI_Spotted(goSmoke);
     
    }

    /// <summary>
    /// Same effect choice again; the pooled smoke is handed to AnimateReturnontResetDirection on
    /// the unit's animation script.
    /// </summary>
    public void AnimateUnitReturnDontResetDirection(cGameUnit unit, bool black)
    {
        GameObject goSmoke = null;
        if (unit.unit.UnitType == UnitType.INFANTRY && !black)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF, false)[0];
        }
        else if (unit.unit.UnitType == UnitType.INFANTRY && black)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF_BLACK, false)[0];
        }
        else if (unit.unit.UnitType == UnitType.TANK || unit.unit.UnitType == UnitType.VEHICLE)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_TANK, false)[0];
        }

        unit.scriptAnimateUnit.AnimateReturnontResetDirection(goSmoke);
    }

    /// <summary>
    /// Returns the pooled smoke still inactive and unplaced, for callers that run the animation
    /// themselves; the result is null for unit types other than infantry, tank or vehicle.
    /// </summary>
    public GameObject GetRaiseDownEffect(cGameUnit unit, bool black)
    {
        GameObject goSmoke = null;
        if (unit.unit.UnitType == UnitType.INFANTRY && !black)
        {
           goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF, false)[0];
        }
        else if (unit.unit.UnitType == UnitType.INFANTRY && black)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF_BLACK, false)[0];
        }
        else if (unit.unit.UnitType == UnitType.TANK || unit.unit.UnitType == UnitType.VEHICLE)
        {
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_TANK, false)[0];
        }
        return goSmoke;
    }
	
	/// <summary>
	/// Uses the hide-all overload, so starting a new goto cancels the smoke of any goto still
	/// running; dir is passed straight to AnimateGoTo.
	/// </summary>
	public void AnimateUnitGoto(cGameUnit unit, MapSquare destination, int dir){
		
        GameObject goSmoke = null;
		if(unit.unit.UnitType == UnitType.INFANTRY){
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_INF)[0];
        }
        else if(unit.unit.UnitType == UnitType.TANK || unit.unit.UnitType == UnitType.VEHICLE){
            goSmoke = GetEffects(1, eEffectTypes.SmokeCubeLarge_TANK)[0];
        }
        unit.scriptAnimateUnit.AnimateGoTo(goSmoke, destination, dir);
	}
	
    /// <summary>
    /// Forwards fast to the unit's flip animation with false as the second argument; no pooled
    /// effect is involved.
    /// </summary>
    public void AnimateUnitFlip(cGameUnit Unit, bool fast)
    {
        Unit.scriptAnimateUnit.AnimateFlip(fast,false);
    }
    #endregion

    #region area e mirino stuff

    /// <summary>
    /// Hides the inside and symbol markers of both sides plus the inactive-unit variant, all types
    /// Highlight_MoveAreas can show.
    /// </summary>
    public void HIDE_MOVE_AREAS()
    {
        HideAll(eEffectTypes.MAP_AREAINSIDE_US);
        HideAll(eEffectTypes.MAP_AREAINSIDE_GER);
        HideAll(eEffectTypes.MAP_AREAINSIDE_INACTIVE);
        HideAll(eEffectTypes.MAP_SYMBOL_US);
        HideAll(eEffectTypes.MAP_SYMBOL_GER);
    }

    /// <summary>
    /// Hides every type drawn by Highlight_ShootingAreas and Highlight_BuildingShootingAreas.
    /// </summary>
    public void HIDE_SHOOT_AREAS()
    {
        HideAll(eEffectTypes.MAP_AREAINSIDE_FIRETARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_FIRETARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_FIREASSAULT);
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_ASSAULTTARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_DESTRUCTIONTARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_DESTRUCTIONTARGET);
    }

    /// <summary>
    /// Hides every type Highlight_GrenadeAreas and Highlight_GrenadeSingleArea can draw, smoke
    /// included.
    /// </summary>
    public void HIDE_SHOOT_GRENADE_AREAS()
    {
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_GRENADETARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_GRENADETARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_SMOKETARGET);
    }

    public void HIDE_SHOOT_BOMB_AREAS()
    {
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_BOMBTARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_BOMBTARGET);
    }

    public void HIDE_MINITANKS()
    {
        HideAll(eEffectTypes.MAP_MINITANKS);
    }

    /// <summary>
    /// Like HIDE_SHOOT_AREAS, but the destruction markers stay visible.
    /// </summary>
    public void Hide_ShootingAreas()
    {
        HideAll(eEffectTypes.MAP_AREAINSIDE_FIRETARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_FIRETARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_ASSAULTTARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_SYMBOL_FIREASSAULT);
    }

    /// <summary>
    /// Shows one GO_BLAST marker at the blast area plus one inside marker for each of its shooting
    /// actions that has a target square.
    /// </summary>
    public void Highlight_BlastAreas(AreaShootingAction asa)
    {
        eEffectTypes go_effect_desc_type = eEffectTypes.GO_BLAST;
        GameObject[] gor = GetEffects(1, go_effect_desc_type);

        eEffectTypes goe_type = eEffectTypes.MAP_AREAINSIDE_BLASTTARGET;
        GameObject[] goe = GetEffects(asa.ActualBlastArea.ShootingActions.Count, goe_type);

        // The marker sits at the area's left corner moved one AreaWidth along +x and one along -z,
        // at height 3. GetWorldPosition_Units takes Micro_y before Micro_x, as in every call in
        // this class.
        Vector3 pos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(asa.ActualBlastArea.LeftCorner.Micro_y, asa.ActualBlastArea.LeftCorner.Micro_x, UnitType.INFANTRY);
        pos.y = 3f;
        pos.x += Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
        pos.z -= Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
        gor[0].gameObject.transform.position = pos;
        gor[0].gameObject.SetActive(true);

        int i = 0;
        // i advances only for actions with a target square, so skipped entries leave trailing
        // markers untouched instead of misaligning the rest.
        foreach (ShootingAction item in asa.ActualBlastArea.ShootingActions)
        {
            if (item != null && item.TargetSquare != null)
            {
                float dimension = 1.3f;
                float dimension2 = 1.4f;

                AnimateRotateObject scr1 = goe[i].GetComponent<AnimateRotateObject>();
                // Setup receives the target square, the world and a size of 1.3, the same inside
                // size used by the other shooting highlights.
                scr1.Setup(item.TargetSquare, game_world, dimension); 

                i++;
            }
        }
    }
    public void HIDE_BlastAreas()
    {
        HideAll(eEffectTypes.MAP_AREAINSIDE_BLASTTARGET);
        HideAll(eEffectTypes.GO_BLAST);
    }

    /// <summary>
    /// For each scatter area: an area marker at height 1 and a dice sprite above it at height 3,
    /// both offset from the left corner like the blast marker.
    /// </summary>
    public void Highlight_BlastScatterAreas(AreaShootingAction asa, cGameUnit attacker){
        eEffectTypes go_type = eEffectTypes.MAP_AREAINSIDE_SCATTER;
        GameObject[] go = GetEffects(asa.ScatterAreas.Count, go_type);
        eEffectTypes go_scatter_dice_type = eEffectTypes.MAP_SCATTER_DICE;
        GameObject[] go_dice = GetEffects(asa.ScatterAreas.Count, go_scatter_dice_type);

        string faction = attacker.nationPrefix3char;
        int i=0;
        foreach(BlastArea scatterArea in asa.ScatterAreas) {
            Vector3 pos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(scatterArea.LeftCorner.Micro_y, scatterArea.LeftCorner.Micro_x, UnitType.INFANTRY);
            pos.y = 1f;
            pos.x += Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
            pos.z -= Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;

            go[i].transform.position = pos;
            go[i].gameObject.SetActive(true);

            pos.y = 3f;
            // Sprites load by index and faction prefix: the second area (i of 1) loads DICE_2_
            // followed by the attacker's nationPrefix3char. A missing resource gives a null
            // sprite.
            go_dice[i].GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("GAME_TEXTURES/DICE/DICE_" + (i+1) + "_" + faction);
            go_dice[i].transform.position = pos;
            go_dice[i].gameObject.SetActive(true);
            i = i +1;
        }
    }

    public void HIDE_BlastScatterAreas(){
        HideAll(eEffectTypes.MAP_AREAINSIDE_SCATTER);
        HideAll(eEffectTypes.MAP_SCATTER_DICE);
    }

    /// <summary>
    /// Clears all grenade markers, then shows one inside marker (size 1.3) and one symbol (size
    /// 1.4) on the blast area's left corner, using Setup's grenade variant, which also receives the
    /// action.
    /// </summary>
    public void Highlight_GrenadeSingleArea(AreaShootingAction shoot,cGameUnit unit)
    {
        eEffectTypes eft1 = eEffectTypes.MAP_AREAINSIDE_SYMBOL_GRENADETARGET;
        eEffectTypes eft2 = eEffectTypes.MAP_AREAINSIDE_GRENADETARGET;

        HIDE_SHOOT_GRENADE_AREAS();

        goInsideShootingAreas = GetEffects(1, eft2, true);
        goSymbolShootingAreas = GetEffects(1, eft1, true);

        float dimension = 1.3f;
        float dimension2 = 1.4f;

       AnimateRotateObject scr1 = goInsideShootingAreas[0].GetComponent<AnimateRotateObject>();
       AnimateRotateObject scr2 = goSymbolShootingAreas[0].GetComponent<AnimateRotateObject>();

       scr1.SetupGrenade(shoot.ActualBlastArea.LeftCorner, game_world, dimension,shoot);
       scr2.SetupGrenade(shoot.ActualBlastArea.LeftCorner, game_world, dimension2, shoot);
    }

    /// <summary>
    /// shoots must hold at least one action, since the smoke check reads shoots[0]; the first
    /// action's weapon decides the marker type for the whole list.
    /// </summary>
    public void Highlight_GrenadeAreas(List<AreaShootingAction> shoots,cGameUnit unit)
    {
        bool isSmoke = false;
        if(shoots[0].Weapon.WeaponType == eWeaponType.SmokeGrenade)
        {
            isSmoke = true;
        }

        eEffectTypes eft1 = eEffectTypes.MAP_AREAINSIDE_SYMBOL_GRENADETARGET;
        eEffectTypes eft2 = eEffectTypes.MAP_AREAINSIDE_GRENADETARGET;

        if(isSmoke)
        {
            eft2 = eEffectTypes.MAP_AREAINSIDE_SMOKETARGET;
        }
        
        HIDE_SHOOT_GRENADE_AREAS();


        int num = shoots.Count;

        // Smoke uses its own inside marker and no symbol; in that case goSymbolShootingAreas keeps
        // the array an earlier call left there and is not read below.
        goInsideShootingAreas = GetEffects(num, eft2, true);

        if(!isSmoke)
        {
            goSymbolShootingAreas = GetEffects(num, eft1, true);
        }

        int i = 0;
        foreach (AreaShootingAction shoot in shoots) { 
            float dimension = 1.3f;
            float dimension2 = 1.4f;

            AnimateRotateObject scr1 = goInsideShootingAreas[i].GetComponent<AnimateRotateObject>();
            scr1.SetupGrenade(shoot.ActualBlastArea.LeftCorner, game_world, dimension, shoot);

            if(!isSmoke)
            {
                AnimateRotateObject scr2 = goSymbolShootingAreas[i].GetComponent<AnimateRotateObject>();
                scr2.SetupGrenade(shoot.ActualBlastArea.LeftCorner, game_world, dimension2, shoot);
            }
					
		i++;
		}
	}

    /// <summary>
    /// One inside marker and one symbol for each sticky bomb, both set on the target unit's square
    /// at sizes 1.3 and 1.4.
    /// </summary>
    public void Highlight_BombAreas(List<StickyBombAction> shoots, cGameUnit unit)
    {


        eEffectTypes eft1 = eEffectTypes.MAP_AREAINSIDE_SYMBOL_BOMBTARGET;
        eEffectTypes eft2 = eEffectTypes.MAP_AREAINSIDE_BOMBTARGET;


        HIDE_SHOOT_BOMB_AREAS();


        int num = shoots.Count;

        goInsideShootingAreas = GetEffects(num, eft2, true);
        goSymbolShootingAreas = GetEffects(num, eft1, true);

        int i = 0;
        foreach (StickyBombAction shoot in shoots){
            float dimension = 1.3f;
            float dimension2 = 1.4f;

       AnimateRotateObject scr1 = goInsideShootingAreas[i].GetComponent<AnimateRotateObject>();
       AnimateRotateObject scr2 = goSymbolShootingAreas[i].GetComponent<AnimateRotateObject>();

       scr1.Setup(shoot.Target.Square, game_world, dimension);
       scr2.Setup(shoot.Target.Square, game_world, dimension2);
					
		i++;
		}
	}

    /// <summary>
    /// Draws three kinds of markers: plain shots, shots whose target is also an assault's defender,
    /// and assaults with no matching shot, then hands building and wreck targets to
    /// Highlight_BuildingShootingAreas.
    /// </summary>
    public void Highlight_ShootingAreas(List<ShootingAction> shoots, List<AssaultAction> assaults, List<BuildingDestructionAction> bldshoots, List<WreckDestructionAction> WreckShoots, cGameUnit unit)
    {
        eEffectTypes eft1 = eEffectTypes.MAP_AREAINSIDE_FIRETARGET;
        eEffectTypes eft2;
        if (unit.unit.PlayerSide == PlayerSide.ALLIES)
        {
            eft2 = eEffectTypes.MAP_AREAINSIDE_SYMBOL_FIRETARGET;
        }
        else
        {
            eft2 = eEffectTypes.MAP_AREAINSIDE_SYMBOL_FIRETARGET;
        }

        HIDE_SHOOT_AREAS();

        // salva i shooting che sono anche target dell' attack
        Hashtable htAttackShootings = new Hashtable();
        // Pairs each shot with the assaults by comparing position strings; the first match for a
        // square is kept, storing the shot's TargetSquareBefore as the value.
        foreach (ShootingAction shoot in shoots) {
            foreach (AssaultAction attack in assaults)
            {
                if (shoot.TargetSquare.Position.ToString() == attack.DefenderSquareBefore.Position.ToString() &&
                    !htAttackShootings.ContainsKey(shoot.TargetSquare.Position.ToString()))
                {
                    htAttackShootings.Add(shoot.TargetSquare.Position.ToString(), shoot.TargetSquareBefore);
                }
            }
        }

        // shooting come shooting
        // shooting includes assault => con rombo diverso
        int num2 = htAttackShootings.Count;

        float dimension = 1.3f;
        float dimension2 = 1.4f;

        // Example: 3 shots and 2 assaults with one shot aimed at an assault's defender give 2
        // plain shot markers, 1 combined marker and 1 assault-only marker.
        int num = shoots.Count - htAttackShootings.Count;
        // Inside markers are fetched with false so the three batches below accumulate; the
        // hide-all overload would discard the previous batch of the same type.
        goInsideShootingAreas = GetEffects(num, eft1, false);
        goSymbolShootingAreas = GetEffects(num, eft2);
        int i = 0;
        foreach (ShootingAction shoot in shoots)
        {
            if (!htAttackShootings.ContainsKey(shoot.TargetSquare.Position.ToString()))
            {
                AnimateRotateObject scr1 = goInsideShootingAreas[i].GetComponent<AnimateRotateObject>();
                AnimateRotateObject scr2 = goSymbolShootingAreas[i].GetComponent<AnimateRotateObject>();
                scr1.Setup(shoot.TargetSquare, game_world, dimension);
                scr2.Setup(shoot.TargetSquare, game_world, dimension2);
                i++;
            }
        }

        // SHOOTING ON ASSAULT
        num = htAttackShootings.Count;
        // Combined markers use the FIREASSAULT symbol and sit on the stored square-before of the
        // shot, not on its current target square.
        goInsideShootingAreas = GetEffects(num, eft1, false);
        goSymbolShootingAreas = GetEffects(num, eEffectTypes.MAP_AREAINSIDE_SYMBOL_FIREASSAULT);
        i = 0;
        foreach (DictionaryEntry o in htAttackShootings)
        {
            MapSquare defenderStartSquare = (MapSquare)o.Value;
            AnimateRotateObject scr1 = goInsideShootingAreas[i].GetComponent<AnimateRotateObject>();
            AnimateRotateObject scr2 = goSymbolShootingAreas[i].GetComponent<AnimateRotateObject>();
            scr1.Setup(defenderStartSquare, game_world, dimension);
            scr2.Setup(defenderStartSquare, game_world, dimension2);
            i++;
        }

        // not shooting on the attack
        num = assaults.Count - htAttackShootings.Count;
        // Assaults with no matching shot get the ASSAULTTARGET symbol on the defender's starting
        // square.
        goInsideShootingAreas = GetEffects(num, eft1, false);
        goSymbolShootingAreas = GetEffects(num, eEffectTypes.MAP_AREAINSIDE_SYMBOL_ASSAULTTARGET);
        i = 0;
        foreach (AssaultAction attack in assaults)
        {
            if (!htAttackShootings.ContainsKey(attack.DefenderSquareBefore.Position.ToString()))
            {
                AnimateRotateObject scr1 = goInsideShootingAreas[i].GetComponent<AnimateRotateObject>();
                AnimateRotateObject scr2 = goSymbolShootingAreas[i].GetComponent<AnimateRotateObject>();
                scr1.Setup(attack.DefenderSquareBefore, game_world, dimension);
                scr2.Setup(attack.DefenderSquareBefore, game_world, dimension2);
                i++;
            }
        }

        // destructions on buildings and wreck
        Highlight_BuildingShootingAreas(bldshoots, WreckShoots, shoots, unit);
    }

    /// <summary>
    /// Marks building destructions whose square is not already a shot target, then every wreck
    /// destruction; a building already under fire is left to the shooting marker.
    /// </summary>
    private void Highlight_BuildingShootingAreas(List<BuildingDestructionAction> bldshoots, List<WreckDestructionAction> WreckShoots, List<ShootingAction> shoots, cGameUnit unit)
    {
        eEffectTypes eft1 = eEffectTypes.MAP_AREAINSIDE_DESTRUCTIONTARGET;
        eEffectTypes eft2;
        if (unit.unit.PlayerSide == PlayerSide.ALLIES)
        {
            eft2 = eEffectTypes.MAP_AREAINSIDE_SYMBOL_DESTRUCTIONTARGET;
        }
        else
        {
            eft2 = eEffectTypes.MAP_AREAINSIDE_SYMBOL_DESTRUCTIONTARGET;
        }

        // salva le destructions che sono anche target dello shoot
        Hashtable htShootDestructions = new Hashtable();
        // Same pairing as in Highlight_ShootingAreas, keyed by position string so each square is
        // counted once.
        foreach (BuildingDestructionAction dest in bldshoots)
        {
            foreach (ShootingAction shoot in shoots)
            {
                if (shoot.TargetSquare.Position.ToString() == dest.TargetSquare.Position.ToString() &&
                    !htShootDestructions.ContainsKey(shoot.TargetSquare.Position.ToString()))
                {
                    htShootDestructions.Add(shoot.TargetSquare.Position.ToString(), shoot.TargetSquareBefore);
                }
            }
        }

        float dimension = 1.3f;
        float dimension2 = 1.4f;

        // Example: 2 building targets, one of them also shot at, plus 1 wreck target gives 2
        // markers.
        int num = bldshoots.Count - htShootDestructions.Count + WreckShoots.Count;
        goInsideShootingAreas = GetEffects(num, eft1, false);
        goSymbolShootingAreas = GetEffects(num, eft2);
        int i = 0;
        foreach (BuildingDestructionAction dest in bldshoots)
        {
            if (!htShootDestructions.ContainsKey(dest.TargetSquare.Position.ToString()))
            {
                AnimateRotateObject scr1 = goInsideShootingAreas[i].GetComponent<AnimateRotateObject>();
                AnimateRotateObject scr2 = goSymbolShootingAreas[i].GetComponent<AnimateRotateObject>();
                scr1.Setup(dest.TargetSquare, game_world, dimension);
                scr2.Setup(dest.TargetSquare, game_world, dimension2);
                i++;
            }
        }

        // Wreck markers continue from the index the building loop stopped at, filling the rest of
        // the same arrays.
        foreach (WreckDestructionAction item in WreckShoots)
        {
            AnimateRotateObject scr1 = goInsideShootingAreas[i].GetComponent<AnimateRotateObject>();
            AnimateRotateObject scr2 = goSymbolShootingAreas[i].GetComponent<AnimateRotateObject>();
            scr1.Setup(item.TargetSquare, game_world, dimension);
            scr2.Setup(item.TargetSquare, game_world, dimension2);
            i++;
        }
    }

    /// <summary>
    /// Clears every area group, stores the action lists for later path lookups, then draws only the
    /// groups that have actions; the start area is always drawn.
    /// </summary>
    public void Highlight_AllActions_Areas(List<MovementAction> moves, List<AssaultAction> assaults, List<ShootingAction> shoots, List<BuildingDestructionAction> BldShoots, List<WreckDestructionAction> WreckShoots, List<AreaShootingAction> AreaShoots, List<StickyBombAction> StickyShoots, cGameUnit unit, bool bUnitIsActivable)
    {

        this.HIDE_MOVE_AREAS();
        this.HIDE_SHOOT_AREAS();
        this.HIDE_SHOOT_GRENADE_AREAS();
        this.HIDE_SHOOT_BOMB_AREAS();
        this.HIDE_BlastAreas();

        // Stored before drawing, because Highlight_Destination and Highlight_DestinationAreas
        // later search these lists through Highlight_MovementPath.
        this.current_assaults = assaults;
        this.current_moves = moves;
        this.current_shoots = shoots;

        if (moves.Count > 0)
        {
            this.Highlight_MoveAreas(moves, unit, bUnitIsActivable);
        }
		// Drawn even with no moves, so the selected unit's own square is always outlined.
		this.Highlight_StartAreas(unit);

        if (shoots.Count > 0 || assaults.Count > 0 || BldShoots.Count > 0 || WreckShoots.Count > 0)
        {
            Highlight_ShootingAreas(shoots, assaults, BldShoots, WreckShoots, unit);
        }

        if (AreaShoots.Count > 0)
        {
            Highlight_GrenadeAreas(AreaShoots, unit);
        }

        if (StickyShoots.Count > 0)
        {
            Highlight_BombAreas(StickyShoots, unit);
        }
    }

    /// <summary>
    /// Square-list variant for callers without action lists. It leaves current_moves and
    /// current_assaults as they were, so a later path highlight still searches the lists from the
    /// other overload.
    /// </summary>
    public void Highlight_AllActions_Areas(List<MapSquare> moves, cGameUnit unit)
    {

        this.HIDE_MOVE_AREAS();
        this.HIDE_SHOOT_AREAS();
        this.HIDE_SHOOT_GRENADE_AREAS();
        this.HIDE_SHOOT_BOMB_AREAS();
        this.HIDE_BlastAreas();
		this.Highlight_StartAreas(unit);

            this.Highlight_MoveAreas(moves, unit);

    }

	/// <summary>
	/// Side picks the US or GER marker set. For a unit that cannot be activated the inside type
	/// becomes the inactive variant and the inside markers are not set up at all.
	/// </summary>
	public void Highlight_MoveAreas(List<MovementAction> moves, cGameUnit unit, bool bUnitIsActivable)
    {


        eEffectTypes eft1;
		eEffectTypes eft2;
		
		if(unit.unit.PlayerSide == PlayerSide.ALLIES){
			eft1 = eEffectTypes.MAP_SYMBOL_US;
			eft2 = eEffectTypes.MAP_AREAINSIDE_US;
		}
        else{
			eft1 = eEffectTypes.MAP_SYMBOL_GER;
			eft2 = eEffectTypes.MAP_AREAINSIDE_GER;
		}

        if (!bUnitIsActivable)
        {
            eft2 = eEffectTypes.MAP_AREAINSIDE_INACTIVE;
        }

        // Clears both sides' markers so switching between units of different sides leaves no stale
        // highlight.
        this.HIDE_MOVE_AREAS();

        int num = moves.Count;

        goInsideMoveAreas = GetEffects(num, eft2);
        goSymbolMoveAreas = GetEffects(num, eft1);

        int i = 0;

        foreach (MovementAction move in moves) {

            float dimension = 0.15f;
            float dimension2 = 0.2f;

            // For an inactive unit the inside markers are fetched but never passed to Setup; only
            // the symbols are set up, at size 0.2 against 0.15 for inside markers.
            if (bUnitIsActivable)
            {
                AnimateRotateObject scr1 = goInsideMoveAreas[i].GetComponent<AnimateRotateObject>();
                scr1.Setup(move.Destination, game_world, dimension);
            }

            AnimateRotateObject scr2 = goSymbolMoveAreas[i].GetComponent<AnimateRotateObject>();
            scr2.Setup(move.Destination, game_world, dimension2);

			
			i++;
			
		}


    }

	/// <summary>
	/// Inside markers only; goSymbolMoveAreas is not refreshed here, so path-symbol hiding
	/// afterwards works on the array from the last list-based call.
	/// </summary>
	public void Highlight_MoveAreas(List<MapSquare> moves, cGameUnit unit)
    {


		eEffectTypes eft1;
		eEffectTypes eft2;
		
		if(unit.unit.PlayerSide == PlayerSide.ALLIES){
			eft1 = eEffectTypes.MAP_SYMBOL_US;
			eft2 = eEffectTypes.MAP_AREAINSIDE_US;
		}
        else{
			eft1 = eEffectTypes.MAP_SYMBOL_GER;
			eft2 = eEffectTypes.MAP_AREAINSIDE_GER;
		}
		
		this.HIDE_MOVE_AREAS();
		
		int num = moves.Count;
		
		goInsideMoveAreas = GetEffects(num, eft2);
		
		int i = 0;
		
		foreach(MapSquare move in moves){
		

            float dimension = 0.15f;
			
            AnimateRotateObject scr1 = goInsideMoveAreas[i].GetComponent<AnimateRotateObject>();
            scr1.Setup(move, game_world, dimension);
			
			i++;
		}


    }

    // rende visibili i markers dei soggetti sotto opp fire zone
    public void Show_OppFireUnits(GameState gs)
    {
        // Clears earlier markers first, so units that no longer have opportunity fire lose their
        // marker too.
        this.HideAll(eEffectTypes.MAP_AREAINSIDE_OPPFIREUNIT);

        List<Unit> UnitsWithOppFireSet = gs.Units;
        ArrayList UnitsWithOppFireUnset = new ArrayList();
        cGameUnit us = null;

        // Keeps the game-state units whose scene unit reports opportunity fire; units with no
        // scene counterpart are skipped.
        for (int i = 0; i < UnitsWithOppFireSet.Count; i++)
        {
            us = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(UnitsWithOppFireSet[i], false);
            if (us != null && us.hasOpportunityFire())
            {
                UnitsWithOppFireUnset.Add(UnitsWithOppFireSet[i]);
            }
        }

        // The early return also keeps GetEffects from being asked for zero objects, which would
        // give a null array.
        if (UnitsWithOppFireUnset.Count == 0)
        {
            return;
        }

        GameObject[] go = GetEffects(UnitsWithOppFireUnset.Count, eEffectTypes.MAP_AREAINSIDE_OPPFIREUNIT);

        Vector3 pos = Vector3.zero;

        MapSquare targetSquare = null;
        // i indexes both the collected list and the marker array, so a unit that is off board or
        // has no square just leaves its marker inactive.
        for (int i = 0; i < UnitsWithOppFireUnset.Count; i++)
        {
            Unit unit = (Unit)UnitsWithOppFireUnset[i];

            targetSquare = unit.Square;
            if (targetSquare != null && unit.IsOnBoard)
            {
                
                cGameUnit g = game_world.GAME_Scenario.GetUnitByUnitInBothArmies(unit, false);
                // The marker sits 3 units behind the unit along its facing and 1.5 above it.
                pos = g.transform.position;
                pos += g.transform.forward * -3f;
                pos.y = g.transform.position.y + 1.5f;

                go[i].transform.position = pos;
                go[i].SetActive(true);
            }
        }
    }

    /// <summary>
    /// Syncs smoke visuals with game-state smoke: creates smoke for new squares, swaps big and
    /// small when the strength class changes, and destroys smoke whose square no longer has smoke
    /// values.
    /// </summary>
    public void PlaceSmoke()
    {
        MapSquare[] squaresWithSmoke = game_world.GAME_Model.gameState.Squares.Where(x => x.SmokeValues != null).ToArray();
        bool hasSmoke = false;
        int maxSmokeValue = 0;
        eSmokeGrenadeType smokeType = eSmokeGrenadeType.Big;
        GameObject goNew = null;
        GameObject goOld = null;

        foreach (MapSquare ms in squaresWithSmoke)
        {
            hasSmoke = false;
            if (ms != null && ms.SmokeValues != null)
            {
                hasSmoke = true;
                // Find max smoke at square
                maxSmokeValue = 0;
                // The largest entry of SmokeValues decides the size: values {1, 3} give 3, which
                // is above 2, so Big; {2, 2} give Small.
                for (int i = 0; i < ms.SmokeValues.Length; i++)
                {
                    if (ms.SmokeValues[i] > maxSmokeValue)
                        maxSmokeValue = ms.SmokeValues[i];
                }

                // See if it is big or small
                if (maxSmokeValue > 2)
                    smokeType = eSmokeGrenadeType.Big;
                else
                    smokeType = eSmokeGrenadeType.Small;

                // A square without an entry gets a fresh instance, stored under its ToString key.
                if (!htSmokeSquares.Contains(ms.ToString()))
                {
                    goNew = GetSmokeGrenadeEffect(smokeType);
                    htSmokeSquares.Add(ms.ToString(), goNew);
                    PlaceSmoke(ms, goNew);
                }
                else
                {
                    // An existing instance is kept as long as its size class still matches, so
                    // steady smoke is not rebuilt every call.
                    goOld = (GameObject)htSmokeSquares[ms.ToString()];
                    scriptSmokeGrenadeType scriptSmoke = goOld.GetComponent<scriptSmokeGrenadeType>();
                    if (scriptSmoke.SmokeGrenadeType != smokeType)
                    { // If I have to change from big to small, or viceversa
                        // The old instance is destroyed and the new one overwrites the same
                        // hashtable key inside PlaceSmoke(ms, go).
                        DestroyImmediate(goOld);
                        goOld = null;
                        goNew = GetSmokeGrenadeEffect(smokeType);
                        PlaceSmoke(ms, goNew);
                    }
                }
            }
        }

        // Keys are collected first and removed after the loop, because changing a Hashtable while
        // enumerating it makes the enumerator throw.
        List<string> itemsToRemove = new List<string>();
        // See if smoke has vanished from a square
        foreach (DictionaryEntry pair in htSmokeSquares)
        {
            goOld = (GameObject)pair.Value;
            scriptSmokeGrenadeType script = goOld.GetComponent<scriptSmokeGrenadeType>();
            // An instance counts as stale when the square stored on it by PlaceSmoke is not among
            // the squares found with smoke in this call.
            if (!squaresWithSmoke.Contains(script.ms))
            {
                DestroyImmediate(goOld);
                goOld = null;
                itemsToRemove.Add(pair.Key.ToString());
            }
        }

        foreach (string item in itemsToRemove)
        {
            htSmokeSquares.Remove(item);
        }
    }

    /// <summary>
    /// Binds the instance to its square, which the stale-smoke sweep relies on, places it at height
    /// 2 and activates it.
    /// </summary>
    private void PlaceSmoke(MapSquare ms, GameObject go)
    {
        scriptSmokeGrenadeType script = go.GetComponent<scriptSmokeGrenadeType>();
        script.ms = ms;

        Vector3 pos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(ms.Position.Micro_y, ms.Position.Micro_x);
        pos.y = 2f;
        go.transform.position = pos;

        go.SetActive(true);
        // The indexer adds the key or replaces the value, so this works both for new squares and
        // for size swaps.
        htSmokeSquares[ms.ToString()] = go;
    }

    /// <summary>
    /// Smoke instances come fresh from the CIM templates, outside the pool; only PlaceSmoke
    /// destroys them.
    /// </summary>
    private GameObject GetSmokeGrenadeEffect(eSmokeGrenadeType smokeType)
    {
        GameObject goNew = null;
        if (smokeType == eSmokeGrenadeType.Big)
            goNew = (GameObject)GameObject.Instantiate(game_world.CIM.SmokeGrenade);
        else
            goNew = (GameObject)GameObject.Instantiate(game_world.CIM.SmokeGrenadeSmall);
        return goNew;
    }

    /// <summary>
    /// Always hides the previous risk area first; a new one is placed at height 4.8 only when show
    /// is true and a square is given.
    /// </summary>
    public void Show_OpportunityFireRiskArea(bool show, MapSquare ms)
    {
        this.HideAll(eEffectTypes.MAP_AREAOUTSIDE_OPPFIRE);

        if (show && ms != null)
        {
            GameObject go = GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_OPPFIRE)[0];
            Vector3 pos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(ms.Position.Micro_y, ms.Position.Micro_x, UnitType.INFANTRY);
            pos.y = 4.8f;
            go.transform.position = pos;
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Clears destination and path markers of both sides plus the red, second green and
    /// opportunity-fire outlines; MAP_AREAOUTSIDE_GREEN is left alone.
    /// </summary>
    public void Hide_HighlightDestinationAreas()
    {
        HideAll(eEffectTypes.MAP_AREAINSIDE_US_TARGET);
        HideAll(eEffectTypes.MAP_AREAINSIDE_GER_TARGET);
        HideAll(eEffectTypes.MAP_SYMBOL_US_TARGET);
        HideAll(eEffectTypes.MAP_SYMBOL_GER_TARGET);
        HideAll(eEffectTypes.MAP_AREAOUTSIDE_RED);
        HideAll(eEffectTypes.MAP_AREAOUTSIDE_GREEN2);
        HideAll(eEffectTypes.MAP_AREAOUTSIDE_OPPFIRE);
    }

    public void Hide_HighlightStartAreas()
    {
        HideAll(eEffectTypes.MAP_AREAOUTSIDE_GREEN);
    }

    /// <summary>
    /// Outlines the unit's own squares, then the destination, then the path unless the game is in
    /// the deploy phase.
    /// </summary>
    public void Highlight_DestinationAreas(MapSquare destination, cGameUnit unit)
    {
        float dimension = 0.15f;
        int num = unit.unit.Length;

        // Length sets the number of start outlines: a two-square unit gets one on its current area
        // and one on its rear square.
        GameObject[] go1 = GetEffects(num, eEffectTypes.MAP_AREAOUTSIDE_GREEN);

        AnimateRotateObject scr = go1[0].GetComponent<AnimateRotateObject>();
        scr.Setup(unit.CurrentArea, game_world, dimension);

        // REAR
        if (num > 1)
        {
            scr = go1[1].GetComponent<AnimateRotateObject>();
            scr.Setup(unit.unit.Rear, game_world, dimension);
        }

        // Runs after the start outlines are placed; it does not hide MAP_AREAOUTSIDE_GREEN, so
        // those outlines stay.
        Hide_HighlightDestinationAreas();

        GameObject go2 = GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_GREEN2)[0];

        AnimateRotateObject scr2 = go2.GetComponent<AnimateRotateObject>();
        scr2.Setup(destination, game_world, dimension);

        // No path is drawn during deploy, when the unit is placed rather than moved.
        if (game_world.GAME_Scenario.gs.Phase != Phase.DEPLOY)
        {
            Highlight_MovementPath(destination, unit);
        }
    }

    /// <summary>
    /// Same start outlines as in Highlight_DestinationAreas. The unit's Length must be at least 1,
    /// since go1[0] is read.
    /// </summary>
    public void Highlight_StartAreas(cGameUnit unit)
    {
        float dimension = 0.15f;
        int num = unit.unit.Length;
        GameObject[] go1 = GetEffects(num, eEffectTypes.MAP_AREAOUTSIDE_GREEN);

        AnimateRotateObject scr = go1[0].GetComponent<AnimateRotateObject>();
        scr.Setup(unit.CurrentArea, game_world, dimension);

        // REAR
        if (num > 1)
        {
            scr = go1[1].GetComponent<AnimateRotateObject>();
            scr.Setup(unit.unit.Rear, game_world, dimension);
        }
    }

    /// <summary>
    /// Like Highlight_DestinationAreas without the start outlines and without the deploy-phase
    /// check.
    /// </summary>
    public void Highlight_Destination(MapSquare destination, cGameUnit unit)
    {
        Hide_HighlightDestinationAreas();

        GameObject go2 = GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_GREEN2)[0];

        float dimension = 0.15f;
        AnimateRotateObject scr2 = go2.GetComponent<AnimateRotateObject>();
        scr2.Setup(destination, game_world, dimension);

        Highlight_MovementPath(destination, unit);
    }

    /// <summary>
    /// Finds the move or assault whose destination matches on both micro coordinates, draws its
    /// path, and hides move symbols lying under the path.
    /// </summary>
    private void Highlight_MovementPath(MapSquare destination, cGameUnit unit)
    {
        MovementAction foundAction = null;
        foreach (MovementAction ma in current_moves)
        {
            if (ma.Destination.Position.Micro_x == destination.Position.Micro_x
                && ma.Destination.Position.Micro_y == destination.Position.Micro_y)
            {
                foundAction = ma;
                break;
            }
        }
        // Assaults are searched after moves with no guard, so an assault with the same destination
        // overrides a matching move.
        foreach (MovementAction ma in current_assaults)
        {
            if (ma.Destination.Position.Micro_x == destination.Position.Micro_x
                && ma.Destination.Position.Micro_y == destination.Position.Micro_y)
            {
                foundAction = ma;
                break;
            }
        }
        if (foundAction != null)
        {
            // Nothing is drawn when neither list holds a matching action.
            List<MovementData> path = foundAction.GetPath();
            int pathLength = path.Count;
            eEffectTypes eft1;
            eEffectTypes eft2;

            if (unit.unit.PlayerSide == PlayerSide.ALLIES)
            {
                eft1 = eEffectTypes.MAP_SYMBOL_US_TARGET;
                eft2 = eEffectTypes.MAP_AREAINSIDE_US_TARGET;
            }
            else
            {
                eft1 = eEffectTypes.MAP_SYMBOL_GER_TARGET;
                eft2 = eEffectTypes.MAP_AREAINSIDE_GER_TARGET;
            }

            // The hide-all overload clears the previous path before the new one is drawn.
            GameObject[] goInside = GetEffects(pathLength, eft2);

            GameObject[] goSymbol = GetEffects(pathLength, eft1);

            // This call hides every MAP_AREAOUTSIDE_GREEN2 instance, including the one the caller
            // just set on the destination; the outline is set up again on the last path step
            // below.
            GameObject goStart = GetEffects(1, eEffectTypes.MAP_AREAOUTSIDE_GREEN2)[0];

            MovementData prevStep = null;

            int i = 0;
            foreach (MovementData md in path)
            {

                float dimension = 1.45f;
                float dimension2 = 1.5f;

                AnimateRotateObject scr1 = goInside[i].GetComponent<AnimateRotateObject>();
                AnimateRotateObject scr2 = goSymbol[i].GetComponent<AnimateRotateObject>();
                scr1.Setup(md.Square, game_world, dimension);
                scr2.Setup(md.Square, game_world, dimension2);
                i++;
                prevStep = md;
            }

            float dimension3 = 0.15f;
            AnimateRotateObject scr = goStart.GetComponent<AnimateRotateObject>();
            // prevStep ends as the last step of the path, so the path must have at least one step.
            scr.Setup(prevStep.Square, game_world, dimension3);

            // hide symbols on path

            SHOW_SYMBOLSINPATH();

            // Every move symbol was shown again just above, so symbols hidden for an earlier path
            // come back; then, for each path square, the first symbol on that same square is
            // hidden.
            foreach (MovementData md in path)
            {
                if (goSymbolMoveAreas != null)
                {
                    foreach (GameObject item in goSymbolMoveAreas)
                    {
                        AnimateRotateObject scrTemp = item.GetComponent<AnimateRotateObject>();

                        MapSquare ms = scrTemp.ms;
                        if (scrTemp == null)
                        {
                            throw new Exception("SCR NULL");
                        }
                        if (ms == null)
                        {
                            throw new Exception("MS NULL");
                        }
                        if (md.Square.Position.Micro_x == ms.Position.Micro_x && md.Square.Position.Micro_y == ms.Position.Micro_y)
                        {
                            scrTemp.Hide();
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Throws on a null action; otherwise hands unit and action to AddGhost on the infantry
    /// simulator of this object.
    /// </summary>
    public void StartInfantrySimulationNew(MovementAction ma, cGameUnit unit)
    {
        if (ma == null)
        {
            throw new Exception("SELECTED ACTION IS NULL!");
        }

        scriptInfantrySimulator.AddGhost(unit,ma);
    }

    /// <summary>
    /// Calls Show on the animation script of every symbol in the last move batch; does nothing
    /// before any batch exists.
    /// </summary>
    public void SHOW_SYMBOLSINPATH()
    {
        if (goSymbolMoveAreas != null)
        {
            foreach (GameObject item in goSymbolMoveAreas)
            {
                AnimateRotateObject scrTemp = item.GetComponent<AnimateRotateObject>();

                scrTemp.Show();
            }
        }
    }

    /// <summary>
    /// Shows one direction-icon group at the first action's destination, height 4, with one child
    /// icon on for each action's final direction; a direction outside 0 to 7 throws.
    /// </summary>
    public void SHOW_TANK_ARROWS(List<MovementAction> dirs)
    {
        HideAll(eEffectTypes.MAP_MINITANKS);
        GameObject[] goArrows = GetEffects(1, eEffectTypes.MAP_MINITANKS);
        GameObject go = goArrows[0];
        Vector3 startPos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(dirs[0].Destination.Position.Micro_y, dirs[0].Destination.Position.Micro_x);
        startPos.y = 4f;

        go.transform.position = startPos;

        // All eight direction children are hidden first, so only the directions in dirs end up
        // visible.
        this.hideMiniTanks(go);

        go.SetActive(true);
        foreach(MovementAction ma in dirs){
            // Each branch passes the same value it tests, so direction n switches on child icon n.
            int di = ma.DirectionAfter.DirectionValue;

            if (di == 0)
                activateMiniTank(0, go, true, startPos);
            else if (di == 1)
                activateMiniTank(1, go, true, startPos);
            else if (di == 2)
                activateMiniTank(2, go, true, startPos);
            else if (di == 3)
                activateMiniTank(3, go, true, startPos);
            else if (di == 4)
                activateMiniTank(4, go, true, startPos);
            else if (di == 5)
                activateMiniTank(5, go, true, startPos);
            else if (di == 6)
                activateMiniTank(6, go, true, startPos);
            else if (di == 7)
                activateMiniTank(7, go, true, startPos);
            else
                throw new Exception("WTF");
        }
    }

    /// <summary>
    /// Same idea with the GO_TANK_MOVE group, whose children are matched by name in
    /// activateMiniTank2 and which may hold any number of children.
    /// </summary>
    public void SHOW_TANK_ARROWS2(List<MovementAction> dirs)
    {
        HideAll(eEffectTypes.GO_TANK_MOVE);
        GameObject goArrows = GetEffects(1, eEffectTypes.GO_TANK_MOVE)[0];
        GameObject go = goArrows;
        Vector3 startPos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(dirs[0].Destination.Position.Micro_y, dirs[0].Destination.Position.Micro_x);
        startPos.y = 4f;

        go.transform.position = startPos;
        Debug.Log("### DIRS: " + dirs.Count);
        this.hideMiniTanks2(go);

        go.SetActive(true);
        foreach (MovementAction ma in dirs)
        {
            int di = ma.DirectionAfter.DirectionValue;

            if (di == 0)
                activateMiniTank2(0, go, true, startPos);
            else if (di == 1)
                activateMiniTank2(1, go, true, startPos);
            else if (di == 2)
                activateMiniTank2(2, go, true, startPos);
            else if (di == 3)
                activateMiniTank2(3, go, true, startPos);
            else if (di == 4)
                activateMiniTank2(4, go, true, startPos);
            else if (di == 5)
                activateMiniTank2(5, go, true, startPos);
            else if (di == 6)
                activateMiniTank2(6, go, true, startPos);
            else if (di == 7)
                activateMiniTank2(7, go, true, startPos);
            else
                throw new Exception("WTF");
        }
    }

    /// <summary>
    /// Shows the directions a unit could be deployed in at target: each of the 8 directions that
    /// CanBeDeployedAt accepts gets its children switched on.
    /// </summary>
    public void SHOW_TANK_ARROWS2(MapSquare target, cGameUnit unit)
    {
        HideAll(eEffectTypes.GO_TANK_MOVE);
        GameObject goArrows = GetEffects(1, eEffectTypes.GO_TANK_MOVE)[0];
        GameObject go = goArrows;
        Vector3 startPos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(target.Position.Micro_y, target.Position.Micro_x);
        startPos.y = 4f;

        go.transform.position = startPos;

        this.hideMiniTanks2(go);

        go.SetActive(true);
        for(int i=0; i<8; i++){
            if (unit.unit.CanBeDeployedAt(target, new Direction45(i)))
            {
                activateMiniTank2(i, go, true, startPos);
            }
        }
    }

    public void HIDE_TANK_ARROWS2()
    {
        HideAll(eEffectTypes.GO_TANK_MOVE);
    }

    /// <summary>
    /// Hides every child of the group, however many there are.
    /// </summary>
    private void hideMiniTanks2(GameObject go)
    {
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;

            child.SetActive(false);
        }
    }

    /// <summary>
    /// Direction 3 switches on children named vehicle_rot_3 and MAP_AREAINSIDE_US3, compared
    /// case-insensitively; all matches are set, and a request to activate with no match throws.
    /// </summary>
    private void activateMiniTank2(int dir, GameObject go, bool active, Vector3 targetPos)
    {
        string tankArrow = "vehicle_rot_" + dir.ToString();
        string tankArrowTarget = "MAP_AREAINSIDE_US" + dir.ToString();

        bool bTrovato = false;
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.gameObject.name.ToUpper() == tankArrow.ToUpper())
            {
                Debug.Log("ACTIVATED " + i);
                child.SetActive(active);
                bTrovato = true;

            }

            if (child.gameObject.name.ToUpper() == tankArrowTarget.ToUpper())
            {
                Debug.Log("ACTIVATED " + i);
                child.SetActive(active);
                bTrovato = true;
            }
        }
        if (!bTrovato && active)
        {
            throw new Exception("wtf not activated the arrow " + dir);
        }
    }




    /// <summary>
    /// Hides only the first eight children, so the group needs at least eight.
    /// </summary>
    private void hideMiniTanks(GameObject go)
    {
        
        for(int i=0; i<=7; i++){
            GameObject child = go.transform.GetChild(i).gameObject;
            
            child.SetActive(false);
        }
    }

    /// <summary>
    /// Matches MODEL_MINIT_ followed by the direction among the first eight children,
    /// case-insensitively; when activating, the icon's Setup runs before the child is shown. Stops
    /// at the first match.
    /// </summary>
    private void activateMiniTank(int dir, GameObject go, bool active, Vector3 targetPos)
    {
        string tankArrow = "MODEL_MINIT_" + dir.ToString();
        bool bTrovato = false;
        for(int i=0; i<=7; i++){
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.gameObject.name.ToUpper() == tankArrow.ToUpper())
            {
                Debug.Log("ACTIVATED " + i);
                if (active)
                {
                    AnimateTankDirectionIcon scr = child.GetComponent<AnimateTankDirectionIcon>();
                    scr.Setup(targetPos);
                }
                child.SetActive(active);
                bTrovato = true;
                break;
            }
        }

        if (!bTrovato && active)
        {
            throw new Exception("wtf not activated the arrow " + dir);
        }
    }

    /// <summary>
    /// One triangle for each unit in units, each placed at the shooting action's target square.
    /// </summary>
    public void SHOW_TARGET_TRIS(cGameUnit[] units, ShootingAction sa)
    {
        // Cerca il tank target sulla mappa
        // Disegna un triangolino sotto lo shooting Area
        HideAll(eEffectTypes.TARGET_SELECTED_TRI);
        GameObject[] goTris = GetEffects(units.Length, eEffectTypes.TARGET_SELECTED_TRI);

        int count = 0;
        foreach (cGameUnit u in units)
        {
            goTris[count].transform.position = game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(sa.TargetSquare.Position.Micro_y, sa.TargetSquare.Position.Micro_x);
            goTris[count].SetActive(true);
            count++;
        }
    }

    /// <summary>
    /// Places one minitank icon for each action around the first destination, shifted toward its
    /// direction and turned to face it.
    /// </summary>
    public void SHOW_TANK_ARROWS_LAST(List<MovementAction> dirs)
    {
        HideAll(eEffectTypes.MAP_MINITANKS);
        GameObject[] goArrows = GetEffects(dirs.Count, eEffectTypes.MAP_MINITANKS);

        int c = 0;
        Vector3 startPos = game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(dirs[0].Destination.Position.Micro_y, dirs[0].Destination.Position.Micro_x);
        Debug.Log("DIRS: " + dirs.Count);
        Debug.Log("DIR " + dirs[0].Destination.Position.ToString() + " mx " + dirs[0].Destination.Position.Micro_y + "," + dirs[0].Destination.Position.Micro_x + "   pos " + startPos);

        foreach (MovementAction ma in dirs)
        {
            Debug.Log("DIR " + dirs[c].Destination.Position.ToString());

            goArrows[c].SetActive(true);
            
            Vector3 pos = Vector3.zero;

            float distance = 7.5f;
            float x = 0;
            float z = 0;
            float angle = 0;

            int i = ma.DirectionAfter.DirectionValue;

            // Axis directions move by 12 and diagonals by 10 on each axis; direction 1 gives x+10,
            // z-10 and 45 degrees, direction 0 gives z-12 and 0 degrees. The angle is 45 times the
            // direction; any other value leaves no offset and 0 degrees.
            float d = 12f;
            float v = d - 2f;
            if (i == 0)
            {
                z -= d;
                angle = 0;
            }
            else if (i == 1)
            {
                z -= v;
                x += v;
                angle = 45;
            }
            else if (i == 2)
            {
                x += d;
                angle = 90;
            }
            else if (i == 3)
            {
                x += v;
                z += v;
                angle = 135;
            }
            else if (i == 4)
            {
                z += d;
                angle = 180;
            }
            else if (i == 5)
            {
                z += v;
                x -= v;
                angle = 225;
            }
            else if (i == 6)
            {
                x -= d;
                angle = 270;
            }
            else if (i == 7)
            {
                z -= v;
                x -= v;
                angle = 315;
            }

            // Every icon sits at height 1.8, whatever the height of the destination position.
            pos = new Vector3(startPos.x + x, 1.8f, startPos.z + z);
            goArrows[c].transform.position = pos;
            goArrows[c].transform.rotation = Quaternion.Euler(0, angle, 0);
            c++;
            Debug.Log(pos);
        }
    }

    #endregion


    #region Assaults

    /// <summary>
    /// Starts the opening animation where both armies drop onto the map.
    /// </summary>
    public void DropUnitsFromTheSky()
    {
        StartCoroutine(this.AnimateDropUnitsFromTheSky());
    }

    IEnumerator AnimateDropUnitsFromTheSky()
    {

        // Yields once before the sequence starts.
        yield return new WaitForSeconds(0);

        // Every map tile is switched on and every unit of both players switched off, so units can
        // appear one by one.
        vMapManager mm = this.game_world.GAME_Scenario.MapManager;
        List<vMapComponent> tiles = mm.lstMapComponent;
        foreach (vMapComponent tile in tiles)
        {
            tile.gameObject.SetActive(true);
        }

        // start with units inactive
        for (int i = 0; i < 2; i++)
        {
            foreach (cGameUnit UNIT in game_world.PLAYERS[i].ARMY.Units)
            {
                UNIT.gameObject.SetActive(false);
            }
        }

        // The camera first jumps to a height of 300 over the map centre, then eases down to 160
        // over 4 seconds while the coroutine waits.
        Vector3 mapCenter = this.game_world.GAME_Scenario.MapManager.GetWholeMapCenter();
        this.game_world.CIM.cameraScript.scriptCamTest.GotoTarget(mapCenter, 0f, 300f);
        yield return new WaitForSeconds(0.1f);
        this.game_world.CIM.cameraScript.scriptCamTest.GotoTarget(mapCenter, 4f, 160f);
        yield return new WaitForSeconds(2.5f);

        // The smoke pool below is sized to the total number of units, because unitIdx runs across
        // both players.
        int totUnits = game_world.PLAYERS[0].ARMY.Units.Count + game_world.PLAYERS[1].ARMY.Units.Count;
        int unitIdx = 0;

        Vector3 germanSide = Vector3.zero;
        Vector3 americanSide = Vector3.zero;

        // The camera targets for each side are fixed grid squares that depend on the current
        // scenario name.
        if (Settings.SCENARIO_CURRENT_NAME == "TORLETRO2")
        {
            germanSide = this.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(6, 28);
            americanSide = this.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(18, 28);
        }
        else
        {
            germanSide = this.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(6, 18);
            americanSide = this.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(18, 18);
        }

        // Fetched once for all units; each unit receives its own entry.
        GameObject[] effects = this.GetEffects(totUnits, eEffectTypes.SmokeCubeLarge_INF);

        // activate rock fall & unit raising down
        for (int i = 0; i < 2; i++)
        {
            if (i == 0)
            {
                game_world.CIM.cameraScript.scriptCamTest.GotoTarget(germanSide, 1f, 130f);
            }
            else
            {
                game_world.CIM.cameraScript.scriptCamTest.GotoTarget(americanSide, 1f, 130f);
            }

            yield return new WaitForSeconds(0.3f);


            // Units appear 0.1 seconds apart, each with its own smoke, followed by a 2 second
            // pause before the other side.
            foreach (cGameUnit UNIT in game_world.PLAYERS[i].ARMY.Units)
            {
                UNIT.gameObject.SetActive(true);
                UNIT.RaiseDownFromTheSky(effects[unitIdx]);
                unitIdx++;
                yield return new WaitForSeconds(0.1f);
            }

            yield return new WaitForSeconds(2f);

        }

        Vector3 firstUnit = Vector3.zero;

        // The final camera target depends on the scenario name as well.
        if (Settings.SCENARIO_CURRENT_NAME == "PLAYTEST")
        {
            firstUnit = this.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(18, 28);
        }
        else
        {
            firstUnit = this.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(18, 18);
        }
        game_world.CIM.cameraScript.scriptCamTest.GotoTarget(firstUnit, 0.5f, 100f);
        yield return new WaitForSeconds(0.6f);

    }
  
    #endregion

    #region DEATH EFFECT
    /// <summary>
    /// Measures the angle between the tank's forward and the target on a 0 to 360 scale, then moves
    /// the scratch CUBE_Position half the collider length along that angle from the tank.
    /// </summary>
    private void CalcAngle_TEST(cGameUnit tank, cGameUnit target)
    {
        Vector3 tankTurretPosition = Vector3.zero;
        GameObject Cube_Position = GameObject.Find("CUBE_Position");
        Cube_Position.transform.position = tank.transform.position;
        Cube_Position.transform.rotation = tank.transform.rotation;
        tankTurretPosition = Cube_Position.transform.position;

        BoxCollider bc = tank.GetComponent<BoxCollider>();
        float TANKDIMENSION = bc.size.z;
        Debug.Log("HEI " + TANKDIMENSION);

        Vector3 targetPosition = target.transform.position;
        targetPosition.y = 1f;
        Vector3 vectorToTarget = targetPosition - tankTurretPosition;
        float angle = Vector3.Angle(vectorToTarget, Cube_Position.transform.forward);

        Vector3 tempPos = tank.transform.InverseTransformPoint(targetPosition);

        // Vector3.Angle is unsigned, so targets on the left (negative local x) are mirrored: 30
        // degrees to the left becomes 180 - 30 + 180 = 330.
        if (tempPos.x < 0)
        {
            angle = 180 - angle + 180;
        }

        Debug.Log("ANGOLO " + angle + " " + tempPos.x);

        Cube_Position.transform.position = tank.transform.position;
        Cube_Position.transform.rotation = tank.DraggableObject.transform.rotation;
        Cube_Position.transform.rotation = Quaternion.Euler(Cube_Position.transform.rotation.eulerAngles.x, angle, Cube_Position.transform.rotation.eulerAngles.z);
        Cube_Position.transform.Translate(0, 0, TANKDIMENSION/2);
        tankTurretPosition = Cube_Position.transform.position;
    }

	/// <summary>
	/// Hides the target at once and plays its death through one shared scene object named
	/// INF_EXPLODING_01, stretched to double depth for two-square units.
	/// </summary>
	public void CombatEffect_KILL_smallarms(cGameUnit target, cGameUnit killer)
    {
        target.gameObject.SetActive(false);
        GameObject goEffect = GameObject.Find("INF_EXPLODING_01");
        killer.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.rock_impact.ToString(), 0.3f, eSoundFade.None, 0f, 0);
        if (target.unit.Length == 2)
            goEffect.transform.localScale = new Vector3(1f,1f,2f);
        else
            goEffect.transform.localScale = new Vector3(1f, 1f, 1f);
        scriptAnimateUnitExplode scr = goEffect.GetComponent<scriptAnimateUnitExplode>();
        scr.Explode(target, "Explo2");
		
	}
	/// <summary>
	/// Infantry and other units use different shared explosion objects; the target is hidden before
	/// the explosion plays.
	/// </summary>
	public void CombatEffect_KILL_explosive(cGameUnit target)
    {
        target.gameObject.SetActive(false);
		string tipoEffect = string.Empty;
		if(target.unit.UnitType == UnitType.INFANTRY)
			tipoEffect = "INF_EXPLODING_01";
		else
			tipoEffect = "TANK_EXPLODING_01";
		

		 GameObject goEffect = GameObject.Find(tipoEffect);
		scriptAnimateUnitExplode scr = goEffect.GetComponent<scriptAnimateUnitExplode>();
		scr.Explode(target, "Explode");
		
	}
	/// <summary>
	/// Waits a random delay between 0 and maxDelay, then activates the effect and plays the sound;
	/// used to stagger muzzles, lines and impacts.
	/// </summary>
	IEnumerator ActivateEffectOnDelay(GameObject effect, float maxDelay, string soundTipo, string soundName, float pitchMod)
	{
        
		float delay = UnityEngine.Random.Range(0, maxDelay);
		yield return new WaitForSeconds(delay);
		
		effect.SetActive(true);
		Utilities.soundManager.PlaySound(soundTipo, soundName, pitchMod);
	}

	/// <summary>
	/// Same as above, but the sound plays through the given AudioSource.
	/// </summary>
	IEnumerator ActivateEffectOnDelay(GameObject effect, float maxDelay, string soundTipo, string soundName, float pitchMod, AudioSource audioSource)
	{
		
		float delay = UnityEngine.Random.Range(0, maxDelay);
		yield return new WaitForSeconds(delay);
		
		effect.SetActive(true);
		Utilities.soundManager.PlaySound(soundTipo, soundName, pitchMod, audioSource);
	}
	
	
	
	/// <summary>
	/// Each trail flies a four-point curve from near the attacker to its grenade, launched 0.05
	/// seconds apart; then the grenades go off one by one with a camera shake. trails must not be
	/// longer than grenades, since grenades[i] is read for each trail.
	/// </summary>
	IEnumerator Animate_LaunchSmallGrenades(GameObject[] grenades, GameObject[] trails, cGameUnit attacker, utilityAnimationInfo animInfo)
	{

        for(int i=0; i<trails.Length; i++){
			// Preparo il path per la rocket trail
			Vector3[] path = new Vector3[4];
			path[0] = attacker.DraggableObject.transform.position;
			// Integer Random.Range excludes its upper bound, so the start shifts by -5 to 4 on x
			// and z.
			path[0].x += UnityEngine.Random.Range(-5,5);
			path[0].z += UnityEngine.Random.Range(-5,5);
			path[3] = grenades[i].transform.position;
			// Control points at 40% and 60% of the straight line are lifted to height 50 to give
			// the trail its arc; the flight takes 3 seconds.
			path[1] = Vector3.Lerp(path[0], path[3], 0.4f);
			path[1].y = 50;
			path[2] = Vector3.Lerp(path[0], path[3], 0.6f);
			path[2].y = 50;

            trails[i].SetActive(true);
            trails[i].transform.position = path[0];
            iTween.MoveTo(trails[i], iTween.Hash("path", path, "time", 3.0f, "movetopath", true));
			
			yield return new WaitForSeconds(0.05f);

        }

        foreach(GameObject grenade in grenades){
			
			grenade.SetActive(true);
			grenade.GetComponent<AudioSource>().Play();
			Settings.GAMEWORLD.CIM.cameraScript.ShakeNormal();
			
			yield return new WaitForSeconds(0.15f + UnityEngine.Random.Range(-0.5f, 0.5f));
	    }


		// The caller is released before the 3 second cleanup, so the impacts and trails keep
		// playing while the game moves on.
		animInfo.finished = true;

		yield return new WaitForSeconds(3f);
		this.HideAll(eEffectTypes.go_SmallGrenadeImpact);
        this.HideAll(eEffectTypes.Rocket_Trail);

	}
    #endregion


    /// <summary>
    /// Runs the infantry fire routine with bullet impacts at height 4.
    /// </summary>
    public void Fire_Infantry(cGameUnit unit, cGameUnit defender, eCombatResult result, UnitWeapon weapon)
    {
        StartCoroutine(this.routine_GenericFireInfantry(unit, defender, result, 4f, weapon));
    }

	/// <summary>
	/// Plays up to three recoil cycles: the shooter lunges forward, muzzles and lights flash,
	/// tracer lines and ground impacts appear, the target is pushed back; finally the shooter's
	/// rotation is restored and the used effect types are hidden.
	/// </summary>
	IEnumerator routine_GenericFireInfantry(cGameUnit unit, cGameUnit defender, eCombatResult result, float bulletImpactHeight, UnitWeapon weapon)
	{

        Vector3 origPosition = unit.DraggableObject.transform.position;
        Vector3 origRotation = unit.DraggableObject.transform.rotation.eulerAngles;
        Vector3 defenderPosition = defender.DraggableObject.transform.position;

        int numFires = 0;
        Vector3[] firePos;
        // Muzzle points come from the unit's animation info when it has any; otherwise four points
        // are made within 4 units of the unit at height 1.2.
        if (unit.InfantryAnimationInfo.currentSideMuzzleFlashPos.Length > 0)
        {
            numFires = unit.InfantryAnimationInfo.currentSideMuzzleFlashPos.Length;
            firePos = unit.InfantryAnimationInfo.currentSideMuzzleFlashPos;
        }
        else
        {
            numFires = 4;

            firePos = new Vector3[numFires];
            Vector3 posTemp = Vector3.zero;
            for (int i = 0; i < numFires; i++)
            {
                posTemp = origPosition;
                posTemp.x += UnityEngine.Random.Range(-4f, 4f);
                posTemp.z += UnityEngine.Random.Range(-4f, 4f);
                firePos[i] = posTemp;
                firePos[i].y = 1.2f;

            }
        }

        Vector3 rel1 = origPosition - defender.DraggableObject.transform.position;
        float angle1 = Vector3.Angle(rel1, new Vector3(0, 0, 1));
        Debug.Log("ANGOLO 1 PRIMA " + angle1);

        if(unit.DraggableObject.transform.position.x >= defender.DraggableObject.transform.position.x)
        {
            angle1 = -angle1;
        }

        Vector3 rot = Vector3.zero;
        rot.y = angle1 + 180;

        Debug.Log("INF ANGLE " + angle1);

        yield return new WaitForSeconds(0.31f);
		
		string bulletSoundName = string.Empty;
        string fireSoundName = string.Empty;

        eEffectTypes effectMuzzle;
        eEffectTypes effectLight;
        eEffectTypes effectGround;

        // Machine guns and other weapons use different muzzle, light and sound; a FAIL result
        // swaps the impact effect and the bullet sound for the miss variants.
        if (weapon.WeaponType == eWeaponType.MachineGunInf)
        {
            effectMuzzle = eEffectTypes.machinegunAutoMuzzleFire_v1;
            fireSoundName = eSoundsGUNS.S0003_machine_gun_03_loop.ToString();
            effectLight = eEffectTypes.PointLight_LVMG;
            if (result == eCombatResult.FAIL)
            {
                effectGround = eEffectTypes.groundImpact1_FAIL;
                bulletSoundName = eSoundsGUNS.S008723971_bullet_pass.ToString();
            }
            else
            {
                effectGround = eEffectTypes.groundImpact1;
                bulletSoundName = eSoundsGUNS.S008723845_bullet_impact.ToString();
            } 
        }
        else
        {
            effectMuzzle = eEffectTypes.PistolMuzzleFire_INF;
            fireSoundName = eSoundsGUNS.S0003_gun_1_shot_1.ToString();
            effectLight = eEffectTypes.PointLight_INF;
            if (result == eCombatResult.FAIL)
            {
                effectGround = eEffectTypes.WFX_Explosion_StarSmoke_FAIL;
                bulletSoundName = eSoundsGUNS.S008723971_bullet_pass.ToString();
            }
            else
            {
                effectGround = eEffectTypes.WFX_Explosion_StarSmoke_DAMAGE;
                bulletSoundName = eSoundsGUNS.S008723845_bullet_impact.ToString();
            }
        }

        float targetRecoilDistance = 0;
		GameObject[] eff_ground = null;
		float numRecoils = 0f;
		// Hit results push the target 4.5 over 3 cycles and FAIL pushes it 1 over 2; any other
		// result leaves 0 cycles, so only the final rotation and cleanup run.
		if(result == eCombatResult.DAMAGE || result == eCombatResult.KILL || result == eCombatResult.SUPPRESSIONMARKERS)
		{
			
			targetRecoilDistance = 4.5f;
			numRecoils = 3;
		}
        else if (result == eCombatResult.FAIL)
        {
			targetRecoilDistance = 1;
			numRecoils = 2;
		}
		
		eff_ground = GetEffects(numFires, effectGround);

        float distance = Vector3.Distance(origPosition, defenderPosition);
        Debug.Log("DISTANCE " + distance);

        // CUBE_Position2 is a scene object used as a scratch transform: moved onto a unit and
        // translated along its rotation to work out the lunge and push destinations.
        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
		cubePos2.transform.position = unit.DraggableObject.transform.position;
		cubePos2.transform.rotation = unit.DraggableObject.transform.rotation;
		cubePos2.transform.Translate(0,0,10f);
        Vector3 origPos = unit.DraggableObject.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;
		
		cubePos2.transform.position = defender.DraggableObject.transform.position;
        cubePos2.transform.rotation = defender.DraggableObject.transform.rotation;
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);
        Vector3 origPosTarget = defender.DraggableObject.transform.position;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;
		
		
		float time1 = 0.1f;
		float time2 = 0.2f;
		
		GameObject[] eff_muzzle = GetEffects(numFires, effectMuzzle);
		GameObject[] eff_light = GetEffects(numFires, effectLight);
			
		// numRecoils is a float here, so r is compared against it as a float.
		for(int r=0; r<numRecoils; r++){
						
			iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", firingUnitDestination, "time", time1, "easetype", iTween.EaseType.easeInCirc));
			
			// The hide-all overload hides the muzzles and lights of the previous cycle before new
			// ones are fetched and parented to the shooter.
			eff_muzzle = GetEffects(numFires, effectMuzzle);
			eff_light = GetEffects(numFires, effectLight);
			for(int i=0; i<numFires; i++){
				eff_muzzle[i].transform.parent = unit.DraggableObject.transform;
				eff_muzzle[i].transform.localPosition = firePos[i];
				eff_muzzle[i].transform.rotation = unit.DraggableObject.transform.rotation;
				StartCoroutine(this.ActivateEffectOnDelay(eff_muzzle[i], 0.075f, null, null, 0f));

                eff_light[i].transform.parent = unit.DraggableObject.transform;
                eff_light[i].transform.localPosition = firePos[i];
                eff_light[i].SetActive(true);

                unit.gameUnitSound.PlaySound("GUNS", fireSoundName, 0.3f, eSoundFade.None, 0f, i);
			}
			
			

            // linee di spari
            GameObject[] eff_lines = GetEffects(numFires, eEffectTypes.baseLineEffect_INF);
            float baseLen = 42;
            // Tracer lines are stretched along z by distance over 42, so a target 84 away gives a
            // scale of 2.
            float scale = distance / baseLen;

            Vector3 lanePos = ((origPosition + defenderPosition) / 10f);

			
			for(int i=0; i<numFires; i++){
				eff_lines[i].transform.position = eff_muzzle[i].transform.position;
				eff_lines[i].transform.localScale = new Vector3(1f, 1f, scale);
                eff_lines[i].transform.rotation = unit.DraggableObject.transform.rotation;
                // Random.Range(0, 10) yields 0 to 9; values below 4 skip the line, so each tracer
                // shows with a 60% chance.
                int rndDir = UnityEngine.Random.Range(0, 10);
                bool activate = true;
                if (rndDir < 4)
                {
                    activate = false;
                }
                
                if (activate)
                {
                    StartCoroutine(this.ActivateEffectOnDelay(eff_lines[i], 0.04f, null, null, 0f));
                }
                

			}
			
			
			
			yield return new WaitForSeconds(0.2f);
			Vector3 posTemp = Vector3.zero;
			// Impacts land within 4 units of the defender on x and z, at bulletImpactHeight.
			for(int i=0; i<numFires; i++){
				posTemp = defenderPosition;
				posTemp.x += UnityEngine.Random.Range(-4f, 4f);
                posTemp.z += UnityEngine.Random.Range(-4f, 4f);
                posTemp.y = bulletImpactHeight;
				eff_ground[i].transform.position = posTemp;
				StartCoroutine(this.ActivateEffectOnDelay(eff_ground[i], 0, null, null, 0f, unit.gameObject.GetComponent<AudioSource>()));
 
			}
			
			iTween.MoveTo(defender.DraggableObject, iTween.Hash("position", targetDestination, "time", time1, "easetype", iTween.EaseType.easeInCirc));
			// Pauses shorten slightly on later cycles: 0.02 seconds less per cycle index.
			float wait = UnityEngine.Random.Range(0.05f, 0.3f) - 0.02f * r;

            iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", origPos, "time", time2, "easetype", iTween.EaseType.easeOutCirc));

            // On the last cycle the bullet sound plays three times, spaced 0.12, 0.11 and 0.06
            // seconds.
            if (r == numRecoils - 1)
            {

                yield return new WaitForSeconds(0.12f);
                defender.gameUnitSound.PlaySound("GUNS", bulletSoundName, 0.3f, eSoundFade.None, 0f, 0);

                yield return new WaitForSeconds(0.11f);
                defender.gameUnitSound.PlaySound("GUNS", bulletSoundName, 0.3f, eSoundFade.None, 0f, 0);

                yield return new WaitForSeconds(0.06f);
                defender.gameUnitSound.PlaySound("GUNS", bulletSoundName, 0.3f, eSoundFade.None, 0f, 0);

            }



            for (int i = 0; i < numFires; i++)
            {
                eff_lines[i].SetActive(false);
                eff_light[i].SetActive(false);
                eff_ground[i].SetActive(false);
            }

			yield return new WaitForSeconds(wait);
			
			
			iTween.MoveTo(defender.DraggableObject, iTween.Hash("position", origPosTarget, "time", time2, "easetype", iTween.EaseType.easeInCirc));

            
        }
		
		// The shooter's rotation is eased back to its value from before the routine.
		yield return new WaitForSeconds(0.5f);
        iTween.RotateTo(unit.DraggableObject, iTween.Hash("rotation", origRotation, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(1.5f);
		
		// Hides the pooled types used, including effects still waiting on a delayed activation.
		this.HideAll(effectMuzzle);
        this.HideAll(effectLight);
        this.HideAll(effectGround);

	}


    // mitraglierie sui mezzi
    public void Fire_LV_MG(cGameUnit lv, cGameUnit target, eCombatResult result)
    {
        StartCoroutine(this.routine_Generic_LV_MG(lv, target, result));
    }
    /// <summary>
    /// Vehicle machine gun: turns the turret toward the target, then runs 2 or 3 bursts with a
    /// fixed muzzle and light, scattered impacts and a knock-back of the target.
    /// </summary>
    IEnumerator routine_Generic_LV_MG(cGameUnit lv, cGameUnit target, eCombatResult result)
    {

        float targetRecoilDistance = 0;
        GameObject[] fire_groundimpacts = null;
        string bulletSoundName = string.Empty;
        int numRecoils = 0;


        // Any non-FAIL result counts as a hit: 4 impact effects, knock-back 5 and 3 bursts; FAIL
        // uses the miss impacts, 2.5 and 2 bursts.
        if (result != eCombatResult.FAIL)
        {
            fire_groundimpacts = GetEffects(4, eEffectTypes.groundImpact1);
            targetRecoilDistance = 5f;
            bulletSoundName = eSoundsGUNS.S008723875_bullet_impact.ToString();
            numRecoils = 3;
        }
        else if (result == eCombatResult.FAIL)
        {
            fire_groundimpacts = GetEffects(4, eEffectTypes.groundImpact1_FAIL);
            bulletSoundName = eSoundsGUNS.S008723961_bullet_pass.ToString();
            targetRecoilDistance = 2.5f;
            numRecoils = 2;
        }



        Vector3 origRotation = lv.DraggableObject.transform.rotation.eulerAngles;
        Vector3 posStart = Vector3.zero;
        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = lv.DraggableObject.transform.position;
        cube.transform.rotation = lv.DraggableObject.transform.rotation;
        posStart = cube.transform.position;

        Vector3 posTarget = target.DraggableObject.transform.position;
        posTarget.y = 1f;

        // angle1 is the world yaw toward the target: a target due +x gives 90, due -x gives 90
        // negated to -90 because the vehicle's x is greater, due +z gives 0.
        Vector3 rel1 = posTarget - posStart;
        float angle1 = Vector3.Angle(rel1, new Vector3(0, 0, 1));
        Debug.Log("ANGOLO 1 PRIMA " + angle1);


        if (lv.DraggableObject.transform.position.x >= target.DraggableObject.transform.position.x)
        {
            angle1 = -angle1;
        }

        Vector3 rel = posTarget - posStart;
        float angle = Vector3.Angle(rel, cube.transform.forward);
        Vector3 p = lv.DraggableObject.transform.InverseTransformPoint(posTarget);
        Debug.Log("ANGOLO PRIMA " + angle + " " + p.x);

        // angle is the yaw relative to the vehicle's own facing, mirrored to 0 to 360 when the
        // target lies on its left, and is what the turret rotates to.
        if (p.x < 0)
        {
            angle = 180 - angle + 180;
        }
        Debug.Log("ANGOLO DOPO  " + angle + " " + p.x);

        cube.transform.position = lv.DraggableObject.transform.position;
        // The muzzle sits 2 units ahead along the world yaw, 1.5 above the target's height; the
        // light sits 5 units ahead at height 2.2.
        cube.transform.rotation = Quaternion.Euler(0, angle1, 0);
        cube.transform.Translate(0, 0, 2f);
        posStart = cube.transform.position;

        GameObject fire_muzzle = GetEffects(1, eEffectTypes.machinegunAutoMuzzleFire_v1)[0];
        GameObject fire_light = GetEffects(1, eEffectTypes.PointLight_LVMG)[0];

        Vector3 muzzlePos = posStart;
        muzzlePos.y = target.transform.position.y + 1.5f;
        fire_muzzle.SetActive(false);
        fire_muzzle.transform.position = muzzlePos;
        fire_muzzle.transform.localRotation = Quaternion.Euler(0, angle1, 0);



        cube.transform.position = lv.DraggableObject.transform.position;
        cube.transform.rotation = Quaternion.Euler(0, angle1, 0);
        cube.transform.Translate(0, 0, 5f);

        Vector3 lightPos = cube.transform.position;
        lightPos.y = 2.2f;
        fire_light.SetActive(false);
        fire_light.transform.position = lightPos;


        // The turret turns in local space over 1 second, and the routine waits 1.1 seconds so the
        // bursts start after it arrives.
        GameObject turret = lv.Tank_Turret;
        Vector3 rot = turret.transform.rotation.eulerAngles;
        rot.y = angle;
        Debug.Log("TURRET ANGLE " + angle);
        iTween.RotateTo(turret, iTween.Hash("rotation", rot, "time", 1f, "islocal", true));

        yield return new WaitForSeconds(1.1f);

        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        // The vehicle recoils 4 units back along the yaw and the target is pushed
        // targetRecoilDistance further along the same line.
        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = lv.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle1, 0);
        cubePos2.transform.Translate(0, 0, -4f);
        Vector3 origPos = lv.DraggableObject.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;

        cubePos2.transform.position = target.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle1, 0);
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);
        Vector3 origPosTarget = target.DraggableObject.transform.position;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;


        float time1 = 0.25f;
        float time2 = 0.15f;

        // Each burst: the vehicle lunges, muzzle and light turn on, impacts scatter, the target is
        // knocked back and returns, then the effects turn off.
        for (int r = 0; r < numRecoils; r++)
        {

            iTween.MoveTo(lv.DraggableObject, iTween.Hash("position", firingUnitDestination, "time", time1, "easetype", iTween.EaseType.easeInCirc));

            fire_muzzle.SetActive(true);
            fire_light.SetActive(true);
            lv.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S0003_machine_gun_03_loop.ToString(), 0f, eSoundFade.None, 0f, 0);
            yield return new WaitForSeconds(time1);

            int numFires = fire_groundimpacts.Length;
            Debug.Log(numFires + " FIRES");
            for (int i = 0; i < numFires; i++)
            {
                // Both offsets get one common sign: 6 to 9 (40%) gives +1, 0 to 5 gives -1; the
                // translate runs in the scratch cube's frame, so offsets follow its current
                // rotation.
                float rndX = UnityEngine.Random.Range(1f, 4f);
                float rndZ = UnityEngine.Random.Range(1f, 4f);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                {
                    rndDir = 1;
                }
                else
                {
                    rndDir = -1;
                }
                cube.transform.position = posTarget;
                cube.transform.Translate(rndX * rndDir, 1.2f, rndZ * rndDir);
                fire_groundimpacts[i].transform.position = cube.transform.position;
                StartCoroutine(this.ActivateEffectOnDelay(fire_groundimpacts[i], 0.1f, "GUNS", bulletSoundName, 0f));
            }

            // The return move is queued with a 0.2 second delay, so the target springs back right
            // after the 0.15 second push.
            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", targetDestination, "time", 0.15f, "easetype", iTween.EaseType.easeInCirc));
            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", origPosTarget, "delay", 0.2f, "time", 0.2f, "easetype", iTween.EaseType.easeOutCirc));

            float wait = UnityEngine.Random.Range(0.2f, 0.5f);
            iTween.MoveTo(lv.DraggableObject, iTween.Hash("position", origPos, "time", time2, "easetype", iTween.EaseType.easeOutCirc));

            yield return new WaitForSeconds(0.15f);
            fire_light.SetActive(false);

            // The muzzle stays on for three quarters of a random 0.2 to 0.5 second pause.
            yield return new WaitForSeconds((wait / 4f) * 3f);

            fire_muzzle.SetActive(false);

            for (int i = 0; i < numFires; i++)
            {
                fire_groundimpacts[i].SetActive(false);
            }

        }

        yield return new WaitForSeconds(.5f);
    }


    // fa sparare bazooka al fanteria
    public void Fire_Bazooka(cGameUnit infantry, cGameUnit target, eCombatResult result)
    {
        StartCoroutine(this.routine_Fire_Bazooka(infantry, target, result));
    }

    /// <summary>
    /// Turns the infantry by angle1 plus 180 degrees, fires one projectile along the world yaw
    /// toward the target, then shows an impact and knock-back before turning back.
    /// </summary>
    IEnumerator routine_Fire_Bazooka(cGameUnit infantry, cGameUnit target, eCombatResult result)
    {

        Vector3 origRotation = infantry.DraggableObject.transform.rotation.eulerAngles;
        Vector3 posStart = infantry.DraggableObject.transform.position;
        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = infantry.DraggableObject.transform.position;
        cube.transform.rotation = infantry.DraggableObject.transform.rotation;
        posStart = cube.transform.position;

        Vector3 posTarget = target.DraggableObject.transform.position;
        posTarget.y = 2.2f;

        Vector3 rel1 = posTarget - posStart;
        float angle1 = Vector3.Angle(rel1, new Vector3(0, 0, 1));
        Debug.Log("ANGOLO 1 PRIMA " + angle1);


        if (infantry.DraggableObject.transform.position.x >= target.DraggableObject.transform.position.x)
        {
            angle1 = -angle1;
        }

        Vector3 rel = posTarget - posStart;
        float angle = Vector3.Angle(rel, cube.transform.forward);
        Vector3 p = infantry.DraggableObject.transform.InverseTransformPoint(posTarget);
        Debug.Log("ANGOLO PRIMA " + angle + " " + p.x);

        if (p.x < 0)
        {
            angle = 180 - angle + 180;
        }
        Debug.Log("ANGOLO DOPO  " + angle + " " + p.x);


        Vector3 rot = Vector3.zero;
        rot.y = angle1 + 180;

        Debug.Log("INF ANGLE " + angle);
        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", rot, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(0.4f);

        float targetRecoilDistance = 0;
        GameObject eff_ground = null;
        string soundImpactName = string.Empty;
        // Only DAMAGE, KILL and NOTHING set eff_ground; any other result leaves it null and no
        // impact is shown.
        if (result == eCombatResult.DAMAGE || result == eCombatResult.KILL)
        {

            targetRecoilDistance = -3f;
            eff_ground = GetEffects(1, eEffectTypes.Explosion_02_TANK)[0];
            soundImpactName = eSoundsGUNS.S025679622_explosion_8.ToString();
        }
        else if (result == eCombatResult.FAIL)
        {

            targetRecoilDistance = -0.5f;
            eff_ground = GetEffects(1, eEffectTypes.Explosion_02_TANK_FAIL)[0];
            soundImpactName = eSoundsGUNS.S008723888_bullet_impact.ToString();
        }



        // The projectile is the sniperBullet effect, moved with iTween and stopped first so an
        // earlier tween on the same pooled object does not interfere.
        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = infantry.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, 5f);
        Vector3 origPos = infantry.DraggableObject.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;

        cubePos2.transform.position = target.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);
        Vector3 origPosTarget = target.transform.position;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;

        float time1 = 0.1f;
        float time2 = 0.2f;
        float numRecoils = 1f;

        for (int r = 0; r < numRecoils; r++)
        {

            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", firingUnitDestination, "time", time1, "easetype", iTween.EaseType.easeInCirc));

            // muzzle
            Vector3 firePos = Vector3.zero;
            firePos.y = 2.2f;
            GameObject eff_muzzle = GetEffects(1, eEffectTypes.sniperMuzzleFire)[0];
            GameObject eff_light = GetEffects(1, eEffectTypes.PointLight_INF)[0];


            for (int i = 0; i < 1; i++)
            {
                eff_muzzle.transform.parent = infantry.transform;
                eff_muzzle.transform.localPosition = new Vector3(0, 2.2f, -4f);
                eff_muzzle.transform.rotation = Quaternion.Euler(new Vector3(0, angle1, 0));
                StartCoroutine(this.ActivateEffectOnDelay(eff_muzzle, 0.075f, null, null, 0f));

                eff_light.transform.parent = infantry.transform;
                eff_light.transform.localPosition = new Vector3(0, 2.2f, 0);
                eff_light.SetActive(true);
                infantry.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S027089720_bazooka.ToString(), 0.3f, 0);
            }

            yield return new WaitForSeconds(0.05f);

            GameObject sniperBullet = GetEffects(1, eEffectTypes.sniperBullet)[0];
            Vector3 rocketPos = posStart;
            rocketPos.y = 2.2f;
            sniperBullet.SetActive(true);
            sniperBullet.transform.rotation = Quaternion.Euler(0, angle1, 0);
            sniperBullet.transform.position = rocketPos;

            float dist = Vector3.Distance(posStart, posTarget);
            // Flight time is the distance over 100 with a floor of 0.3: 20 units give 0.2, raised
            // to 0.3; 80 units give 0.8.
            float rocketTime = dist / 100;

            if (rocketTime < 0.3f)
                rocketTime = 0.3f;


            iTween.Stop(sniperBullet.gameObject);
            iTween.MoveTo(sniperBullet.gameObject, iTween.Hash("position", posTarget, "time", rocketTime, "easetype", iTween.EaseType.easeInSine));


            float waitPreEnd = 0.5f;
            yield return new WaitForSeconds(waitPreEnd);

            eff_muzzle.SetActive(false);
            eff_light.SetActive(false);

            yield return new WaitForSeconds(rocketTime - waitPreEnd);
            sniperBullet.SetActive(false);


            // eff_ground is set only for hit and FAIL results; the guard skips the impact for any
            // other result.
            for (int i = 0; i < 1 && eff_ground != null; i++)
            {
                float rndX = UnityEngine.Random.Range(0.5f, 4f);
                float rndZ = UnityEngine.Random.Range(0.2f, 4f);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                {
                    rndDir = 1;
                }
                else
                {
                    rndDir = -1;
                }
                cube.transform.position = posTarget;
                cube.transform.Translate(rndX * rndDir, 1.2f, rndZ * rndDir);
                eff_ground.transform.position = cube.transform.position;
                StartCoroutine(this.ActivateEffectOnDelay(eff_ground, 0.08f, "GUNS", soundImpactName, 0.1f));
            }

            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", targetDestination, "time", time1, "easetype", iTween.EaseType.easeInCirc));
            float wait = UnityEngine.Random.Range(0.05f, 0.3f) - 0.02f * r;
            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", origPos, "time", time2, "easetype", iTween.EaseType.easeOutCirc));
            yield return new WaitForSeconds(wait);

            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", origPosTarget, "time", time2, "easetype", iTween.EaseType.easeInCirc));
        }

        yield return new WaitForSeconds(0.5f);
        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", origRotation, "time", 0.3f, "islocal", true));
       

    }

    /// <summary>
    /// Turns a destroyed vehicle into a wreck: clears suppression markers, re-places it on its
    /// square, swaps in the current side's material and hides turret and fire modifiers before
    /// starting the wreck fire.
    /// </summary>
    public void ActivateWreckForVehicle(cGameUnit targetUnit)
    {
        targetUnit.scriptGameUnitMarkers.RemoveAllSuppressionMarkers();
        targetUnit.gameObject.SetActive(true);
        targetUnit.PlaceInSquare(true);

        string texture = targetUnit.unit.CurrentSide.Texture;
        // The material comes from Resources under GAME_MATERIALS with the current side's texture
        // name.
        Material mat = (Material)Resources.Load("GAME_MATERIALS/" + texture);
        targetUnit.gameObject.renderer.material = mat;

        if(targetUnit.Tank_Turret != null){
            targetUnit.Tank_Turret.SetActive(false);
        }

        // The fire-modifier child is optional and is hidden only when present.
        Transform goFireMods = targetUnit.DraggableObject.transform.FindChild("go_firemodsNew");
        if (goFireMods != null)
        {
            GameObject goFireMod = targetUnit.DraggableObject.transform.FindChild("go_firemodsNew").gameObject;
            goFireMod.SetActive(false);

        }

        targetUnit.gameObject.AddComponent<AnimateUnitTransparent>();
        // Starting the wreck fire also switches off any damage smoke on the unit.
        this.ActivateVehicleWreckFire(targetUnit);
        targetUnit.UpdateWreckDamageMarker();
    }

    /// <summary>
    /// Shows a destroyed building with its ruin material from Resources, adds the transparency
    /// script and hides its damage marker.
    /// </summary>
    public void ActivateRuineForBuilding(cGameBuilding targetBuilding)
    {
        targetBuilding.gameObject.SetActive(true);

        string ruinTeture = targetBuilding.building.Texture_Ruine;
        Material mat = (Material)Resources.Load("GAME_MATERIALS/" + ruinTeture);

        targetBuilding.gameObject.renderer.material = mat;
        targetBuilding.gameObject.AddComponent<AnimateUnitTransparent>();
        targetBuilding.HideDamageMarker();

    }

    // lancia un po di granate nemiche sull'unità target senza risultati di attacco
    public void Unit_LaunchSmallGrenades(int howMany, cGameUnit target, cGameUnit attacker, utilityAnimationInfo animInfo)
    {
        // howMany must be at least 1; for zero GetEffects returns null and grenades.Length throws.
        // Both fetches hide earlier grenades and trails first.
        GameObject[] grenades = GetEffects(howMany, eEffectTypes.go_SmallGrenadeImpact, true);
        GameObject[] trails = GetEffects(howMany, eEffectTypes.Rocket_Trail, true);

        Vector3[] pos = new Vector3[howMany];


        for (int i = 0; i < grenades.Length; i++)
        {
            pos[i].y = 4.5f;
            // Grenades land within -5 to 4 units of the target on x and z (integer Range excludes
            // the upper bound), at height 4.5.
            pos[i].x = target.DraggableObject.transform.position.x + UnityEngine.Random.Range(-5, 5);
            pos[i].z = target.DraggableObject.transform.position.z + UnityEngine.Random.Range(-5, 5);
        }

        for (int i = 0; i < grenades.Length; i++)
        {
            grenades[i].transform.position = pos[i];
        }


        StartCoroutine(this.Animate_LaunchSmallGrenades(grenades, trails, attacker, animInfo));
    }

    /// <summary>
    /// Draws the shadow along the same line as the arrow.
    /// </summary>
    public void DrawMirino(Vector3 start, Vector3 target, eFireTargetResult res, bool unitLockedChanged, int mainDirection, eArrowType arrowType, bool drawMirino)
    {
        this.DrawMirino(start, target, start, target, res, unitLockedChanged, mainDirection, arrowType, drawMirino);
    }

    /// <summary>
    /// Shows the arrow pair for arrowType, stretches and turns it between start and target, colours
    /// it by the fire result, optionally places the target marker and clicks when the locked unit
    /// changes with a valid result.
    /// </summary>
    public void DrawMirino(Vector3 start, Vector3 target, Vector3 startShadow, Vector3 targetShadow, eFireTargetResult res, bool unitLockedChanged, int mainDirection, eArrowType arrowType, bool drawMirino)
    {
        ShowArrows(arrowType);

        GameObject TheArrow = null;
        GameObject TheArrowShadow = null;

        if (arrowType == eArrowType.Arrow)
        {
            TheArrow = goArrow;
            TheArrowShadow = goArrow_shadow;
        }
        else if (arrowType == eArrowType.DottedLine)
        {
            TheArrow = goArrow_dot;
            TheArrowShadow = goArrow_dot_shadow;
        }
        else if (arrowType == eArrowType.Circle)
        {
            TheArrow = goArrow_circle;
            TheArrowShadow = goArrow_circle_shadow;
        }


        float distance = Math.Abs(Vector3.Distance(start, target));
        float distanceShadow = Math.Abs(Vector3.Distance(startShadow, targetShadow));

        target.y = 10;
        targetShadow.y = 10;

        // Length scales along z: a distance of 24 gives 24 / 12 * 1.05 * 25 = 52.5, and the glow
        // texture repeats 52.5 / 50 = 1.05 times, so the pattern keeps its spacing. The base scale
        // is always read from goArrow.
        float scale = ((distance / 12) * 1.05f) * 25;
        float scaleShadow = ((distanceShadow / 12) * 1.05f) * 25;
        Vector3 scalea = goArrow.transform.localScale;
        Vector3 scaleb = goArrow.transform.localScale;
        scalea.z = scale;
        scaleb.z = scaleShadow;
        TheArrow.transform.localScale = scalea;
        TheArrow.renderer.material.SetTextureScale("_GlowTex", new Vector2(scale / 50, 1));
        TheArrowShadow.transform.localScale = scaleb;
        TheArrowShadow.renderer.material.SetTextureScale("_GlowTex", new Vector2(scaleShadow / 50, 1));

        // Valid results, destruction targets included, are green, NO_TARGET is white and any other
        // result is red.
        arrowColor = Color.white;
        if (res == eFireTargetResult.VALID || res == eFireTargetResult.VALID_DESTRUCTION_BUILDING
             || res == eFireTargetResult.VALID_DESTRUCTION_WRECK)
        {
            arrowColor = Color.green;
        }
        else if (res == eFireTargetResult.NO_TARGET)
        {
            arrowColor = Color.white;
        }
        else if (res == eFireTargetResult.NO_LOS)
        {
            arrowColor = Color.red;
        }
        else
        {
            arrowColor = Color.red;
        }
        // The material colour is set only when it differs from the last one applied; the
        // target-marker sprite is reset to white at the same time.
        if (lastArrowColor != arrowColor)
        {
            TheArrow.renderer.material.SetColor("_GlowColor", arrowColor);
            goMirino.GetComponent<SpriteRenderer>().color = Color.white;
            lastArrowColor = arrowColor;
        }


        // Both ends are flattened to height 10 after the distances were measured, so the angle is
        // horizontal only.
        start.y = 10;
        Vector3 rel = target - start;
        float angle = Vector3.Angle(rel, new Vector3(0, 0, 1));
        Vector3 pos = start + (target - start) / 2;
        pos.y = 6;
        TheArrow.transform.position = pos;
        Vector3 posShadow = startShadow + (targetShadow - startShadow) / 2;
        posShadow.y = 4;
        TheArrowShadow.transform.position = posShadow;

        // The unsigned angle from +z plus 180 is negated when start is east of or level with
        // target: a target due east gives 90 + 180 = 270, a target due west gives -270, the same
        // heading as 90.
        if (mainDirection == 4)
        {
            angle = angle + 180;
            if (start.x >= target.x)
            {
                angle = -angle;
            }
        }
        else
        {
            angle = angle + 180;
            if (start.x >= target.x)
            {
                angle = -angle;
            }
        }

        Vector3 targetRotation = new Vector3(0, angle, 0);
        TheArrow.transform.rotation = Quaternion.Euler(targetRotation);
        TheArrowShadow.transform.rotation = Quaternion.Euler(targetRotation);

        // The target marker sits on the target at height 3 and is on only for valid results.
        if (drawMirino)
        {
            Vector3 targeTemp = target;
            targeTemp.y = 3;
            goMirino.gameObject.transform.position = targeTemp;

           
            if (res == eFireTargetResult.VALID || res == eFireTargetResult.VALID_DESTRUCTION_BUILDING
                || res == eFireTargetResult.VALID_DESTRUCTION_WRECK)
            {
                goMirino.gameObject.SetActive(true);
            }
            else
            {
                goMirino.gameObject.SetActive(false);
            }
        }

        // The click plays only when the locked unit changed and the result is valid, not on every
        // redraw.
        if (unitLockedChanged)
        {
            if (res == eFireTargetResult.VALID || res == eFireTargetResult.VALID_DESTRUCTION_BUILDING
                || res == eFireTargetResult.VALID_DESTRUCTION_WRECK)
            {
                Utilities.soundManager.PlaySound("VARIOUS", eSoundsVARIOUS.UI_Click_Subtle.ToString(), 0f, audioSource);
            }
        }
    }

 

    /// <summary>
    /// Runs a line-of-sight check from attacker to target square and draws its penalties: terrain
    /// penalties of -1 and -2 from the preallocated markers, and one labelled marker for each
    /// square with smoke showing its summed smoke penalty.
    /// </summary>
    public void DrawLOSPenalties(eCombatType ct, MapSquare startSquare, MapSquare endSquare, cGameUnit att, cGameUnit def, UnitWeapon weapon)
    {
        LOSChecker checker = null;
        bool foundLos = false;

        // A wreck defender counts as no target. The distance penalty of 7 applies unless the
        // weapon is Hawkeye, Howitzer or IndirectFire, in which case it is null.
        checker = new LOSChecker()
        {
            Target = def == null || def.unit.CurrentSide.IsWreck ? null : def.unit,
            TargetSquare = endSquare,
            Watcher = att.unit,
            LimitedRange = weapon.LimitedRange,
            DistanceForPenalty = !weapon.Hawkeye && weapon.Howitzer != true && weapon.IndirectFire != true ? (int?)7 : null
        };



        foundLos = checker.CheckLOS();
        int j = 0;
        int j2 = 0;

        // Old markers are hidden before drawing, so a check with no penalties leaves the map
        // clear.
        this.HideLosPenalties();
        if (checker.Penalties != null && checker.Penalties.Count > 0)
        {
            foreach (BonusModifier d in checker.Penalties)
            {
                if (d.Type == BonusModifierType.LOS_TERRAIN)
                {
                    // Only totals of exactly -1 or -2 get a marker, at most ten of each, matching
                    // the array sizes from Awake.
                    int TotalValue = d.TotalValue;
                    if (TotalValue == -1)
                    {
                        if (j < 10)
                        {
                            Vector3 posToHighLight = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(d.Square.Position.Micro_y, d.Square.Position.Micro_x);

                            // When a square-before-block is known, the marker sits halfway between
                            // it and the penalty square, at height 2.5.
                            if (d.SquareBeforeBlock != null)
                            {
                                Vector3 posBlock = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(d.SquareBeforeBlock.Position.Micro_y, d.SquareBeforeBlock.Position.Micro_x);
                                posToHighLight = Vector3.Lerp(posToHighLight, posBlock, 0.5f);
                            }

                            posToHighLight.y = 2.5f;
                            goSquareHighLosMinus1[j].transform.position = posToHighLight;
                            goSquareHighLosMinus1[j].SetActive(true);
                            j = j + 1;
                        }
                    }
                    if (TotalValue == -2)
                    {
                        if (j2 < 10)
                        {
                            Vector3 posToHighLight = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(d.Square.Position.Micro_y, d.Square.Position.Micro_x);
                            if (d.SquareBeforeBlock != null)
                            {
                                Vector3 posBlock = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(d.SquareBeforeBlock.Position.Micro_y, d.SquareBeforeBlock.Position.Micro_x);
                                posToHighLight = Vector3.Lerp(posToHighLight, posBlock, 0.5f);
                            }

                            posToHighLight.y = 2.5f;
                            goSquareHighLosMinus2[j2].transform.position = posToHighLight;
                            goSquareHighLosMinus2[j2].SetActive(true);
                            j2 = j2 + 1;
                        }
                    }

                }
            }

            // Reset so the smoke sums below are built only from this check.
            htSquares.Clear();
            htPenalties.Clear();


            int smokePenalty = 0;
            foreach (BonusModifier d in checker.Penalties)
            {
                smokePenalty = 0;
                if (d.Type == BonusModifierType.LOS_SMOKE)
                {
                    // Each square's smoke modifiers are summed once: two LOS_SMOKE entries on the
                    // same square with values 1 and 2 give a label of 3, and the second entry is
                    // skipped when reached.
                    string squarePos = d.Square.ToString();
                    if (!htSquares.ContainsKey(squarePos))
                    {
                        smokePenalty = d.Value;
                        htSquares.Add(squarePos, null);
                        foreach (BonusModifier e in checker.Penalties)
                        {
                            if (d != e && e.Type == BonusModifierType.LOS_SMOKE && e.Square.ToString() == squarePos)
                            {
                                smokePenalty = smokePenalty + e.Value;
                            }
                        }
                        htPenalties.Add(d.Square, smokePenalty);
                    }
                }
            }

            if (htPenalties.Count > 0)
            {
                // The label is the NGUI UILabel at Container/Label under each marker, which is
                // placed 2 units toward -z from the square.
                GameObject[] goSquareSmoke = GetEffects(htPenalties.Count, eEffectTypes.MAP_LOSPEN_SMOKE);
                int k = 0;
                foreach (DictionaryEntry p in htPenalties)
                {

                    MapSquare squareToHighLight = (MapSquare)p.Key;
                    int penalty = (int)p.Value;
                    Vector3 posToHighLight = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(squareToHighLight.Position.Micro_y, squareToHighLight.Position.Micro_x);
                    posToHighLight.y = 2.5f;
                    posToHighLight.z -= 2;
                    UILabel scr = goSquareSmoke[k].transform.FindChild("Container/Label").gameObject.GetComponent<UILabel>();
                    scr.text = penalty.ToString();

                    goSquareSmoke[k].transform.position = posToHighLight;
                    goSquareSmoke[k].SetActive(true);
                    k = k + 1;
                }

            }

        }
    }

    /// <summary>
    /// Hides the fixed terrain markers directly and the smoke markers through the pool; the arrays
    /// come from Awake.
    /// </summary>
    public void HideLosPenalties()
    {

        foreach (GameObject go in goSquareHighLosMinus1)
        {
            go.SetActive(false);
        }

        foreach (GameObject go in goSquareHighLosMinus2)
        {
            go.SetActive(false);
        }

        this.HideAll(eEffectTypes.MAP_LOSPEN_SMOKE);
    }

    /// <summary>
    /// Animated form of DrawMirino that grows the arrow from start to target.
    /// </summary>
    public void DrawMirinoAnimation(Vector3 start, Vector3 target, eFireTargetResult res, bool unitLockedChanged, int mainDirection, eArrowType arrowType, bool drawMirino)
    {
        StartCoroutine(this.Animate_DrawMirino(start, target, res, unitLockedChanged, mainDirection, arrowType, drawMirino));
    }
    /// <summary>
    /// Redraws once per frame with the end lerped by elapsed time over 0.55 seconds: after 0.275
    /// seconds the arrow reaches halfway. Once past 0.55 it draws the full arrow, waits 0.3 seconds
    /// and ends.
    /// </summary>
    IEnumerator Animate_DrawMirino(Vector3 start, Vector3 target, eFireTargetResult res, bool unitLockedChanged, int mainDirection, eArrowType arrowType, bool drawMirino)
    {
        Vector3 lerpTarget = Vector3.zero;
        bool continueDrawing = true;

        float time = 0f;
        float totTime = 0.55f;
        while (continueDrawing)
        {
            
            lerpTarget = Vector3.Lerp(start, target, time/totTime);
            DrawMirino(start, lerpTarget, res, unitLockedChanged, mainDirection, arrowType, drawMirino);
           
            yield return new WaitForEndOfFrame();

            time += Time.deltaTime;

            if(time > totTime)
            {
                continueDrawing = false;
                DrawMirino(start, target, res, unitLockedChanged, mainDirection, arrowType, drawMirino);
                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    /// <summary>
    /// Hides all three arrow pairs and the target marker.
    /// </summary>
    public void HideArrows()
    {
        goArrow.gameObject.SetActive(false);
        goArrow_shadow.gameObject.SetActive(false);

        goArrow_dot.gameObject.SetActive(false);
        goArrow_dot_shadow.gameObject.SetActive(false);

        goArrow_circle.gameObject.SetActive(false);
        goArrow_circle_shadow.gameObject.SetActive(false);

        goMirino.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switches on only the pair for the given type; other pairs keep their current state.
    /// </summary>
    public void ShowArrows(eArrowType at)
    {
        if (at == eArrowType.Arrow)
        {
            goArrow.gameObject.SetActive(true);
            goArrow_shadow.gameObject.SetActive(true);
        }
        else if (at == eArrowType.DottedLine)
        {
            goArrow_dot.gameObject.SetActive(true);
            goArrow_dot_shadow.gameObject.SetActive(true);
        }
        else if (at == eArrowType.Circle)
        {
            goArrow_circle.gameObject.SetActive(true);
            goArrow_circle_shadow.gameObject.SetActive(true);
        }
    }


    #region BUILD DESTRUCTION

    /// <summary>
    /// Shows collapse smoke on every square of a building for 3 seconds.
    /// </summary>
    public void ActivateSmokeOnBuilding(MapBuilding b)
    {
        StartCoroutine(this.routine_ActivateSmokeOnBuilding(b));
    }

    IEnumerator routine_ActivateSmokeOnBuilding(MapBuilding b)
    {
        // The building is looked up again in the game state by position; First throws when none
        // matches.
        b = Settings.GAMEWORLD.GAME_Model.gameState.Buildings.First(x => x.Position == b.Position);
        int count = b.Squares.Count;
        GameObject[] goEffects = this.GetEffects(count, eEffectTypes.SmokeBuildingCollapse);
        int idx = 0;
        foreach(MapSquare s in b.Squares)
        {
            Vector3 pos = this.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(s.Position.Micro_y, s.Position.Micro_x, UnitType.INFANTRY);
            pos.y = 2f;
            goEffects[idx].transform.position = pos;
            goEffects[idx].gameObject.SetActive(true);
            idx++;
        }

        yield return new WaitForSeconds(3f);
        foreach (GameObject go in goEffects)
        {
            go.gameObject.SetActive(false);
        }
    }
    #endregion

    #region SPOTTING MOVE EVENTS

    /// <summary>
    /// Starts the spotting sequence for a move; sd and this object both flag it as running until it
    /// ends.
    /// </summary>
    public void ExecuteSpottingEvents(List<SpottedEvent> list, vBaseSimulatorData sd)
    {
        StartCoroutine(this.routine_ExecuteSpottingEvents(list, sd));
    }

    /// <summary>
    /// For each event with both squares known: shows who spotted whom, draws a dotted arrow when
    /// the event has a movement index, reveals the target's ambush and clears the arrow. At the end
    /// the label is hidden, both flags drop and the spot events of the current move step are
    /// cleared.
    /// </summary>
    IEnumerator routine_ExecuteSpottingEvents(List<SpottedEvent> list, vBaseSimulatorData sd)
    {
        this.ExecutingSpottedEvents = true;
        sd.ExecutingSpottingEvents = true;
        MovementAction ma = sd.moveAction;
        vWinMessages winMessages = (vWinMessages)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
        cGameUnit Target = null;
        cGameUnit Spotter = null;
        winMessages.DisplayLabelSpottingEvent("Unit spotted!", string.Empty);

        foreach (SpottedEvent spotevent in list)
        {
            yield return new WaitForSeconds(0.35f);
            Target = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(spotevent.Target, false);
            Spotter = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(spotevent.Watcher, false);

            // Events missing either square are skipped after their pause, with no message or
            // arrow.
            if (spotevent.WatcherSquare != null && spotevent.TargetSquare != null)
            {
                string msg1 = null;
                string msg2 = null;

                // The wording depends on whether the spotted unit belongs to the local player's
                // side.
                bool targetIsFriend = Target.unit.PlayerSide == Settings.GAMEWORLD.GAME_Model.gameState.OwnSide;
                if (targetIsFriend)
                {
                    msg1 = "Your unit <" + Target.unit.Descr + "> has been spotted!";
                    msg2 = "by enemy " + Spotter.unit.Descr + " unit";
                }
                else
                {
                    msg1 = "Enemy unit <" + Target.unit.Descr + "> has been spotted!";
                    msg2 = "by your  " + Spotter.unit.Descr + " unit";
                }

                winMessages.DisplayLabelSpottingEvent(msg1, string.Empty);
                yield return new WaitForSeconds(0.2f);



                // The arrow runs from the watcher's square to the target's square, sized by each
                // unit's type; it is not interactive, so no click and no target marker.
                if (spotevent.movementIndex != null)
                {
                    MapSquare targetSquare = ma.GetPath()[sd.currentMoveIndex].Square;

                    Vector3 pos1 = Settings.GAMEWORLD.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(spotevent.WatcherSquare.Position.Micro_y, spotevent.WatcherSquare.Position.Micro_x, Spotter.unit.UnitType);
                    Vector3 pos2 = Settings.GAMEWORLD.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(spotevent.TargetSquare.Position.Micro_y, spotevent.TargetSquare.Position.Micro_x, Target.unit.UnitType);

                    this.DrawMirinoAnimation(pos1, pos2, eFireTargetResult.VALID, false, Target.ArmyDirection, eArrowType.DottedLine, false);
                    yield return new WaitForSeconds(0.3f);
                }

                winMessages.DisplayLabelSpottingEvent(msg1, msg2);
                yield return new WaitForSeconds(0.3f);




                // serve per la finestra di shooting
                bool useOtherSide = false;
                if (sd.moveAction is AssaultAction)
                    useOtherSide = true;

                // Reveals the target before the arrow is hidden.
                Target.DiscoverAmbush();
                yield return new WaitForSeconds(0.2f);
                this.HideArrows();
            }
        }

        // The label stays for 2 seconds after the last event.
        yield return new WaitForSeconds(2f);
        winMessages.HideLabelSpottingEvent();

        this.ExecutingSpottedEvents = false;
        sd.ExecutingSpottingEvents = false;
        // Clearing the current step's events keeps them from replaying at the same step.
        sd.movementPathInfo.spotEvents[sd.currentMoveIndex].Clear();
    }

    /// <summary>
    /// Slower camera-led variant: saves the camera, flies to target and spotter with longer pauses,
    /// raises and shakes the spotter, flips the target, then restores the camera and clears the
    /// same flags and events.
    /// </summary>
    IEnumerator routine_ExecuteSpottingEvents_OLD(List<SpottedEvent> list, vBaseSimulatorData sd)
    {
        this.ExecutingSpottedEvents = true;
        sd.ExecutingSpottingEvents = true;
        MovementAction ma = sd.moveAction;
        vWinMessages winMessages = (vWinMessages)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
        cGameUnit Target = null;
        cGameUnit Spotter = null;
        Settings.GAMEWORLD.CIM.cameraScript.scriptCamTest.SaveCameraPosition();
        winMessages.DisplayLabelSpottingEvent("Unit spotted!", string.Empty);
        foreach (SpottedEvent spotevent in list)
        {
            yield return new UnityEngine.WaitForSeconds(1);
            Target = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(spotevent.Target, false);
            Spotter = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(spotevent.Watcher, false);

            // This variant tests the units' current areas instead of the event squares.
            if (Target.CurrentArea != null && Spotter.CurrentArea != null)
            {
                string msg1 = "This unit has been spotted!";
                string msg2 = "by this " + Spotter.Army.NATION.ToString() + " unit";

                winMessages.DisplayLabelSpottingEvent(msg1, string.Empty);
                Target.MoveCameraHere(0.4f);
                yield return new WaitForSeconds(1.5f);

                if (spotevent.movementIndex != null)
                {
                    MapSquare targetSquare = ma.GetPath()[sd.currentMoveIndex].Square;
                    Target.MoveCameraThere(targetSquare);

                    Vector3 pos1 = Settings.GAMEWORLD.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(Spotter.unit.Square.Position.Micro_y, Spotter.unit.Square.Position.Micro_x, Spotter.unit.UnitType);
                    Vector3 pos2 = Settings.GAMEWORLD.CIM.game_world.GAME_Scenario.MapManager.GetWorldPosition_Units(targetSquare.Position.Micro_y, targetSquare.Position.Micro_x, Target.unit.UnitType);

                    this.DrawMirinoAnimation(pos1, pos2, eFireTargetResult.VALID, false, Target.ArmyDirection, eArrowType.DottedLine, false);
                    yield return new WaitForSeconds(1.5f);
                }



                winMessages.DisplayLabelSpottingEvent(msg1, msg2);
                Spotter.MoveCameraHere(0.4f);
                Spotter.AnimateRaiseAndShake();
                yield return new WaitForSeconds(1.5f);
                Target.MoveCameraHere(0.4f);
                Target.Flip(false, false);
                yield return new WaitForSeconds(1.5f);
                this.HideArrows();
            }
        }

        winMessages.HideLabelSpottingEvent();
        Settings.GAMEWORLD.CIM.cameraScript.scriptCamTest.RestoreSavedCameraPosition(0.1f);
        yield return new WaitForSeconds(0.11f);
        this.ExecutingSpottedEvents = false;
        sd.ExecutingSpottingEvents = false;
        sd.movementPathInfo.spotEvents[sd.currentMoveIndex].Clear();
    }
    #endregion


    /// <summary>
    /// Starts the charmed-unit event sequence.
    /// </summary>
    public void ManageCharmedEvent(CharmedUnitEvent cue)
    {
        StartCoroutine(this.routine_CharmedUnitEvent(cue));
    }

    /// <summary>
    /// Shows a heart on the charmer and then on the target, each 1.5 seconds under the camera,
    /// clears the target's order with AssignOrder(null, false), restores the camera and hides both
    /// hearts.
    /// </summary>
    IEnumerator routine_CharmedUnitEvent(CharmedUnitEvent cue)
    {

        Settings.GAMEWORLD.CIM.cameraScript.scriptCamTest.SaveCameraPosition();

        cGameUnit Target = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(cue.Target, false);
        cGameUnit Charmer = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(cue.Charmer, false);

        Settings.GAMEWORLD.CIM.cameraScript.scriptCamTest.SaveCameraPosition();
        vWinMessages winMessages = (vWinMessages)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinMessages.Name);
        winMessages.DisplayLabelSpottingEvent("Unit CHARMED by Julie!", string.Empty);
        Charmer.MoveCameraHereImmediately();
        yield return new WaitForSeconds(0.15f);
        GameObject goHeartJulie = GetEffects(1, eEffectTypes.CFX2_PickupHeart)[0];
        Vector3 pos = Charmer.transform.position;
        pos.y = 5;
        goHeartJulie.transform.position = pos;
        // Switching off and back on makes the effect play again from its start even if a pooled
        // instance was still active.
        goHeartJulie.SetActive(false);
        goHeartJulie.SetActive(true);
        Charmer.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.S008855314_human_kiss.ToString(), 0f, 0);
        yield return new WaitForSeconds(1.5f);

        Target.MoveCameraHere(0.35f);
        yield return new WaitForSeconds(0.15f);
        GameObject goHeartCharmed = GetEffects(1, eEffectTypes.CFX2_PickupHeart3)[0];
        pos = Target.transform.position;
        pos.y = 5;
        goHeartCharmed.transform.position = pos;
        goHeartCharmed.SetActive(false);
        goHeartCharmed.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        // The target's order is cleared while its heart is still showing, before the label is
        // hidden.
        Target.AssignOrder(null, false);
        winMessages.HideLabelSpottingEvent();
        Settings.GAMEWORLD.CIM.cameraScript.scriptCamTest.RestoreSavedCameraPosition(0.1f);
        yield return new WaitForSeconds(0.11f);

        // The hearts are hidden only after the camera has been restored.
        goHeartJulie.SetActive(false);
        goHeartCharmed.SetActive(false);
    }
}
