/*
 * Plays the on-screen combat animations for unit attacks and then applies their visible results,
 * as a MonoBehaviour that sits beside a vEffectsManager supplying the effect objects. ExecFire
 * makes a GUID, starts FireMain and returns the GUID at once. FireMain may flip the attacker,
 * stores a cFireParameters record in lstAnimations and dispatches by weapon type to a routine that
 * computes aim angles with shared scene helper cubes and runs a chain of coroutines. Each routine
 * calls Proceed with its ID once the shot lands; Proceed advances the record, starts the matching
 * ApplyResult coroutine at the ApplyResult phase (which ends by calling Proceed again), and at the
 * Final phase removes the record, raises Event_Anim_Fire_End and shows the hidden order textures.
 * Calls with a null ID, as from ExecSampleFire, play the effects but skip all of this bookkeeping.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Signature of Event_Anim_Fire_End handlers: it takes no arguments, so a handler learns only that
/// some fire animation reached its Final phase, not which ID it was.
/// </summary>
public delegate void EVENT_ANIM_FIRE_END();

/// <summary>
/// All work runs as Unity coroutines started on this component. Several animations may run at once
/// and are told apart only by their string ID, while they all share the scene objects
/// CUBE_Position, CUBE_Position2 and CUBE_Position3 as scratch transforms.
/// </summary>
public class vEffectsManagerFire : MonoBehaviour {

    /// <summary>
    /// Sibling vEffectsManager fetched in Awake; every effect request, HideAll call, smoke
    /// placement, wreck activation and damage smoke goes through it, so this component must sit on
    /// the same GameObject as one.
    /// </summary>
    vEffectsManager Parent;

    /// <summary>
    /// Records of animations started by FireMain, looked up by ID in Proceed and the result
    /// coroutines and removed when a record reaches the Final phase; sample fires with a null ID
    /// never enter it.
    /// </summary>
    List<cFireParameters> lstAnimations;

    /// <summary>
    /// Raised from Proceed after a record has reached Final and been removed from lstAnimations,
    /// just before the order textures are shown again.
    /// </summary>
    public event EVENT_ANIM_FIRE_END Event_Anim_Fire_End;

    /// <summary>
    /// Awake runs before any ExecFire call on this component can start a coroutine, so the list and
    /// Parent are ready for the first animation.
    /// </summary>
    void Awake()
    {
        lstAnimations = new List<cFireParameters>();

        Parent = GetComponent<vEffectsManager>();
    }

    /// <summary>
    /// Esegue l'animazione per un combattimento. 
    /// Restituisce l'ID dell'animazione avviata.
    /// </summary>
    /// <param name="att">overo l'unità che attacca</param>
    /// <param name="target">overo l'unità che si difende</param>
    /// <param name="res">esito del combattimento</param>
    /// <param name="shootingAction">in caso di shooting action normale non di area, contiene i parametri dello shooting action</param>
    /// <param name="asa">in caso di shooting action di area contiene i parametri dello shooting action</param>
    /// <param name="parameters">contiene i parametri standard per il fuoco</param>
    /// <returns></returns>
    public string ExecFire(cGameUnit att, cGameUnit target, eCombatResult res, ShootingAction shootingAction, AreaShootingAction asa, cWinFireButtonsParameter parameters)
    {
        // The ID exists before the coroutine starts, so the caller holds it at once, even though
        // the record carrying it enters lstAnimations only later in FireMain.
        string ID = GetNewID();

        // StartCoroutine runs FireMain up to its first yield now; the weapon animation and
        // everything after it run over later frames, after ExecFire has returned.
        StartCoroutine(FireMain(ID, att, target, res, shootingAction, asa, parameters));

        return ID;
    }

    /// <summary>
    /// Decides whether the attacker must first be flipped, registers the record, hides order
    /// textures and hands off to the weapon routine. The coroutine itself ends one frame later,
    /// while the weapon routine's own coroutines carry on.
    /// </summary>
    private IEnumerator FireMain(string id, cGameUnit att, cGameUnit target, eCombatResult res,
                                 ShootingAction shootingAction, AreaShootingAction asa, cWinFireButtonsParameter parameters)
    {
        //attaccante di spalle, defender di fronte e non ambush. Il fuoco viene da dietro
        bool flipNecessary = false;
        // The shooting action whose shooter sides decide the flip: the first action of the blast
        // area for BLAST, the given action for FIRE, and none for DESTRUCTION or any other combat
        // type.
        ShootingAction saTemp = null;

        eWeaponType wt = parameters.WeaponType;

        // For BLAST, asa must be non-null; an empty ShootingActions list leaves saTemp null, and
        // the flip then depends only on the ambush tests below.
        if (parameters.combatType == eCombatType.BLAST)
            saTemp = asa.ActualBlastArea.ShootingActions.Count > 0 ? asa.ActualBlastArea.ShootingActions[0] : null;
        else if (parameters.combatType == eCombatType.FIRE)
            saTemp = shootingAction;
        else if (parameters.combatType == eCombatType.DESTRUCTION)
            saTemp = null;

        // First flip case: the action records the shooter's side before the shot as its back and
        // the resulting side as its front, so the model is turned over before firing.
        if (saTemp != null && saTemp.Consequence_ShooterSide.IsFront && saTemp.ShooterSideBefore.IsBack)
        {
            flipNecessary = true;
        }
        else
        {
            // Second case, only when an area action is given: the attacker's current side is its
            // back and is marked Ambush.
            if (asa != null && att.unit.CurrentSide.IsBack && att.unit.CurrentSide.Ambush == true)
            {
                flipNecessary = true;
            }
            else
            {
                // Third case, for DESTRUCTION: the same back-and-ambush test, made without needing
                // asa.
                if (parameters.combatType == eCombatType.DESTRUCTION && att.unit.CurrentSide.IsBack && att.unit.CurrentSide.Ambush == true)
                {
                    flipNecessary = true;
                }
            }
        }

        if (flipNecessary == true)
        {
            // The flip starts and 2.2 s pass before anything else, so the weapon animation begins
            // from the flipped model. During this wait the ID is not yet in lstAnimations, and
            // GetParsFromID returns null for it.
            att.Flip(true, false);
            yield return new WaitForSeconds(2.2f);
        }

        // The record keeps everything the result phase needs; its ID is the one ExecFire returned,
        // which the weapon routines hand on to Proceed.
        cFireParameters pars = new cFireParameters(id, att, target, shootingAction, res, asa, parameters);
        lstAnimations.Add(pars);

        // Order textures of the attacker, the defender or the blast targets are hidden for the
        // length of the animation; Proceed shows them again at the Final phase.
        ShowUnitsOrders(false, pars);

        // Dispatch by weapon type. Outside DESTRUCTION, bazooka-family weapons, rifles and
        // infantry MGs, cannon, howitzer, light-vehicle MG, grenade, the rifle-grenade routine
        // (also used for Mortar and SmokeGrenade), sniper rifle and sticky bomb each have a
        // routine; an unlisted type throws inside this coroutine, after the record was added and
        // order textures hidden.
        if (parameters.combatType == eCombatType.DESTRUCTION)
        {
            // In the DESTRUCTION branch the target is a wreck unit or building taken from
            // parameters, not target; a weapon other than the bazooka family or Cannon starts
            // nothing here and throws nothing, so no Proceed call follows for this ID.
            if (wt == eWeaponType.Bazooka ||
                    wt == eWeaponType.Panzerschreck ||
                        wt == eWeaponType.Panzerfaust) //attacco di un inf di fronte
                BazookaFire_Destruction(att, parameters.TargetWreckUnit, parameters.TargetBuilding, parameters.result, id, parameters.DestructionTargetSquare);
            else if (wt == eWeaponType.Cannon)
                TankFire_Destruction(id, att, parameters.TargetWreckUnit, parameters.TargetBuilding, parameters.result, parameters.DestructionTargetSquare);
        }
        else if (wt == eWeaponType.Bazooka ||
                wt == eWeaponType.Panzerschreck ||
                    wt == eWeaponType.Panzerfaust) //attacco di un inf di fronte
            BazookaFire(att, target, res, id, shootingAction.TargetSquare);
        else if (wt == eWeaponType.MachineGunInf || wt == eWeaponType.Rifles)
            InfantryFire(att, target, res, shootingAction.Weapon, id);
        else if (wt == eWeaponType.Cannon)
            TankFire(att, target, res, id);
        else if (wt == eWeaponType.Howitzer)
            HowitzerFire(att, asa, res, id);
        else if (wt == eWeaponType.MachineGunLV)
            LV_MachineGunFire(att, target, res, id);
        else if (wt == eWeaponType.Grenade)
            GrenadeFire(att, asa, res, id);
        else if (wt == eWeaponType.RifleGrenade || wt == eWeaponType.Mortar || wt == eWeaponType.SmokeGrenade)
            RifleGrenadeFire(att, asa, res, id);
        else if (wt == eWeaponType.SniperRifle)
            SniperFire(att, target, res, shootingAction.Weapon, id);
        else if (wt == eWeaponType.StickyBomb)
            StickyBombFire(id, target, res);
        else
            throw new Exception("NO COMBAT ANIMATION FOUND!");

        // FireMain ends a frame later; the weapon routines run in their own coroutines, so this
        // does not wait for the animation.
        yield return new WaitForEndOfFrame();
    }    

    /// <summary>
    /// Plays a weapon animation without a record: every routine gets a null ID, so Proceed returns
    /// at once and no result phase, win or loss cue or Event_Anim_Fire_End follows. Only bazooka,
    /// panzerschreck, rifles, infantry MG, cannon, light-vehicle MG, grenade and rifle grenade are
    /// handled; any other type, Panzerfaust included, throws straight to the caller.
    /// </summary>
    public void ExecSampleFire(cGameUnit att, cGameUnit target, eCombatResult res, UnitWeapon weapon, AreaShootingAction asa, MapSquare targetSquare)
    {
        eWeaponType wt = weapon.WeaponType;

        if (wt == eWeaponType.Bazooka ||
                wt == eWeaponType.Panzerschreck) //attacco di un inf di fronte 
            BazookaFire(att, target, res, null, targetSquare);
        else if (wt == eWeaponType.MachineGunInf || wt == eWeaponType.Rifles)
            InfantryFire(att, target, res, weapon, null);
        else if (wt == eWeaponType.Cannon)
            TankFire(att, target, res, null);
        else if (wt == eWeaponType.MachineGunLV)
            LV_MachineGunFire(att, target, res, null);
        else if (wt == eWeaponType.Grenade)
            GrenadeFire(att, asa, res, null);
        else if (wt == eWeaponType.RifleGrenade)
            RifleGrenadeFire(att, asa, res, null);
        else
            throw new Exception("NO COMBAT ANIMATION FOUND!");
    }

    /// <summary>
    /// Shows one effect of the given type at a point for a fixed time, with no ID or record
    /// involved.
    /// </summary>
    public void ExecSingleEffect(Vector3 position, eEffectTypes effect, float time, float yOffset)
    {
        StartCoroutine(Animate_ExecSingleEffect(position, effect, time, yOffset));
    }

    private IEnumerator Animate_ExecSingleEffect(Vector3 position, eEffectTypes effect, float time, float yOffset)
    {
        // position is a value copy, so raising it here does not touch the caller's vector; e.g. y
        // 0 with yOffset 2.5 places the effect at y 2.5.
        position.y += yOffset;

        // Takes the single object of one effect asked from Parent; it stays active for time
        // seconds and is then deactivated directly rather than through HideAll.
        GameObject go = Parent.GetEffects(1, effect)[0];
        go.transform.position = position;
        go.SetActive(true);

        yield return new WaitForSeconds(time);

        go.SetActive(false);
    }

    /// <summary>
    /// Starts a coroutine that only advances the record for id; target and asa are not read by it.
    /// </summary>
    private void BlastFireOnTarget(cGameUnit target, AreaShootingAction asa, string id)
    {
        StartCoroutine(routineBlastFireOnTarget(target, asa, id));
    }

    private IEnumerator routineBlastFireOnTarget(cGameUnit target, AreaShootingAction sa, string id)
    {
        // Proceed runs at once; the 1.4 s wait that follows (0.35 × 4) has no code after it, so it
        // delays nothing.
        Proceed(id);

        yield return new WaitForSeconds(0.35f * 4);
    }

    /// <summary>
    /// A fresh GUID string per call serves as the key in lstAnimations and as the handle returned
    /// to callers.
    /// </summary>
    private string GetNewID()
    {
        return System.Guid.NewGuid().ToString();        
    }

    /// <summary>
    /// Computes the aim angle and muzzle-flash positions for a sniper, then starts the
    /// turn-and-fire coroutines. It has the same shape as InfantryFire but aims at target.transform
    /// rather than the target's DraggableObject.
    /// </summary>
    private void SniperFire(cGameUnit infantry, cGameUnit target, eCombatResult result, UnitWeapon weapon, string id)
    {
        Vector3 infOrigRotation = infantry.DraggableObject.transform.rotation.eulerAngles;
        Vector3 posStart = Vector3.zero;

        // CUBE_Position is a scene object used as a scratch transform: it is set to the shooter's
        // pose so Translate can work in the shooter's local axes. Every routine that uses it moves
        // the same object, so its pose is only meaningful right after it is set.
        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = infantry.DraggableObject.transform.position;
        cube.transform.rotation = infantry.DraggableObject.transform.rotation;
        posStart = cube.transform.position;

        Vector3 posTemp = target.transform.position;
        Vector3 xzDistance = posTemp - posStart;
        // Vector3.Angle gives an unsigned 0–180° angle from world +Z, which the side test below
        // signs. E.g. shooter at (10,0,0) and target at (0,0,10): offset (-10,0,10) gives 45°, and
        // since 10 ≥ 0 it becomes -45°, a Y rotation facing toward -X, +Z.
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (infantry.DraggableObject.transform.position.x >= target.transform.position.x)
            angle = -angle;

        Vector3 rot = cube.transform.rotation.eulerAngles;
        Vector3[] firePos;
        int numFires = 0;

        // Muzzle-flash offsets come from the unit's animation info when it has any, and their
        // count sets how many shots fire per recoil.
        if (infantry.InfantryAnimationInfo.currentSideMuzzleFlashPos.Length > 0)
        {
            numFires = infantry.InfantryAnimationInfo.currentSideMuzzleFlashPos.Length;
            firePos = infantry.InfantryAnimationInfo.currentSideMuzzleFlashPos;
        }
        else
        {

            // Fallback with no configured offsets: four shots at random points 0.5–4 units
            // sideways (with a random sign) and 0.2–2 units forward of the shooter, each stored at
            // height 2.
            numFires = 4;
            float maxX = 4;
            float maxZ = 2;

            firePos = new Vector3[numFires];
            for (int i = 0; i < numFires; i++)
            {
                float rndX = UnityEngine.Random.Range(0.5f, maxX);
                float rndZ = UnityEngine.Random.Range(0.2f, maxZ);
                // With ints Random.Range excludes the maximum, so 0–9 is drawn: 6–9 (four values)
                // give +1 and 0–5 (six values) give -1.
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                cube.transform.position = posStart;
                // Translate works in the cube's local axes, set to the shooter's rotation above,
                // so the offset follows the shooter's facing.
                cube.transform.Translate(rndX * rndDir, 0, rndZ);
                firePos[i] = cube.transform.position;
                firePos[i].y = 2;
            }
        }

        // Everything computed here, the cube reference included, is handed to the coroutine, which
        // first turns the shooter and then fires.
        StartCoroutine(Animate_SniperFire_Global(id, result, angle, infantry, target, firePos, numFires, posStart, posTemp, infOrigRotation, cube, weapon));
    }

    /// <summary>
    /// Turns the shooter over 0.3 s, waits 0.4 s so the turn has finished, starts the firing
    /// coroutine and waits 0.3 s more before ending; the firing coroutine runs on by itself.
    /// </summary>
    private IEnumerator Animate_SniperFire_Global(string id, eCombatResult result, float angle, cGameUnit infantry, cGameUnit target, Vector3[] firePos, int numFires, Vector3 posStart, Vector3 posTarget, Vector3 origRotation, GameObject cube, UnitWeapon weapon)
    {
        Vector3 rot = Vector3.zero;
        // The Y rotation applied is angle plus 180, as a local rotation of DraggableObject; e.g.
        // angle -45 gives 135.
        rot.y = angle + 180;

        Debug.Log("INF ANGLE " + angle);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", rot, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(0.4f);

        StartCoroutine(Animate_SniperFire_recoil(id, result, angle, infantry, target, firePos, numFires, posStart, posTarget, origRotation, cube, weapon));
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// One recoil: muzzle flashes and lights at each fire position, shot sounds, tracers, impacts
    /// and decals at the target, a push of shooter and target, then Proceed and cleanup. After the
    /// shots come 0.2 s, the recoil moves, 0.8 s, Proceed, 0.5 s, the turn back and 1.5 s before
    /// the effects are hidden.
    /// </summary>
    private IEnumerator Animate_SniperFire_recoil(string id, eCombatResult result, float angle, cGameUnit infantry, 
                                                  cGameUnit target, Vector3[] firePos, int numFires, 
                                                  Vector3 posStart, Vector3 posTarget, Vector3 origRotation, 
                                                  GameObject cube, UnitWeapon weapon)
    {
        string bulletSoundName = string.Empty;
        string[] fireSoundName = new string[2];

        eEffectTypes effectGroundRockHit = eEffectTypes.hitimpact_flesh;
        eEffectTypes effectMuzzle = eEffectTypes.machinegunInfantryAutoMuzzleFire_v2;

        // Both sound slots hold the same clip here, so the 80/20 random choice below does not
        // change what is heard.
        fireSoundName[0] = "Sniper_single_shot_reload";
        fireSoundName[1] = "Sniper_single_shot_reload";

        eEffectTypes effect_light = eEffectTypes.PointLight_LVMG;


        eEffectTypes effectGround;
        // FAIL picks the miss ground effect and a bullet-pass sound; every other result uses the
        // hit ground effect and an impact sound.
        if (result == eCombatResult.FAIL)
        {
            effectGround = eEffectTypes.groundImpact1_FAIL;
            bulletSoundName = eSoundsGUNS.S008723961_bullet_pass.ToString();
        }
        else
        {
            effectGround = eEffectTypes.groundImpact1;
            bulletSoundName = eSoundsGUNS.S008723845_bullet_impact.ToString();
        }

        eEffectTypes effectBulletDecal = eEffectTypes.decal_concrete_05;

        float targetRecoilDistance = 0;
        GameObject[] eff_ground = null;
        GameObject[] eff_GroundRockHit = null;
        GameObject[] eff_bullet_decal = null;
        int numRecoils = 1;

        // Target push distance: 4.5 for DAMAGE, KILL and SUPPRESSIONMARKERS, 1 for FAIL, and 0 for
        // any other result, which leaves the target where it is.
        if (result == eCombatResult.DAMAGE || result == eCombatResult.KILL || result == eCombatResult.SUPPRESSIONMARKERS)
        {
            targetRecoilDistance = 4.5f;
        }
        else if (result == eCombatResult.FAIL)
        {
            targetRecoilDistance = 1;
        }

        // Asks for numFires × numRecoils ground and flesh-hit effects and a fixed ten decals; e.g.
        // four fires and one recoil give four of each. The ten decals cap how many the shots below
        // can place.
        eff_ground = Parent.GetEffects(numFires * numRecoils, effectGround);
        eff_GroundRockHit = Parent.GetEffects(numFires * numRecoils, effectGroundRockHit);
        eff_bullet_decal = Parent.GetEffects(10, effectBulletDecal);

        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        // CUBE_Position2 is a second scratch transform, used first for the shooter's kicked-back
        // spot and then for the target's pushed spot.
        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = infantry.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        // Rotated to the firing angle, a local move of -5 on Z is a point 5 units behind the
        // shooter, away from the target; its y is then set to 1.2.
        cubePos2.transform.Translate(0, 0, -5f);

        Vector3 origPos = infantry.DraggableObject.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;

        cubePos2.transform.position = target.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        // The same local move with targetRecoilDistance gives the target's pushed position along
        // the firing direction, e.g. 4.5 units beyond the target on a hit.
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);

        Vector3 origPosTarget = target.transform.position;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;

        float time1 = 0.1f;
        float time2 = 0.2f;

        GameObject[] eff_muzzle = Parent.GetEffects(numFires, effectMuzzle);
        GameObject[] eff_light = Parent.GetEffects(numFires, effect_light);

        int decalCounter = 0;
        int groundImpactCounter = 0;
        int groundImpactAudioSourceCounter = 0;
        // Each pass is one recoil: the shooter kicks back over 0.1 s, every fire position flashes
        // with a random 0.04–0.14 s gap between shots, tracers appear, impacts land, then both
        // units return.
        for (int r = 0; r < numRecoils; r++)
        {
            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", firingUnitDestination,
                                                                "time", time1,
                                                                "easetype", iTween.EaseType.easeInCirc));
            // Effects are asked for again on each pass, replacing the arrays taken before the
            // loop; the muzzles and lights used in a pass are the ones fetched here.
            eff_muzzle = Parent.GetEffects(numFires, effectMuzzle);
            eff_light = Parent.GetEffects(numFires, effect_light);
            for (int i = 0; i < numFires; i++)
            {
                // Muzzle and light are parented to the unit and placed by localPosition, so
                // firePos is read in the unit's local space.
                eff_muzzle[i].transform.parent = infantry.transform;
                eff_muzzle[i].transform.localPosition = firePos[i];
                eff_muzzle[i].transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
                
                // With a maxDelay of 0.075 each flash shows after a random 0.05–0.125 s.
                StartCoroutine(ActivateEffectOnDelay(eff_muzzle[i], 0.075f));

                eff_light[i].transform.parent = infantry.transform;
                eff_light[i].transform.localPosition = firePos[i];
                eff_light[i].SetActive(true);
                
                // Range(1, 100) draws 1–99, so slot 0 is chosen for 80 of the 99 values and slot 1
                // for the other 19.
                int rndSound = UnityEngine.Random.Range(1, 100);
                int useFireIdx = 0;
                if (rndSound <= 80)
                    useFireIdx = 0;
                else
                    useFireIdx = 1;

                // The last argument i picks which of the unit's audio sources plays this shot, so
                // shots in one volley play on different sources.
                infantry.gameUnitSound.PlaySound("GUNS", fireSoundName[useFireIdx], 0.1f, eSoundFade.None, 0f, i);

                float waittime = UnityEngine.Random.Range(0.04f, 0.14f);
                yield return new WaitForSeconds(waittime);
            }

            GameObject[] eff_lines = Parent.GetEffects(numFires, eEffectTypes.baseLineEffect_INF);
            float baseLen = 42;
            // Tracer lines are stretched along Z by distance / 42; e.g. 84 units between shooter
            // and target give a scale of 2, and 21 units a scale of 0.5.
            float scale = distance / baseLen;
            Vector3 lanePos = (posStart + posTarget) / 10;
            for (int i = 0; i < numFires; i++)
            {
                eff_lines[i].transform.position = eff_muzzle[i].transform.position;
                eff_lines[i].transform.localScale = new Vector3(1, 1, scale);
                eff_lines[i].transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0)); ;

                int rndDir = UnityEngine.Random.Range(0, 10);
                bool activate = true;
                // For anything but the infantry MG, a draw of 0–3 (four of ten values) leaves the
                // tracer hidden, so about 40% of those shots show none; infantry MG tracers always
                // show.
                if (weapon.WeaponType != eWeaponType.MachineGunInf && rndDir < 4)
                    activate = false;
                if (activate)
                    StartCoroutine(ActivateEffectOnDelay(eff_lines[i], 0.04f));
            }

            // The 0.2 s gap makes the impacts land after the flashes and tracers.
            yield return new WaitForSeconds(0.2f);

            // Decals per shot: three for the infantry MG, one otherwise, always limited by the ten
            // decals fetched.
            int decalFrequency = 1;
            if (weapon.WeaponType == eWeaponType.MachineGunInf)
                decalFrequency = 3;

            for (int i = 0; i < numFires; i++)
            {
                // Each impact is scattered around the target point: 0.5–4 sideways and 0.2–4
                // forward in the cube's local axes, both with the same random sign, at height 3
                // plus 1.3.
                float rndX = UnityEngine.Random.Range(0.5f, 4);
                float rndZ = UnityEngine.Random.Range(0.2f, 4);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                Vector3 groundEffectsPos = posTarget;
                groundEffectsPos.y = 3;
                cube.transform.position = groundEffectsPos;
                cube.transform.Translate(rndX * rndDir, 1.3f, rndZ * rndDir);

                // The outer test skips the work once all ten decals are used; the inner one stops
                // partway through a group of three.
                if (decalCounter < eff_bullet_decal.Length)
                {
                    for (int d = 0; d < decalFrequency; d++)
                    {
                        if (decalCounter < eff_bullet_decal.Length)
                        {
                            Vector3 pos = cube.transform.position;

                            // The second and third decals of a group are moved up to 3.5 units in
                            // x and z, and the cube follows, so each one spreads from the previous
                            // decal.
                            if (d > 0)
                            {
                                Vector2 vec = UnityEngine.Random.insideUnitCircle * 3.5f;
                                pos.x += vec.x;
                                pos.z += vec.y;
                                cube.transform.position = pos;
                            }

                            eff_bullet_decal[decalCounter].transform.position = pos;
                            // Decals are parented to the target so they move with it during its
                            // push.
                            eff_bullet_decal[decalCounter].transform.parent = target.transform;
                            eff_bullet_decal[decalCounter].gameObject.SetActive(true);
                            decalCounter++;
                        }
                    }
                }

                // groundImpactCounter steps through the ground effects and wraps to 0 at the end,
                // and the audio-source counter wraps at the unit's source count, so impacts rotate
                // through the unit's audio sources.
                if (groundImpactCounter < eff_ground.Length)
                {
                    eff_ground[groundImpactCounter].transform.position = cube.transform.position;
                    groundImpactCounter++;

                    if (groundImpactCounter >= eff_ground.Length)
                        groundImpactCounter = 0;
                    StartCoroutine(ActivateEffectOnDelay(eff_ground[groundImpactCounter], 0, null, null, 0f, infantry.gameUnitSound.GetAudioSourceByIdx(groundImpactAudioSourceCounter)));
                    groundImpactAudioSourceCounter++;
                    if (groundImpactAudioSourceCounter >= infantry.gameUnitSound.audioSources.Length)
                        groundImpactAudioSourceCounter = 0;
                }
            }

            // On any result but FAIL, one flesh-hit effect indexed by the recoil number plays 1
            // unit above the last impact point, 0.05–0.25 s later.
            if (result != eCombatResult.FAIL)
            {
                Vector3 pos = cube.transform.position;
                pos.y += 1f;
                eff_GroundRockHit[r].transform.position = pos;
                StartCoroutine(ActivateEffectOnDelay(eff_GroundRockHit[r], 0.2f, null, null, 0f, infantry.gameUnitSound.GetAudioSourceByIdx(r)));
            }

            // The target is pushed over 0.1 s and the shooter moved back over 0.2 s; after a
            // random wait the target is moved back. These iTween moves overlap, since none is
            // awaited.
            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", targetDestination,
                                                              "time", time1,
                                                              "easetype", iTween.EaseType.easeInCirc));
            // The wait is 0.05–0.3 s minus 0.02 per earlier recoil, e.g. 0.03–0.28 s on the second
            // pass.
            float wait = UnityEngine.Random.Range(0.05f, 0.3f) - (0.02f * r);

            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", origPos,
                                                                "time", time2,
                                                                "easetype", iTween.EaseType.easeOutCirc));
            // The bullet sound plays once, 0.12 s into the last recoil's return.
            if (r == numRecoils - 1)
            {
                yield return new WaitForSeconds(0.12f);
                infantry.gameUnitSound.PlaySound("GUNS", bulletSoundName, 0.3f, eSoundFade.None, 0f, 0);
            }

            for (int i = 0; i < numFires; i++)
            {
                // Tracers and lights are switched off at the end of each pass; muzzle flashes are
                // left to the HideAll cleanup.
                eff_lines[i].SetActive(false);
                eff_light[i].SetActive(false);
            }
            yield return new WaitForSeconds(wait);
                
            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", origPosTarget,
                                                              "time", time2,
                                                              "easetype", iTween.EaseType.easeInCirc));
            yield return new WaitForSeconds(0.25f);
        }

        // A 0.8 s pause lets the impacts play before the result phase starts.
        yield return new WaitForSeconds(0.8f);

        // Proceed moves the record on; the turn back and HideAll below run alongside any result
        // coroutine that Proceed starts.
        Proceed(id);
        yield return new WaitForSeconds(0.5f);

        // Returns the shooter to the rotation read before the turn, as a local rotation over 0.3
        // s.
        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", origRotation, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(1.5f);

        // 1.5 s after the turn back, every effect type this animation used is passed to HideAll.
        Parent.HideAll(effectMuzzle);
        Parent.HideAll(effect_light);
        Parent.HideAll(effectGround);
        Parent.HideAll(effectGroundRockHit);
        Parent.HideAll(effectBulletDecal);
    }

    /// <summary>
    /// Same aiming as SniperFire, but aimed at the target's DraggableObject; its fallback stores
    /// muzzle offsets relative to the shooter instead of world points.
    /// </summary>
    private void InfantryFire(cGameUnit infantry, cGameUnit target, eCombatResult result, UnitWeapon weapon, string id)
    {
        Vector3 infOrigRotation = infantry.DraggableObject.transform.rotation.eulerAngles;
        Vector3 posStart = Vector3.zero;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = infantry.DraggableObject.transform.position;
        cube.transform.rotation = infantry.DraggableObject.transform.rotation;
        posStart = cube.transform.position;

        Vector3 posTemp = target.DraggableObject.transform.position;
        Vector3 xzDistance = posTemp - posStart;
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (infantry.DraggableObject.transform.position.x >= target.transform.position.x)
            angle = -angle;

        Vector3 rot = cube.transform.rotation.eulerAngles;
        Vector3[] firePos;
        int numFires = 0;

        // Configured muzzle offsets are used when present; otherwise four random ones are made
        // below.
        if (infantry.InfantryAnimationInfo.currentSideMuzzleFlashPos.Length > 0)
        {
            numFires = infantry.InfantryAnimationInfo.currentSideMuzzleFlashPos.Length;
            firePos = infantry.InfantryAnimationInfo.currentSideMuzzleFlashPos;
        }
        else
        {

            numFires = 4;
            float maxX = 4;
            float maxZ = 2;

            firePos = new Vector3[numFires];
            for (int i = 0; i < numFires; i++)
            {
                float rndX = UnityEngine.Random.Range(0.5f, maxX);
                float rndZ = UnityEngine.Random.Range(0.2f, maxZ);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                cube.transform.position = posStart;
                // This local move uses rndX without the random sign, and the stored offset is
                // start minus the moved point, i.e. the move reversed, with y then set to 2. E.g.
                // a move of (3,0,1) from the start stores (-3,2,-1).
                cube.transform.Translate(rndX, 0, rndZ);
                Vector3 dist = cube.transform.position;
                Vector3 distanceBetweenBulletAndShooter = posStart - dist;
                firePos[i] = distanceBetweenBulletAndShooter;
                firePos[i].y = 2;
            }
        }

        // The coroutine receives the target DraggableObject's position as the target point for
        // distances and impacts.
        StartCoroutine(Animate_InfantryFire_Global(id, result, angle, infantry, target, firePos, numFires, posStart, posTemp, infOrigRotation, cube, weapon));
    }


    /// <summary>
    /// Turn-then-fire wrapper with the sniper's timing: 0.3 s turn, 0.4 s wait, firing coroutine
    /// started, 0.3 s more.
    /// </summary>
    private IEnumerator Animate_InfantryFire_Global(string id, eCombatResult result, float angle, cGameUnit infantry, cGameUnit target, Vector3[] firePos, int numFires, Vector3 posStart, Vector3 posTarget, Vector3 origRotation, GameObject cube, UnitWeapon weapon)
    {
        Vector3 rot = Vector3.zero;
        // Applied as a local Y rotation of DraggableObject, half a turn past angle; e.g. 30 gives
        // 210.
        rot.y = angle + 180;

        Debug.Log("INF ANGLE " + angle);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", rot, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(0.4f);

        StartCoroutine(Animate_InfantryFire_recoil(id, result, angle, infantry, target, firePos, numFires, posStart, posTarget, origRotation, cube, weapon));
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Full infantry volley: chooses effects and sounds by weapon and result, plays two recoils of
    /// flashes, casings, tracers, impacts and decals, pushes the target, plays bullet sounds, calls
    /// Proceed and cleans up. Results other than DAMAGE, KILL, SUPPRESSIONMARKERS and FAIL give
    /// zero recoils, so only the final waits, Proceed, the turn back and HideAll run.
    /// </summary>
    private IEnumerator Animate_InfantryFire_recoil(string id, eCombatResult result, float angle, cGameUnit infantry, 
                                                    cGameUnit target, Vector3[] firePos, int numFires, 
                                                    Vector3 posStart, Vector3 posTarget, Vector3 origRotation, 
                                                    GameObject cube, UnitWeapon weapon)
    {
        string bulletSoundName = string.Empty;
        string[] fireSoundName = new string[2];

        eEffectTypes effectGroundRockHit;
        eEffectTypes effectMuzzle;
        eEffectTypes effect_light;
        eEffectTypes effectGround;
        // The infantry MG uses the automatic muzzle flash, the light-vehicle MG light and ground
        // dust; rifles use pistol flashes, the infantry light and star-smoke impacts.
        if (weapon.WeaponType == eWeaponType.MachineGunInf)
        {
            effectGroundRockHit = eEffectTypes.hitimpact_flesh;
            effectMuzzle = eEffectTypes.machinegunInfantryAutoMuzzleFire_v2;

            fireSoundName[0] = eSoundsGUNS.S0003_machine_gun_03_loop.ToString();
            fireSoundName[1] = eSoundsGUNS.S0003_machine_gun_03_loop.ToString();

            effect_light = eEffectTypes.PointLight_LVMG;

            if (result == eCombatResult.FAIL)
            {
                effectGround = eEffectTypes.groundImpact1_FAIL;
                bulletSoundName = eSoundsGUNS.S008723961_bullet_pass.ToString();
            }
            else
            {
                effectGround = eEffectTypes.groundImpact1;
                bulletSoundName = eSoundsGUNS.S008723845_bullet_impact.ToString();
            }
        }
        else
        {
            effectGroundRockHit = eEffectTypes.hitimpact_flesh;
            effectMuzzle = eEffectTypes.PistolMuzzleFire_INF;

            // For rifles, a unit flagged AIIsLeader uses the Thompson sound in slot 0 and others a
            // single-shot sound; slot 1 holds a machine-gun sound for both.
            if(infantry.unit.AIIsLeader)
                fireSoundName[0] = eSoundsGUNS.Weapon_Submachine_Gun_Thompson.ToString();
            else
                fireSoundName[0] = eSoundsGUNS.S0003_gun_1_shot_1.ToString(); 
            
            fireSoundName[1] = eSoundsGUNS.S008757160_gun_machine_gun.ToString();

            effect_light = eEffectTypes.PointLight_INF;

            if (result == eCombatResult.FAIL)
            {
                effectGround = eEffectTypes.WFX_Explosion_StarSmoke_FAIL;
                bulletSoundName = eSoundsGUNS.S008723961_bullet_pass.ToString();
            }
            else
            {
                effectGround = eEffectTypes.WFX_Explosion_StarSmoke_DAMAGE;
                bulletSoundName = eSoundsGUNS.S008723845_bullet_impact.ToString();
            }
        }

        // A unit's own CLIP_FIRE replaces slot 0, and slot 1 as well unless CLIP_FIRE2 is set, in
        // which case slot 1 uses that.
        if (infantry.unit.CLIP_FIRE != null && fireSoundName != null && fireSoundName.Length == 2)
        {
            fireSoundName[0] = infantry.unit.CLIP_FIRE.ToString();

            if (infantry.unit.CLIP_FIRE2 != null)
                fireSoundName[1] = infantry.unit.CLIP_FIRE2.ToString();
            else
                fireSoundName[1] = infantry.unit.CLIP_FIRE.ToString();
        }

        eEffectTypes effectBulletDecal = eEffectTypes.decal_concrete_05;

        float targetRecoilDistance = 0;
        GameObject[] eff_ground = null;
        GameObject[] eff_GroundRockHit = null;
        GameObject[] eff_bullet_decal = null;
        int numRecoils = 0;

        // Both hit results and FAIL play two recoils; the target push is 4.5 units on a hit and 1
        // on a miss.
        if (result == eCombatResult.DAMAGE || result == eCombatResult.KILL || result == eCombatResult.SUPPRESSIONMARKERS)
        {
            targetRecoilDistance = 4.5f;
            numRecoils = 2;
        }
        else if (result == eCombatResult.FAIL)
        {
            targetRecoilDistance = 1;
            numRecoils = 2;
        }

        // With four fires and two recoils this asks for eight ground and eight flesh-hit effects;
        // zero recoils asks for none of either.
        eff_ground = Parent.GetEffects(numFires * numRecoils, effectGround);
        eff_GroundRockHit = Parent.GetEffects(numFires * numRecoils, effectGroundRockHit);
        eff_bullet_decal = Parent.GetEffects(10, effectBulletDecal);

        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = infantry.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, -5f);

        Vector3 origPos = infantry.DraggableObject.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;

        cubePos2.transform.position = target.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);

        Vector3 origPosTarget = target.DraggableObject.transform.position;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;

        float time1 = 0.1f;
        float time2 = 0.2f;

        GameObject[] eff_muzzle = Parent.GetEffects(numFires, effectMuzzle);
        GameObject[] eff_light = Parent.GetEffects(numFires, effect_light);

        int decalCounter = 0;
        int groundImpactCounter = 0;
        int groundImpactAudioSourceCounter = 0;
        // Each recoil fires every position once; with two recoils and four positions, eight
        // flashes and shot sounds play in total.
        for (int r = 0; r < numRecoils; r++)
        {
            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", firingUnitDestination,
                                                                "time", time1,
                                                                "easetype", iTween.EaseType.easeInCirc));
            eff_muzzle = Parent.GetEffects(numFires, effectMuzzle);
            eff_light = Parent.GetEffects(numFires, effect_light);
            for (int i = 0; i < numFires; i++)
            {
                eff_muzzle[i].transform.parent = infantry.transform;
                eff_muzzle[i].transform.localPosition = firePos[i];
                eff_muzzle[i].transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));
                
                StartCoroutine(ActivateEffectOnDelay(eff_muzzle[i], 0.075f));

                eff_light[i].transform.parent = infantry.transform;
                eff_light[i].transform.localPosition = firePos[i];
                eff_light[i].SetActive(true);
                
                int rndSound = UnityEngine.Random.Range(1, 100);
                int useFireIdx = 0;
                // Range(1, 100) draws 1–99: 70 values pick slot 0, so the second sound comes up on
                // about three shots in ten.
                if (rndSound <= 70)
                    useFireIdx = 0;
                else
                    useFireIdx = 1;

                infantry.gameUnitSound.PlaySound("GUNS", fireSoundName[useFireIdx], 0.0f, eSoundFade.None, 0f, i);

                // Rifles eject one casing per shot; the infantry MG ejects a three-casing burst
                // only on the first shot of each recoil. Casings appear only while
                // Settings.GAME_SETTINGS_USEBULLETS is set.
                if (weapon.WeaponType != eWeaponType.MachineGunInf)
                    StartCoroutine(EjectSingleCartridge_Rifles(eff_muzzle[i].transform.position, infantry, target));
                else if (i == 0)
                    StartCoroutine(EjectSingleCartridge_MG(eff_muzzle[i].transform.position, infantry, target));

                float waittime = UnityEngine.Random.Range(0.04f, 0.14f);
                yield return new WaitForSeconds(waittime);
            }

            GameObject[] eff_lines = Parent.GetEffects(numFires, eEffectTypes.baseLineEffect_INF);
            float baseLen = 42;
            float scale = distance / baseLen;
            Vector3 lanePos = (posStart + posTarget) / 10;
            for (int i = 0; i < numFires; i++)
            {
                eff_lines[i].transform.position = eff_muzzle[i].transform.position;
                eff_lines[i].transform.localScale = new Vector3(1, 1, scale);
                eff_lines[i].transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0)); ;

                int rndDir = UnityEngine.Random.Range(0, 10);
                bool activate = true;
                // Rifle tracers are left hidden on a draw of 0–3, about 40% of shots; infantry MG
                // tracers always show.
                if (weapon.WeaponType != eWeaponType.MachineGunInf && rndDir < 4)
                    activate = false;
                if (activate)
                    StartCoroutine(ActivateEffectOnDelay(eff_lines[i], 0.04f));
            }

            yield return new WaitForSeconds(0.2f);

            // Three decals per shot for the infantry MG and one for rifles, capped by the ten
            // fetched; e.g. eight MG shots try 24 decals and place 10.
            int decalFrequency = 1;
            if (weapon.WeaponType == eWeaponType.MachineGunInf)
                decalFrequency = 3;

            for (int i = 0; i < numFires; i++)
            {
                float rndX = UnityEngine.Random.Range(0.5f, 4);
                float rndZ = UnityEngine.Random.Range(0.2f, 4);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                Vector3 groundEffectsPos = posTarget;
                groundEffectsPos.y = 3;
                cube.transform.position = groundEffectsPos;
                cube.transform.Translate(rndX * rndDir, 1.3f, rndZ * rndDir);

                if (decalCounter < eff_bullet_decal.Length)
                {
                    for (int d = 0; d < decalFrequency; d++)
                    {
                        if (decalCounter < eff_bullet_decal.Length)
                        {
                            Vector3 pos = cube.transform.position;

                            if (d > 0)
                            {
                                Vector2 vec = UnityEngine.Random.insideUnitCircle * 3.5f;
                                pos.x += vec.x;
                                pos.z += vec.y;
                                cube.transform.position = pos;
                            }

                            eff_bullet_decal[decalCounter].transform.position = pos;
                            eff_bullet_decal[decalCounter].transform.parent = target.transform;
                            eff_bullet_decal[decalCounter].gameObject.SetActive(true);
                            decalCounter++;
                        }
                    }
                }

                // Both counters wrap: ground effects cycle through the eight fetched, and audio
                // sources cycle through the shooter's sources.
                if (groundImpactCounter < eff_ground.Length)
                {
                    eff_ground[groundImpactCounter].transform.position = cube.transform.position;
                    groundImpactCounter++;

                    if (groundImpactCounter >= eff_ground.Length)
                        groundImpactCounter = 0;
                    StartCoroutine(ActivateEffectOnDelay(eff_ground[groundImpactCounter], 0, null, null, 0f, infantry.gameUnitSound.GetAudioSourceByIdx(groundImpactAudioSourceCounter)));
                    groundImpactAudioSourceCounter++;
                    if (groundImpactAudioSourceCounter >= infantry.gameUnitSound.audioSources.Length)
                        groundImpactAudioSourceCounter = 0;
                }
            }

            // eff_GroundRockHit is indexed by the recoil number, 0 or 1, well within the numFires
            // × 2 fetched.
            if (result != eCombatResult.FAIL)
            {
                Vector3 pos = cube.transform.position;
                pos.y += 1f;
                eff_GroundRockHit[r].transform.position = pos;
                StartCoroutine(ActivateEffectOnDelay(eff_GroundRockHit[r], 0.2f, null, null, 0f, infantry.gameUnitSound.GetAudioSourceByIdx(r)));
            }

            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", targetDestination,
                                                              "time", time1,
                                                              "easetype", iTween.EaseType.easeInCirc));
            float wait = UnityEngine.Random.Range(0.05f, 0.3f) - (0.02f * r);

            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", origPos,
                                                                "time", time2,
                                                                "easetype", iTween.EaseType.easeOutCirc));
            // On the last recoil the bullet sound plays three times, on audio sources 0, 1 and 2,
            // at 0.12, 0.23 and 0.29 s.
            if (r == numRecoils - 1)
            {
                yield return new WaitForSeconds(0.12f);
                infantry.gameUnitSound.PlaySound("GUNS", bulletSoundName, 0.3f, eSoundFade.None, 0f, 0);

                yield return new WaitForSeconds(0.11f);
                infantry.gameUnitSound.PlaySound("GUNS", bulletSoundName, 0.3f, eSoundFade.None, 0f, 1);

                yield return new WaitForSeconds(0.06f);
                infantry.gameUnitSound.PlaySound("GUNS", bulletSoundName, 0.3f, eSoundFade.None, 0f, 2);
            }

            for (int i = 0; i < numFires; i++)
            {
                eff_lines[i].SetActive(false);
                eff_light[i].SetActive(false);
            }
            yield return new WaitForSeconds(wait);
                
            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", origPosTarget,
                                                              "time", time2,
                                                              "easetype", iTween.EaseType.easeInCirc));
            yield return new WaitForSeconds(0.25f);
        }

        // A 0.8 s pause after both recoils lets the impacts finish before the result phase.
        yield return new WaitForSeconds(0.8f);

        // Proceed may start the result coroutine, which then runs alongside the turn back and
        // cleanup below.
        Proceed(id);
        yield return new WaitForSeconds(0.5f);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", origRotation, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(1.5f);

        // 1.5 s after the turn back, each effect type used by the volley is passed to HideAll.
        Parent.HideAll(effectMuzzle);
        Parent.HideAll(effect_light);
        Parent.HideAll(effectGround);
        Parent.HideAll(effectGroundRockHit);
        Parent.HideAll(effectBulletDecal);
    }

    /// <summary>
    /// Aims a tank cannon at a map square holding a wreck or building and sets up the muzzle blast,
    /// smoke, light, shell and impact smoke of a FIRE_TANK effect before starting the coroutines.
    /// </summary>
    private void TankFire_Destruction(string id, cGameUnit tank, cGameUnit targetWreck, cGameBuilding targetBuilding, eCombatResult result, MapSquare targetSquare)
    {
        eEffectTypes effectSoundExplosion = eEffectTypes.Alpha_CoreSmoke02_DESTRUCTION1;
        string soundExplosionName = string.Empty;
        string soundImpact = string.Empty;
        // DESTRUCTION_KILL and DESTRUCTION_DAMAGE share the destruction smoke and differ only in
        // the impact sound; any other result uses the FAIL smoke and a rock-impact sound.
        if (result == eCombatResult.DESTRUCTION_KILL)
        {
            effectSoundExplosion = eEffectTypes.Alpha_CoreSmoke02_DESTRUCTION1;
            soundExplosionName = string.Empty;
            soundImpact = "S008605480_building_collapse_scaffolding";
        }
        else if (result == eCombatResult.DESTRUCTION_DAMAGE)
        {
            effectSoundExplosion = eEffectTypes.Alpha_CoreSmoke02_DESTRUCTION1;
            soundExplosionName = string.Empty;
            soundImpact = "S029974988_stone_building_explosion";
        }
        else
        {
            effectSoundExplosion = eEffectTypes.Alpha_CoreSmoke02_DESTRUCTION1_FAIL;
            soundExplosionName = string.Empty;
            soundImpact = "rock_impact";
        }

        Vector3 posStart = Vector3.zero;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = tank.transform.position;
        cube.transform.rotation = tank.DraggableObject.transform.rotation;
        posStart = cube.transform.position;

        BoxCollider bx = tank.GetComponent<BoxCollider>();
        // The start point is later moved forward by half of the box collider's Z size along the
        // firing direction, e.g. a size of 10 puts the shell's start 5 units ahead of the tank's
        // origin.
        float lenHalf = bx.size.z;

        // The target point is the world position of the target square, read as an infantry
        // position, at height 1.
        Vector3 posTemp = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(targetSquare.Position.Micro_y, targetSquare.Position.Micro_x, UnitType.INFANTRY);
        posTemp.y = 1f;

        Vector3 xzDistance = posTemp - posStart;
        // Unsigned angle from world +Z, signed below by the tank's x against the target's: same
        // rule as the infantry routines.
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (tank.transform.position.x >= posTemp.x)
            angle = -angle;

        Vector3 xzDistance1 = posTemp - posStart;
        // angle1 is the angle between the tank's current forward and the target, made into 0–360
        // by the side test: a target 30° to the tank's left (negative local x) gives 330. It
        // becomes the turret's local Y rotation.
        float angle1 = Vector3.Angle(xzDistance1, cube.transform.forward);

        Vector3 localTargetPos = tank.transform.InverseTransformPoint(posTemp);
        Debug.Log("ANGOLO PRIMA " + angle1 + " " + localTargetPos.x);

        if (localTargetPos.x < 0)
            angle1 = 360 - angle1;

        Debug.Log("ANGOLO DOPO  " + angle1 + " " + localTargetPos.x);

        cube.transform.position = tank.transform.position;
        cube.transform.rotation = Quaternion.Euler(0, angle, 0);
        cube.transform.Translate(0, 0, lenHalf / 2f);

        posStart = cube.transform.position;

        GameObject mainEffect = Parent.GetEffects(1, eEffectTypes.FIRE_TANK)[0];

        GameObject fire_soundExplosion = Parent.GetEffects(1, effectSoundExplosion)[0];

        GameObject fire_Light_fire = mainEffect.transform.FindChild(soundExplosionName).gameObject;
        // The FIRE_TANK children are looked up by name, so that effect must contain
        // HeavySide3_TANK, PointLight_TANK, Rocket_Tank_Parent and TankFiringSmoke; a missing name
        // gives null from FindChild and .gameObject then throws.
        GameObject fire_heavySide = mainEffect.transform.FindChild("HeavySide3_TANK").gameObject;
        GameObject fire_lightside3 = mainEffect.transform.FindChild("PointLight_TANK").gameObject;
        GameObject fire_rocket = mainEffect.transform.FindChild("Rocket_Tank_Parent").gameObject;
        GameObject fire_smoke = mainEffect.transform.FindChild("TankFiringSmoke").gameObject;

        // The parent is activated while the flash, smoke, light, shell and impact smoke below are
        // each set inactive, so Animate_TankFire_Destruction can switch them on in order.
        mainEffect.SetActive(true);
        fire_Light_fire.transform.localPosition = new Vector3(0, -100, 0);

        Vector3 v = posStart;
        v.y = 1.2f;
        fire_heavySide.SetActive(false);
        fire_heavySide.transform.position = v;
        // The muzzle blast is laid on its side (90° about X) and turned to angle + 90 about Y, at
        // height 1.2.
        fire_heavySide.transform.localRotation = Quaternion.Euler(90, angle + 90, 0);

        fire_smoke.SetActive(false);
        fire_smoke.transform.position = v;
        fire_smoke.transform.rotation = Quaternion.Euler(0, angle, 0);

        Vector3 light3Pos = posStart;
        light3Pos.y = 3;
        fire_lightside3.SetActive(false);
        fire_lightside3.transform.position = light3Pos;

        Vector3 rocketPos = posStart;
        rocketPos.y = 1.2f;
        fire_rocket.SetActive(false);
        fire_rocket.transform.rotation = Quaternion.Euler(0, angle, 0);
        fire_rocket.transform.position = rocketPos;

        cube.transform.position = posStart;
        cube.transform.rotation = Quaternion.Euler(0, angle, 0);

        float distance = Vector3.Distance(posStart, posTemp);
        // The impact smoke goes 12 units short of the target along the firing line, at y 13.45;
        // e.g. a 40-unit shot places it 28 units from the muzzle.
        cube.transform.Translate(0, 0, distance - 12);
        Vector3 explPos = cube.transform.position;
        explPos.y = 13.45f;

        fire_soundExplosion.SetActive(false);
        fire_soundExplosion.transform.position = explPos;

        // The coroutine's angle parameter receives angle1, the turret-relative angle, and its
        // angle1 parameter receives the signed world angle.
        StartCoroutine(Animate_TankFire_Global_Destruction(id, tank, targetWreck, targetBuilding, angle1, angle, 
                                                           mainEffect, fire_rocket, posStart, explPos, 
                                                           fire_soundExplosion, fire_heavySide, fire_lightside3, 
                                                           cube, soundImpact, result, fire_smoke));
    }

    /// <summary>
    /// Turns the turret for 1 s, then starts the shot and the tank's recoil together; this
    /// coroutine ends 0.1 s later.
    /// </summary>
    private IEnumerator Animate_TankFire_Global_Destruction(string id, cGameUnit tank, cGameUnit targetWreck, cGameBuilding targetBuilding, float angle, float angle1,
                                                            GameObject mainEffect, GameObject fire_rocket, Vector3 posStart, Vector3 posTarget,
                                                            GameObject fire_explosion, GameObject fire_Muzzle, GameObject fire_light,
                                                            GameObject cube, string soundExplosionName, eCombatResult result, GameObject fire_smoke)
    {
        StartCoroutine(Animate_TankFire_Turret_Destruction(tank, angle));
        yield return new WaitForSeconds(1f);

        StartCoroutine(Animate_TankFire_Destruction(id, tank, targetWreck, targetBuilding, angle1,
                                                      mainEffect, fire_rocket, posStart, posTarget,
                                                      fire_explosion, fire_Muzzle, fire_light,
                                                      soundExplosionName, result, fire_smoke));

        StartCoroutine(Animate_TankFire_tankrecoil_Destruction(tank, posTarget, angle1));
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Plays the turret-traverse sound with a 1 s fade-out and turns the turret to the given Y
    /// angle as a local rotation over 1 s, keeping the X and Z of its current world Euler angles.
    /// </summary>
    private IEnumerator Animate_TankFire_Turret_Destruction(cGameUnit tank, float angle)
    {
        tank.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S004829998_pipemetalslideliteslow_4.ToString(), 0f, eSoundFade.FadeOut, 1f, 0);

        GameObject turret = tank.Tank_Turret;

        Vector3 rot = turret.transform.rotation.eulerAngles;
        rot.y = angle;

        Debug.Log("TURRET ANGLE " + angle);

        iTween.RotateTo(turret, iTween.Hash("rotation", rot, "time", 1, "islocal", true));
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// After 0.2 s, kicks the tank 16 units away from the target in 0.1 s and returns it to its
    /// start in 0.2 s.
    /// </summary>
    private IEnumerator Animate_TankFire_tankrecoil_Destruction(cGameUnit tank, Vector3 explPos, float angle)
    {
        yield return new WaitForSeconds(0.2f);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");

        // Adding 180 and then moving +16 on local Z is the same as moving 16 units back along the
        // firing angle: 30 becomes 210, whose +Z points away from the target.
        angle += 180;

        cubePos2.transform.position = tank.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, 16f);

        Vector3 origPos = tank.DraggableObject.transform.position;
        Vector3 origRot = tank.DraggableObject.transform.rotation.eulerAngles;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1f;

        float time1 = 0.1f;
        float time2 = 0.2f;

        iTween.MoveTo(tank.DraggableObject.gameObject, iTween.Hash("position", firingUnitDestination,
                                                          "time", time1,
                                                          "easetype", iTween.EaseType.easeInCirc));

        yield return new WaitForSeconds(time1);

        iTween.MoveTo(tank.DraggableObject.gameObject, iTween.Hash("position", origPos,
                                                           "time", time2,
                                                           "easetype", iTween.EaseType.easeOutCirc));

        cubePos2.transform.position = explPos;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, 3f);

        Vector3 origPosTarget = explPos;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;
    }

    /// <summary>
    /// Shoves the wreck, or the building when no wreck is given, 12 units along -Z of the given
    /// angle in 0.2 s and returns it in 0.3 s, using CUBE_Position3 as scratch transform.
    /// </summary>
    private IEnumerator Animate_TankFire_targetrecoil_Destruction(cGameUnit tank, cGameUnit targetWreck, cGameBuilding targetBuilding, float angle)
    {
        GameObject goTarget = null;
        // A null targetWreck makes the building the target, so one of the two must be non-null.
        if (targetWreck != null)
            goTarget = targetWreck.gameObject;
        else
            goTarget = targetBuilding.gameObject;

        GameObject cubePos2 = GameObject.Find("CUBE_Position3");

        cubePos2.transform.position = goTarget.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, -12f);

        Vector3 targetDest = cubePos2.transform.position;
        Vector3 origPos = goTarget.transform.position;

        float time1 = 0.2f;
        float time2 = 0.3f;

        iTween.MoveTo(goTarget, iTween.Hash("position", targetDest,
                                                          "time", time1,
                                                          "easetype", iTween.EaseType.easeInCirc));

        yield return new WaitForSeconds(time1);

        iTween.MoveTo(goTarget, iTween.Hash("position", origPos,
                                                           "time", time2,
                                                           "easetype", iTween.EaseType.easeOutCirc));

    }

    /// <summary>
    /// Flash, light and smoke on; after 0.2 s the cannon sound and shell flight start; flash and
    /// light go off 0.2 s later; when the shell arrives the impact smoke shows, the camera shakes
    /// and the target is shoved; a kill hides the target and plays its explosion; then Proceed, and
    /// 5 s later the remaining pieces are switched off.
    /// </summary>
    private IEnumerator Animate_TankFire_Destruction(string id, cGameUnit tank, cGameUnit targetWreck, cGameBuilding targetBuilding, float angle, GameObject mainEffect, GameObject fire_rocket, 
                                                       Vector3 posStart, Vector3 posTarget, GameObject fire_explosion, 
                                                       GameObject fire_Muzzle, GameObject fire_light, 
                                                       string soundExplosionName, eCombatResult result, GameObject fire_smoke)
    {
        fire_Muzzle.SetActive(true);
        fire_light.SetActive(true);
        fire_smoke.SetActive(true);
        yield return new WaitForSeconds(0.2f);

        tank.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S006219478_tank_fire_01.ToString(), 0.3f, 0);

        // The shell is the first child of Rocket_Tank_Parent: the child is shown and hidden, while
        // its parent is what flies.
        GameObject rocket = fire_rocket.transform.GetChild(0).transform.gameObject;
        fire_rocket.SetActive(true);
        rocket.SetActive(true);

        float dist = Vector3.Distance(posStart, posTarget);
        // Flight time is distance / 100 with a floor of 0.3 s: 50 units fly in 0.5 s, while 20
        // units would give 0.2 and are raised to 0.3.
        float rocketTime = dist / 100; ;
        if (rocketTime < 0.3f)
            rocketTime = 0.3f;

        // Stops any iTween on the shell child; the flight tween itself is placed on the parent
        // fire_rocket.
        iTween.Stop(rocket.gameObject);
        iTween.MoveTo(fire_rocket.gameObject, iTween.Hash("position", posTarget,
                                                      "time", rocketTime,
                                                      "easetype", iTween.EaseType.easeInSine));

        yield return new WaitForSeconds(0.2f);

        fire_Muzzle.SetActive(false);
        fire_light.SetActive(false);

        // With the 0.2 s wait above, the impact comes rocketTime after launch; the 0.3 s floor
        // keeps this wait at 0.1 s or more.
        yield return new WaitForSeconds(rocketTime - 0.2f);

        angle += 180;
        // The impact smoke is turned to the reversed angle minus 90 about Y; e.g. angle 30 becomes
        // 210 and the smoke gets 120.
        Vector3 euler = fire_explosion.transform.eulerAngles;
        euler.y = angle - 90;
        fire_explosion.transform.eulerAngles = euler;

        fire_explosion.SetActive(true);
        rocket.SetActive(false);

        // DESTRUCTION_KILL shakes the camera harder than DESTRUCTION_DAMAGE; any other result does
        // not shake it.
        if (result == eCombatResult.DESTRUCTION_KILL)
            Settings.GAMEWORLD.CIM.cameraScript.ShakeBigger();
        else if (result == eCombatResult.DESTRUCTION_DAMAGE)
            Settings.GAMEWORLD.CIM.cameraScript.ShakeNormal();

        tank.gameUnitSound.PlaySound("VARIOUS", soundExplosionName, 0.3f, 0);
        StartCoroutine(Animate_TankFire_targetrecoil_Destruction(tank, targetWreck, targetBuilding, angle));

        // On a kill the target model is hidden and the scene object TANK_EXPLODING_01 plays its
        // explosion on the wreck or the building; 0.5 s then pass before Proceed.
        if (result == eCombatResult.DESTRUCTION_KILL)
        {
            //Hide MODEL
            if (targetWreck != null)
            {
                targetWreck.gameObject.SetActive(false);

                //Show & Activate explosion system
                string goName = string.Empty;
                goName = "TANK_EXPLODING_01";

                GameObject goInfExplode = GameObject.Find(goName);
                scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
                script.Explode(targetWreck, "Explode");
            }
            else
            {
                targetBuilding.gameObject.SetActive(false);

                //Show & Activate explosion system
                string goName = string.Empty;
                goName = "TANK_EXPLODING_01";

                GameObject goInfExplode = GameObject.Find(goName);
                scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
                script.ExplodeBuilding(targetBuilding, "Explode");
            }

            yield return new WaitForSeconds(0.5f);
        }

        // Proceed can start ApplyResultDestruction; the three waits after it, 5 s in all, come
        // before the light, smoke and effect parent are switched off.
        Proceed(id);

        yield return new WaitForSeconds(2f);
        yield return new WaitForSeconds(1.5f);
        yield return new WaitForSeconds(1.5f);

        fire_light.SetActive(false);
        fire_smoke.SetActive(false);
        
        mainEffect.SetActive(false);
    }

    /// <summary>
    /// Same setup as TankFire, including the turret turn, but the target is a point derived from
    /// the blast area's corner square rather than a unit.
    /// </summary>
    private void HowitzerFire(cGameUnit tank, AreaShootingAction asa, eCombatResult result, string id)
    {
        string effect_fx_4 = string.Empty;
        string effect_fx_3 = string.Empty;
        string soundExplosionName = string.Empty;

        // DAMAGEMARKERS, KILL, DAMAGE and SUPPRESSIONMARKERS take the large explosion child as the
        // impact and the FAIL child as the other; FAIL swaps the two and uses the medium sound;
        // any other result leaves all three names empty.
        if (result == eCombatResult.DAMAGEMARKERS || result == eCombatResult.KILL || result == eCombatResult.DAMAGE || result == eCombatResult.SUPPRESSIONMARKERS)
        {
            effect_fx_4 = "Explosion_TANK";
            effect_fx_3 = "Explosion_TANK_FAIL";
            soundExplosionName = "S008746065_explosionlarge";
        }
        else if (result == eCombatResult.FAIL)
        {
            effect_fx_4 = "Explosion_TANK_FAIL";
            effect_fx_3 = "Explosion_TANK";
            soundExplosionName = "S008746104_explosionmedium";
        }

        Vector3 posStart = Vector3.zero;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = tank.transform.position;
        cube.transform.rotation = tank.DraggableObject.transform.rotation;
        posStart = cube.transform.position;

        BoxCollider bx = tank.GetComponent<BoxCollider>();
        float lenHalf = bx.size.z;

        // Target point: the left-corner square's world position moved by AreaWidth in +x and -z,
        // at height 2.2; e.g. a corner at (100, 0, 200) with AreaWidth 10 gives (110, 2.2, 190).
        Vector3 posTemp = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(asa.ActualBlastArea.LeftCorner.Micro_y, asa.ActualBlastArea.LeftCorner.Micro_x, UnitType.INFANTRY);
        posTemp.y = 2.2f;

        posTemp.x += Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
        posTemp.z -= Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;

        Vector3 xzDistance = posTemp - posStart;
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (tank.transform.position.x >= posTemp.x)
            angle = -angle;

        // target is built the same way as posTemp and feeds the turret-relative angle below.
        Vector3 target = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(asa.ActualBlastArea.LeftCorner.Micro_y, asa.ActualBlastArea.LeftCorner.Micro_x, UnitType.INFANTRY);
        target.y = 2.2f;
        target.x += Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
        target.z -= Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;

        Vector3 xzDistance1 = target - posStart;
        float angle1 = Vector3.Angle(xzDistance1, cube.transform.forward);

        Vector3 localTargetPos = tank.transform.InverseTransformPoint(target);
        Debug.Log("ANGOLO PRIMA " + angle1 + " " + localTargetPos.x);

        if (localTargetPos.x < 0)
            angle1 = 360 - angle1;

        Debug.Log("ANGOLO DOPO  " + angle1 + " " + localTargetPos.x);

        cube.transform.position = tank.transform.position;
        cube.transform.rotation = Quaternion.Euler(0, angle, 0);
        cube.transform.Translate(0, 0, lenHalf / 2f);

        posStart = cube.transform.position;

        GameObject mainEffect = Parent.GetEffects(1, eEffectTypes.FIRE_TANK)[0];

        GameObject fire_groundExplosion = mainEffect.transform.FindChild(effect_fx_4).gameObject;
        GameObject fire_otherExplosion = mainEffect.transform.FindChild(effect_fx_3).gameObject;

        GameObject fire_heavySide = mainEffect.transform.FindChild("HeavySide3_TANK").gameObject;
        GameObject fire_lightside3 = mainEffect.transform.FindChild("PointLight_TANK").gameObject;
        GameObject fire_rocket = mainEffect.transform.FindChild("Rocket_Tank_Parent").gameObject;
        GameObject fire_smoke = mainEffect.transform.FindChild("TankFiringSmoke").gameObject;

        mainEffect.SetActive(true);
        // The other explosion variant is parked 100 units below its parent.
        fire_otherExplosion.transform.localPosition = new Vector3(0, -100, 0);

        Vector3 v = posStart;
        v.y = 1.2f;
        fire_heavySide.SetActive(false);
        fire_heavySide.transform.position = v;
        fire_heavySide.transform.localRotation = Quaternion.Euler(90, angle + 90, 0);

        fire_smoke.SetActive(false);
        fire_smoke.transform.position = v;
        fire_smoke.transform.rotation = Quaternion.Euler(0, angle, 0);

        Vector3 light3Pos = posStart;
        light3Pos.y = 3;
        fire_lightside3.SetActive(false);
        fire_lightside3.transform.position = light3Pos;

        Vector3 rocketPos = posStart;
        rocketPos.y = 1.2f;
        fire_rocket.SetActive(false);
        fire_rocket.transform.rotation = Quaternion.Euler(0, angle, 0);
        fire_rocket.transform.position = rocketPos;

        cube.transform.position = posStart;
        cube.transform.rotation = Quaternion.Euler(0, angle, 0);

        float distance = Vector3.Distance(posStart, posTemp);
        // The impact point is 7 units short of the target along the firing line, at height 2.2; a
        // 50-unit shot lands 43 units from the muzzle.
        cube.transform.Translate(0, 0, distance - 7);
        Vector3 explPos = cube.transform.position;
        explPos.y = 2.2f;

        fire_groundExplosion.SetActive(false);
        fire_groundExplosion.transform.position = explPos;

        StartCoroutine(Animate_HowitzerFire_Global(id, tank, angle1, angle,
                                                   mainEffect, fire_rocket, posStart, explPos, 
                                                   fire_groundExplosion, fire_heavySide, fire_lightside3, 
                                                   cube, soundExplosionName, result, fire_smoke));
    }

    /// <summary>
    /// Turns the turret for 1 s, then starts the shot and the hull recoil together; this coroutine
    /// ends 0.1 s later.
    /// </summary>
    private IEnumerator Animate_HowitzerFire_Global(string id, cGameUnit tank, float angle, float angle1,
                                                    GameObject mainEffect, GameObject fire_rocket, Vector3 posStart, Vector3 posTarget,
                                                     GameObject fire_explosion, GameObject fire_Muzzle, GameObject fire_light, GameObject cube,
                                                     string soundExplosionName, eCombatResult result, GameObject fire_smoke)
    {
        StartCoroutine(Animate_HowitzerFire_Turret(tank, angle));
        yield return new WaitForSeconds(1f);

        StartCoroutine(Animate_HowitzerFire(id, tank, angle,
                                            mainEffect, fire_rocket, posStart, posTarget,
                                            fire_explosion, fire_Muzzle, fire_light,
                                            soundExplosionName, result, fire_smoke));

        StartCoroutine(Animate_HowitzerFire_tankrecoil(tank, angle1));
        yield return new WaitForSeconds(0.1f);
    }

    private IEnumerator Animate_HowitzerFire_Turret(cGameUnit tank, float angle)
    {
        tank.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S004829998_pipemetalslideliteslow_4.ToString(), 0f, eSoundFade.FadeOut, 1f, 0);

        GameObject turret = tank.Tank_Turret;

        Vector3 rot = turret.transform.rotation.eulerAngles;
        rot.y = angle;

        Debug.Log("TURRET ANGLE " + angle);

        iTween.RotateTo(turret, iTween.Hash("rotation", rot, "time", 1, "islocal", true));
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// After 0.2 s, kicks the tank 16 units back along -Z of the given angle in 0.1 s and returns
    /// it in 0.2 s; the Global coroutine passes the signed world angle here.
    /// </summary>
    private IEnumerator Animate_HowitzerFire_tankrecoil(cGameUnit tank, float angle)
    {
        yield return new WaitForSeconds(0.2f);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");

        cubePos2.transform.position = tank.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, -16f);

        Vector3 origPos = tank.DraggableObject.transform.position;
        Vector3 origRot = tank.DraggableObject.transform.rotation.eulerAngles;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1f;

        float time1 = 0.1f;
        float time2 = 0.2f;

        iTween.MoveTo(tank.DraggableObject.gameObject, iTween.Hash("position", firingUnitDestination,
                                                          "time", time1,
                                                          "easetype", iTween.EaseType.easeInCirc));

        yield return new WaitForSeconds(time1);

        iTween.MoveTo(tank.DraggableObject.gameObject, iTween.Hash("position", origPos,
                                                           "time", time2,
                                                           "easetype", iTween.EaseType.easeOutCirc));
    }

    /// <summary>
    /// Waits 0.1 s and moves nothing.
    /// </summary>
    private IEnumerator Animate_HowitzerFire_targetrecoil(cGameUnit tank, Vector3 targetPos, float angle)
    {
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// The tank shot's sequence without a target shove: flash, cannon sound, shell flight, impact
    /// explosion with its sound, then Proceed at once, the shell hidden 2 s later and the rest 3 s
    /// after that.
    /// </summary>
    private IEnumerator Animate_HowitzerFire(string id, cGameUnit tank, float angle, GameObject mainEffect, GameObject fire_rocket, 
                                            Vector3 posStart, Vector3 posTarget, GameObject fire_explosion, 
                                            GameObject fire_Muzzle, GameObject fire_light, 
                                            string soundExplosionName, eCombatResult result, GameObject fire_smoke)
    {
        fire_Muzzle.SetActive(true);
        fire_light.SetActive(true);
        fire_smoke.SetActive(true);
        yield return new WaitForSeconds(0.2f);

        tank.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S006219478_tank_fire_01.ToString(), 0.3f, 0);

        GameObject rocket = fire_rocket.transform.GetChild(0).transform.gameObject;
        fire_rocket.SetActive(true);
        rocket.SetActive(true);

        float dist = Vector3.Distance(posStart, posTarget);
        float rocketTime = dist / 100; ;
        if (rocketTime < 0.3f)
            rocketTime = 0.3f;

        iTween.Stop(rocket.gameObject);
        iTween.MoveTo(fire_rocket.gameObject, iTween.Hash("position", posTarget,
                                                      "time", rocketTime,
                                                      "easetype", iTween.EaseType.easeInSine));

        yield return new WaitForSeconds(0.2f);

        fire_Muzzle.SetActive(false);
        fire_light.SetActive(false);

        yield return new WaitForSeconds(rocketTime - 0.2f);

        fire_explosion.SetActive(true);

        tank.gameUnitSound.PlaySound("GUNS", soundExplosionName, 0.3f, 0);
        // Proceed is called at the moment of impact, so the result phase starts while the
        // explosion plays.
        Proceed(id);

        yield return new WaitForSeconds(2f);
        rocket.SetActive(false);

        yield return new WaitForSeconds(1.5f);
        yield return new WaitForSeconds(1.5f);

        fire_light.SetActive(false);
        fire_smoke.SetActive(false);

        mainEffect.SetActive(false);
    }

    /// <summary>
    /// Aims a tank cannon at a target unit's DraggableObject and prepares the FIRE_TANK children;
    /// the combat result chooses which explosion child is the impact.
    /// </summary>
    private void TankFire(cGameUnit tank, cGameUnit target, eCombatResult result, string id)
    {
        string effect_fx_4 = string.Empty;
        string effect_fx_3 = string.Empty;
        string soundExplosionName = string.Empty;

        if (result == eCombatResult.DAMAGEMARKERS || result == eCombatResult.KILL || result == eCombatResult.DAMAGE || result == eCombatResult.SUPPRESSIONMARKERS)
        {
            effect_fx_4 = "Explosion_TANK";
            effect_fx_3 = "Explosion_TANK_FAIL";
            soundExplosionName = "S008746065_explosionlarge";
        }
        else if (result == eCombatResult.FAIL)
        {
            effect_fx_4 = "Explosion_TANK_FAIL";
            effect_fx_3 = "Explosion_TANK";
            soundExplosionName = "S008746104_explosionmedium";
        }

        Vector3 posStart = Vector3.zero;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = tank.transform.position;
        cube.transform.rotation = tank.DraggableObject.transform.rotation;
        posStart = cube.transform.position;

        BoxCollider bx = tank.GetComponent<BoxCollider>();
        float lenHalf = bx.size.z;

        Vector3 posTemp = target.DraggableObject.transform.position;
        // The aim point is the target's position at height 1; the side test below also reads the
        // DraggableObject's x.
        posTemp.y = 1f;

        Vector3 xzDistance = posTemp - posStart;
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (tank.transform.position.x >= target.DraggableObject.transform.position.x)
            angle = -angle;

        Vector3 xzDistance1 = posTemp - posStart;
        float angle1 = Vector3.Angle(xzDistance1, cube.transform.forward);

        Vector3 localTargetPos = tank.transform.InverseTransformPoint(posTemp);
        Debug.Log("ANGOLO PRIMA " + angle1 + " " + localTargetPos.x);

        if (localTargetPos.x < 0)
            angle1 = 360 - angle1;

        Debug.Log("ANGOLO DOPO  " + angle1 + " " + localTargetPos.x);

        cube.transform.position = tank.transform.position;
        cube.transform.rotation = Quaternion.Euler(0, angle, 0);
        cube.transform.Translate(0, 0, lenHalf / 2f);

        posStart = cube.transform.position;

        GameObject mainEffect = Parent.GetEffects(1, eEffectTypes.FIRE_TANK)[0];

        GameObject fire_groundExplosion = mainEffect.transform.FindChild(effect_fx_4).gameObject;
        GameObject fire_otherExplosion = mainEffect.transform.FindChild(effect_fx_3).gameObject;

        GameObject fire_heavySide = mainEffect.transform.FindChild("HeavySide3_TANK").gameObject;
        GameObject fire_lightside3 = mainEffect.transform.FindChild("PointLight_TANK").gameObject;
        GameObject fire_rocket = mainEffect.transform.FindChild("Rocket_Tank_Parent").gameObject;
        GameObject fire_smoke = mainEffect.transform.FindChild("TankFiringSmoke").gameObject;

        mainEffect.SetActive(true);
        // The explosion child not chosen for the impact is parked 100 units below its parent.
        fire_otherExplosion.transform.localPosition = new Vector3(0, -100, 0);

        Vector3 v = posStart;
        v.y = 1.2f;
        fire_heavySide.SetActive(false);
        fire_heavySide.transform.position = v;
        fire_heavySide.transform.localRotation = Quaternion.Euler(90, angle + 90, 0);

        fire_smoke.SetActive(false);
        fire_smoke.transform.position = v;
        fire_smoke.transform.rotation = Quaternion.Euler(0, angle, 0);

        Vector3 light3Pos = posStart;
        light3Pos.y = 3;
        fire_lightside3.SetActive(false);
        fire_lightside3.transform.position = light3Pos;

        Vector3 rocketPos = posStart;
        rocketPos.y = 1.2f;
        fire_rocket.SetActive(false);
        fire_rocket.transform.rotation = Quaternion.Euler(0, angle, 0);
        fire_rocket.transform.position = rocketPos;

        cube.transform.position = posStart;
        cube.transform.rotation = Quaternion.Euler(0, angle, 0);

        float distance = Vector3.Distance(posStart, posTemp);
        // The impact lands 7 units short of the target at height 2.2; a 30-unit shot lands 23
        // units from the muzzle.
        cube.transform.Translate(0, 0, distance - 7);
        Vector3 explPos = cube.transform.position;
        explPos.y = 2.2f;

        fire_groundExplosion.SetActive(false);
        fire_groundExplosion.transform.position = explPos;

        StartCoroutine(Animate_TankFire_Global(id, tank, target, angle1, angle,
                                               mainEffect, fire_rocket, posStart, explPos,
                                               fire_groundExplosion, fire_heavySide, fire_lightside3, cube,
                                               soundExplosionName, result, fire_smoke));
    }

    /// <summary>
    /// Turns the turret for 1 s, then starts the shot and the hull recoil together; the turret and
    /// shot receive the turret-relative angle, the recoil the signed world angle.
    /// </summary>
    private IEnumerator Animate_TankFire_Global(string id, cGameUnit tank, cGameUnit target, float angle, float angle1, 
                                                GameObject mainEffect, GameObject fire_rocket, Vector3 posStart, Vector3 posTarget,
                                                GameObject fire_explosion, GameObject fire_Muzzle, GameObject fire_light, GameObject cube,
                                                string soundExplosionName, eCombatResult result, GameObject fire_smoke)
    {
        StartCoroutine(Animate_TankFire_Turret(tank, angle));
        yield return new WaitForSeconds(1f);

        StartCoroutine(Animate_TankFire(id, tank, target, angle, 
                                        mainEffect, fire_rocket, posStart, posTarget,
                                        fire_explosion, fire_Muzzle, fire_light,
                                        soundExplosionName, result, fire_smoke));
        
        StartCoroutine(Animate_TankFire_tankrecoil(tank, target, angle1));
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Plays the turret-traverse sound with a 1 s fade-out and turns the turret to the given local
    /// Y angle over 1 s.
    /// </summary>
    private IEnumerator Animate_TankFire_Turret(cGameUnit tank, float angle)
    {
        tank.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S004829998_pipemetalslideliteslow_4.ToString(), 0f, eSoundFade.FadeOut, 1f, 0);

        GameObject turret = tank.Tank_Turret;

        Vector3 rot = turret.transform.rotation.eulerAngles;
        rot.y = angle;

        Debug.Log("TURRET ANGLE " + angle);

        iTween.RotateTo(turret, iTween.Hash("rotation", rot, "time", 1, "islocal", true));
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// After 0.2 s, kicks the tank 16 units back along -Z of the signed world angle in 0.1 s and
    /// returns it in 0.2 s.
    /// </summary>
    private IEnumerator Animate_TankFire_tankrecoil(cGameUnit tank, cGameUnit target, float angle)
    {
        yield return new WaitForSeconds(0.2f);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");

        cubePos2.transform.position = tank.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, -16f);

        Vector3 origPos = tank.DraggableObject.transform.position;
        Vector3 origRot = tank.DraggableObject.transform.rotation.eulerAngles;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1f;

        float time1 = 0.1f;
        float time2 = 0.2f;

        iTween.MoveTo(tank.DraggableObject.gameObject, iTween.Hash("position", firingUnitDestination,
                                                          "time", time1,
                                                          "easetype", iTween.EaseType.easeInCirc));

        yield return new WaitForSeconds(time1);

        iTween.MoveTo(tank.DraggableObject.gameObject, iTween.Hash("position", origPos,
                                                           "time", time2,
                                                           "easetype", iTween.EaseType.easeOutCirc));

        cubePos2.transform.position = target.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, 3f);

        Vector3 origPosTarget = target.DraggableObject.transform.position;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;
    }

    /// <summary>
    /// Moves the target 12 units along -Z of the given angle in 0.2 s and back in 0.3 s, using
    /// CUBE_Position3; Animate_TankFire passes its turret-relative angle here.
    /// </summary>
    private IEnumerator Animate_TankFire_targetrecoil(cGameUnit tank, cGameUnit target, float angle)
    {
        GameObject cubePos2 = GameObject.Find("CUBE_Position3");

        cubePos2.transform.position = target.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, -12f);

        Vector3 targetDest = cubePos2.transform.position;
        Vector3 origPos = target.DraggableObject.transform.position;

        float time1 = 0.2f;
        float time2 = 0.3f;

        iTween.MoveTo(target.DraggableObject.gameObject, iTween.Hash("position", targetDest,
                                                          "time", time1,
                                                          "easetype", iTween.EaseType.easeInCirc));

        yield return new WaitForSeconds(time1);

        iTween.MoveTo(target.DraggableObject.gameObject, iTween.Hash("position", origPos,
                                                           "time", time2,
                                                           "easetype", iTween.EaseType.easeOutCirc));

    }

    /// <summary>
    /// Flash, light and smoke on; after 0.2 s the cannon sound and shell flight start; flash and
    /// light go off 0.2 s later; at arrival the chosen explosion and its sound play, the target is
    /// shoved and Proceed runs; 2 s later the shell is hidden and 3 s after that the rest.
    /// </summary>
    private IEnumerator Animate_TankFire(string id, cGameUnit tank, cGameUnit target, float angle, GameObject mainEffect, GameObject fire_rocket, 
                                         Vector3 posStart, Vector3 posTarget, GameObject fire_explosion, 
                                         GameObject fire_Muzzle, GameObject fire_light, 
                                         string soundExplosionName, eCombatResult result, GameObject fire_smoke)
    {
        fire_Muzzle.SetActive(true);
        fire_light.SetActive(true);
        fire_smoke.SetActive(true);
        yield return new WaitForSeconds(0.2f);

        // A unit-specific CLIP_CANNON_FIRE replaces the default cannon sound.
        string tankCannonSoundName = eSoundsGUNS.S006219478_tank_fire_01.ToString();
        if (tank.unit.CLIP_CANNON_FIRE != null)
        {
            tankCannonSoundName = tank.unit.CLIP_CANNON_FIRE;
        }
        tank.gameUnitSound.PlaySound("GUNS", tankCannonSoundName, 0.15f, 0);

        GameObject rocket = fire_rocket.transform.GetChild(0).transform.gameObject;
        fire_rocket.SetActive(true);
        rocket.SetActive(true);

        float dist = Vector3.Distance(posStart, posTarget);
        float rocketTime = dist / 100;; ;
        if (rocketTime < 0.3f)
            rocketTime = 0.3f;

        iTween.Stop(rocket.gameObject);
        iTween.MoveTo(fire_rocket.gameObject, iTween.Hash("position", posTarget,
                                                      "time", rocketTime,
                                                      "easetype", iTween.EaseType.easeInSine));

        yield return new WaitForSeconds(0.2f);

        fire_Muzzle.SetActive(false);
        fire_light.SetActive(false);

        yield return new WaitForSeconds(rocketTime - 0.2f);

        fire_explosion.SetActive(true);

        tank.gameUnitSound.PlaySound("GUNS", soundExplosionName, 0.3f, 0);

        // The target shove and Proceed both start at the moment of impact.
        StartCoroutine(Animate_TankFire_targetrecoil(tank, target, angle));

        Proceed(id);

        // Cleanup timing: the shell stays 2 s after impact, the light, smoke and effect parent 3 s
        // more.
        yield return new WaitForSeconds(2f);
        rocket.SetActive(false);
        
        yield return new WaitForSeconds(1.5f);
        yield return new WaitForSeconds(1.5f);

        fire_light.SetActive(false);
        fire_smoke.SetActive(false);

        mainEffect.SetActive(false);
    }

    /// <summary>
    /// Aims an infantry rocket weapon at a square holding a wreck or building, reading the
    /// shooter's own transform for the start point and angles.
    /// </summary>
    private void BazookaFire_Destruction(cGameUnit infantry, cGameUnit targetWreck, cGameBuilding targetBuilding, eCombatResult result, string id, MapSquare targetSquare)
    {
        //La bazooka deve sparare dall'unità effettiva
        Vector3 infOrigRotation = infantry.transform.rotation.eulerAngles;
        Vector3 posStart = infantry.DraggableObject.transform.position;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = infantry.transform.position;
        cube.transform.rotation = infantry.transform.rotation;
        posStart = cube.transform.position;

        // The target point is the square's world position, read as an infantry position, at height
        // 2.2.
        Vector3 posTarget = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(targetSquare.Position.Micro_y, targetSquare.Position.Micro_x, UnitType.INFANTRY);
        posTarget.y = 2.2f;

        //inseguimento di target
        Vector3 xzDistance = posTarget - posStart;
        // Signed world angle, as in the other routines: unsigned angle from +Z, negated when the
        // shooter's x is not less than the target's.
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (infantry.transform.position.x >= posTarget.x)
            angle = -angle;

        //inseguimento di "posizione" (in avanti e indietro o sx e dx)
        Vector3 xzDistance1 = posTarget - posStart;
        // Angle from the shooter's forward, made 0–360 below: 180 - angle1 + 180 equals 360 -
        // angle1, so 30° to the left becomes 330.
        float angle1 = Vector3.Angle(xzDistance1, cube.transform.forward);

        Vector3 localTargetPos = infantry.transform.InverseTransformPoint(posTarget);
        Debug.Log("ANGOLO PRIMA " + angle1 + " " + localTargetPos.x);

        if (localTargetPos.x < 0)
            angle1 = 180 - angle1 + 180;

        Debug.Log("ANGOLO DOPO  " + angle1 + " " + localTargetPos.x);

        // The coroutine's angle parameter receives angle1 (relative to the shooter's facing) and
        // its angle1 parameter the signed world angle.
        StartCoroutine(Animate_BazookaFire_Global_Destruction(id, angle1, angle, infantry, targetWreck, targetBuilding, posStart, posTarget, infOrigRotation, cube,  result));
    }

    /// <summary>
    /// Turns the shooter over 0.3 s, waits 0.4 s, starts the rocket coroutine and waits 0.3 s more
    /// before ending.
    /// </summary>
    private IEnumerator Animate_BazookaFire_Global_Destruction(string id, float angle, float angle1, cGameUnit infantry, cGameUnit targetWreck, cGameBuilding targetBuilding, Vector3 posStart, Vector3 posTarget, Vector3 origRotation, GameObject cube, eCombatResult result)
    {
        Vector3 rot = Vector3.zero;
        // Uses this coroutine's angle1, the signed world angle, plus 180 as the local Y rotation.
        rot.y = angle1 + 180;

        Debug.Log("INF ANGLE " + angle);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", rot, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(0.4f);

        StartCoroutine(Animate_BazookaFire_recoil_Destruction(id, angle, angle1, infantry, targetWreck, targetBuilding, posStart, posTarget, origRotation, cube, result));
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// One rocket shot: shooter kick, flash and light, bazooka sound, a projectile flown to 7 units
    /// short of the target, impact smoke and rock hit with sound and camera shake, kill handling,
    /// target shove, then Proceed, the turn back and HideAll.
    /// </summary>
    private IEnumerator Animate_BazookaFire_recoil_Destruction(string id, float angle, float angle1, cGameUnit infantry, cGameUnit targetWreck, cGameBuilding targetBuilding, Vector3 posStart, Vector3 posTarget, Vector3 origRotation, GameObject cube, eCombatResult result)
    {
        //INIT EFFECTS AND EFFECTS PARAM

        float targetRecoilDistance = 0;
        GameObject eff_ground = null;
        GameObject eff_GroundRockHit = null;
        eEffectTypes effect_ground = eEffectTypes.Alpha_CoreSmoke02_DESTRUCTION1;
        eEffectTypes effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
        string soundImpactName = string.Empty;

        if (result == eCombatResult.DESTRUCTION_KILL)
        {
            effect_ground = eEffectTypes.Alpha_CoreSmoke02_DESTRUCTION1;
            soundImpactName = "S008605480_building_collapse_scaffolding";
        }
        else if (result == eCombatResult.DESTRUCTION_DAMAGE)
        {
            effect_ground = eEffectTypes.Alpha_CoreSmoke02_DESTRUCTION1;
            soundImpactName = "S029974988_stone_building_explosion";
        }
        else
        {
            effect_ground = eEffectTypes.Alpha_CoreSmoke02_DESTRUCTION1_FAIL;
            soundImpactName = "rock_impact";
        }

        // The push is -3 for every destruction result, i.e. 3 units back along -Z of angleRecoil.
        targetRecoilDistance = -3f;
        eff_ground = Parent.GetEffects(1, effect_ground)[0];
        eff_GroundRockHit = Parent.GetEffects(1, effect_groundRockHit)[0];

        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = infantry.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        // The shooter's kick point is 5 units along local Z of angle, at height 1.2.
        cubePos2.transform.Translate(0, 0, 5f);

        Vector3 origPos = infantry.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;

        cubePos2.transform.position = posTarget;
        // angleRecoil is the relative angle turned by 180; with the -3 move it sets the target's
        // pushed point, at height 3.2.
        float angleRecoil = angle1 + 180;
        cubePos2.transform.rotation = Quaternion.Euler(0, angleRecoil, 0);
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);

        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 3.2f;

        GameObject eff_muzzle = null;
        GameObject eff_light = null;

        GameObject sniperBullet = null;

        float time1 = 0.1f;
        float time2 = 0.2f;

        float numRecoils = 1;

        for (int r = 0; r < numRecoils; r++)
        {
            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", firingUnitDestination,
                                                                "time", time1,
                                                                "easetype", iTween.EaseType.easeInCirc));

            Vector3 firePos = Vector3.zero;
            firePos.y = 2.2f;

            eff_muzzle = Parent.GetEffects(1, eEffectTypes.sniperMuzzleFire)[0];
            eff_light = Parent.GetEffects(1, eEffectTypes.PointLight_INF)[0];

            for (int i = 0; i < 1; i++)
            {

                eff_muzzle.transform.parent = infantry.transform;
                // The flash sits 4 units behind the shooter's local origin at height 2.2 and faces
                // angle1.
                eff_muzzle.transform.localPosition = new Vector3(0, 2.2f, -4);
                eff_muzzle.transform.rotation = Quaternion.Euler(new Vector3(0, angle1, 0));
                StartCoroutine(ActivateEffectOnDelay(eff_muzzle, 0.075f));

                eff_light.transform.parent = infantry.transform;
                eff_light.transform.localPosition = new Vector3(0, 2.2f, 0);
                eff_light.SetActive(true);

                infantry.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S027089720_bazooka.ToString(), 0.3f, 0);                
            }
            yield return new WaitForSeconds(0.05f);

            // The sniperBullet effect is the visible projectile, placed at the start at height 2.2
            // and turned to angle1.
            sniperBullet = Parent.GetEffects(1, eEffectTypes.sniperBullet)[0];
            
            Vector3 rocketPos = posStart;
            rocketPos.y = 2.2f;
            sniperBullet.SetActive(true);
            sniperBullet.transform.rotation = Quaternion.Euler(0, angle1, 0);
            sniperBullet.transform.position = rocketPos;

            float dist = Vector3.Distance(posStart, posTarget);
            // Flight time is distance / 100 with a 0.3 s floor, e.g. 60 units take 0.6 s.
            float rocketTime = dist / 100; ;
            if (rocketTime < 0.3f)
                rocketTime = 0.3f;

            cube.transform.position = posStart;
            cube.transform.rotation = Quaternion.Euler(0, angle1, 0);

            float distance1 = Vector3.Distance(rocketPos, posTarget);
            // The projectile's end point is 7 units short of the target along angle1.
            cube.transform.Translate(0, 0, distance1 - 7);
            Vector3 explPos = cube.transform.position;

            iTween.Stop(sniperBullet.gameObject);
            iTween.MoveTo(sniperBullet.gameObject, iTween.Hash("position", explPos,
                                                          "time", rocketTime,
                                                          "easetype", iTween.EaseType.easeInSine));

            float waitPreEnd = 0.5f;
            // The two waits add up to rocketTime when it is 0.5 s or more; a shorter flight still
            // waits 0.5 s, since a negative WaitForSeconds ends at once. E.g. 40 units give
            // rocketTime 0.4 and the impact after about 0.5 s.
            yield return new WaitForSeconds(waitPreEnd);

            yield return new WaitForSeconds(rocketTime - waitPreEnd);

            for (int i = 0; i < 1; i++)
            {
                float rndX = UnityEngine.Random.Range(0.5f, 4);
                float rndZ = UnityEngine.Random.Range(0.2f, 4);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                cube.transform.position = explPos;
                // The impact point is 3 units above the projectile's end point.
                cube.transform.Translate(0, 3, 0);

                eff_ground.transform.position = cube.transform.position;

                angle += 180;
                Vector3 euler = eff_ground.transform.eulerAngles;
                // The impact smoke is yawed to angleRecoil minus 90.
                euler.y = angleRecoil - 90;
                eff_ground.transform.eulerAngles = euler;

                eff_GroundRockHit.transform.position = cube.transform.position;

                // The ground smoke plays the impact sound on the shooter's first audio source; the
                // rock hit shows after its own delay without a sound.
                StartCoroutine(ActivateEffectOnDelay(eff_ground, 0.08f, "VARIOUS", soundImpactName, 0f, infantry.gameUnitSound.audioSources[0]));
                StartCoroutine(ActivateEffectOnDelay(eff_GroundRockHit, 0.08f));

                if (result == eCombatResult.DESTRUCTION_KILL)
                    Settings.GAMEWORLD.CIM.cameraScript.ShakeBigger();
                else if (result == eCombatResult.DESTRUCTION_DAMAGE)
                    Settings.GAMEWORLD.CIM.cameraScript.ShakeNormal();
            }

            // On a kill the wreck or building is hidden and TANK_EXPLODING_01 plays its explosion
            // on it.
            if (result == eCombatResult.DESTRUCTION_KILL)
            {
                if (targetWreck != null)
                {
                    targetWreck.gameObject.SetActive(false);

                    //Show & Activate explosion system
                    string goName = string.Empty;
                    goName = "TANK_EXPLODING_01";

                    GameObject goInfExplode = GameObject.Find(goName);
                    scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
                    script.Explode(targetWreck, "Explode");
                }
                else
                {
                    targetBuilding.gameObject.SetActive(false);

                    //Show & Activate explosion system
                    string goName = string.Empty;
                    goName = "TANK_EXPLODING_01";

                    GameObject goInfExplode = GameObject.Find(goName);
                    scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
                    script.ExplodeBuilding(targetBuilding, "Explode");
                }
            }

            // The shove moves a wreck's DraggableObject or, when no wreck is given, the building's
            // own GameObject.
            GameObject targetGameObject = null;
            if (targetWreck != null)
                targetGameObject = targetWreck.DraggableObject;
            else
                targetGameObject = targetBuilding.gameObject;

            Vector3 origPosTarget = targetGameObject.transform.position;
            // The target is pushed over 0.2 s and the shooter moved back over 0.2 s; after a
            // random 0.05–0.3 s wait the target returns over 0.1 s, then 1 s passes.
            iTween.MoveTo(targetGameObject, iTween.Hash("position", targetDestination,
                                                              "time", time2,
                                                              "easetype", iTween.EaseType.easeInCirc));
            float wait = UnityEngine.Random.Range(0.05f, 0.3f) - (0.02f * r);

            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", origPos,
                                                                "time", time2,
                                                                "easetype", iTween.EaseType.easeOutCirc));
            yield return new WaitForSeconds(wait);

            iTween.MoveTo(targetGameObject, iTween.Hash("position", origPosTarget,
                                                              "time", time1,
                                                              "easetype", iTween.EaseType.easeInCirc));
            yield return new WaitForSeconds(1);
        }

        eff_muzzle.SetActive(false);
        eff_light.SetActive(false);

        sniperBullet.SetActive(false);

        // Proceed comes after the loop; the turn back follows 1.5 s later and HideAll 1 s after
        // that.
        Proceed(id);
        
        yield return new WaitForSeconds(1.5f);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", origRotation, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(1);

        Parent.HideAll(effect_ground);

        Parent.HideAll(effect_groundRockHit);

        eff_light.SetActive(false);
    }

    /// <summary>
    /// Non-destruction rocket shot at a unit: the aim point is the given map square, while the sign
    /// of the world angle comes from the target unit's x.
    /// </summary>
    private void BazookaFire(cGameUnit infantry, cGameUnit target, eCombatResult result, string id, MapSquare targetSquare)
    {
        //La bazooka deve sparare dall'unità effettiva
        Vector3 infOrigRotation = infantry.transform.rotation.eulerAngles;
        Vector3 posStart = infantry.DraggableObject.transform.position;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = infantry.transform.position;
        cube.transform.rotation = infantry.transform.rotation;
        posStart = cube.transform.position;

        // The square's world position at height 2.2 is the aim point.
        Vector3 posTarget = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(targetSquare.Position.Micro_y, targetSquare.Position.Micro_x, UnitType.INFANTRY);
        posTarget.y = 2.2f;

        //inseguimento di target
        Vector3 xzDistance = posTarget - posStart;
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (infantry.transform.position.x >= target.transform.position.x)
            angle = -angle;

        //inseguimento di "posizione" (in avanti e indietro o sx e dx)
        Vector3 xzDistance1 = posTarget - posStart;
        float angle1 = Vector3.Angle(xzDistance1, cube.transform.forward);

        Vector3 localTargetPos = infantry.transform.InverseTransformPoint(posTarget);
        Debug.Log("ANGOLO PRIMA " + angle1 + " " + localTargetPos.x);

        if (localTargetPos.x < 0)
            angle1 = 180 - angle1 + 180;

        Debug.Log("ANGOLO DOPO  " + angle1 + " " + localTargetPos.x);

        // As in the destruction variant, the coroutine's angle receives angle1 (relative) and its
        // angle1 the signed world angle.
        StartCoroutine(Animate_BazookaFire_Global(id, angle1, angle, infantry, target, posStart, posTarget, infOrigRotation, cube, result));
    }

    /// <summary>
    /// Turns the shooter over 0.3 s, waits 0.4 s, starts the rocket coroutine and waits 0.3 s more.
    /// </summary>
    private IEnumerator Animate_BazookaFire_Global(string id, float angle, float angle1, cGameUnit infantry, 
                                                   cGameUnit target, Vector3 posStart, Vector3 posTarget, 
                                                   Vector3 origRotation, GameObject cube, eCombatResult result)
    {
        Vector3 rot = Vector3.zero;
        rot.y = angle1 + 180;

        Debug.Log("INF ANGLE " + angle);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", rot, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(0.4f);

        StartCoroutine(Animate_BazookaFire_recoil(id, angle, angle1, infantry, target, posStart, posTarget, origRotation, cube,  result));
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Like the destruction variant, but effects and push depend on the combat result, and a KILL
    /// hides the target unit and plays the infantry or tank explosion by unit type.
    /// </summary>
    private IEnumerator Animate_BazookaFire_recoil(string id, float angle, float angle1, cGameUnit infantry, cGameUnit target,
                                                   Vector3 posStart, Vector3 posTarget, Vector3 origRotation, GameObject cube, eCombatResult result)
    {
        //INIT EFFECTS AND EFFECTS PARAM

        float targetRecoilDistance = 0;
        GameObject eff_ground = null;
        GameObject eff_GroundRockHit = null;
        eEffectTypes effect_ground = eEffectTypes.Explosion_02_TANK_FAIL;
        eEffectTypes effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
        string soundImpactName = string.Empty;
        // DAMAGE, KILL and DAMAGEMARKERS count as hits: 3-unit push, hit explosion and explosion
        // sound; anything else pushes 0.5 units with the fail effect and a bullet-impact sound.
        if (result == eCombatResult.DAMAGE || result == eCombatResult.KILL || result == eCombatResult.DAMAGEMARKERS)
        {
            targetRecoilDistance = -3f;
            effect_ground = eEffectTypes.Alpha_Core06_HIT;
            effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
            soundImpactName = eSoundsGUNS.S025679622_explosion_8.ToString();
        }
        else
        {
            targetRecoilDistance = -0.5f;
            effect_ground = eEffectTypes.Alpha_Core06_FAIL;
            effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
            soundImpactName = eSoundsGUNS.S008723888_bullet_impact.ToString();
        }
        eff_ground = Parent.GetEffects(1, effect_ground)[0];
        eff_GroundRockHit = Parent.GetEffects(1, effect_groundRockHit)[0];

        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = infantry.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, 5f);

        Vector3 origPos = infantry.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;

        cubePos2.transform.position = target.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        // targetRecoilDistance is negative, so the target moves back along -Z of angle, e.g. 3
        // units on a hit, at height 3.2.
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);

        Vector3 origPosTarget = target.DraggableObject.transform.position;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 3.2f;

        GameObject eff_muzzle = null;
        GameObject eff_light = null;

        GameObject sniperBullet = null;

        float time1 = 0.1f;
        float time2 = 0.2f;

        float numRecoils = 1;

        for (int r = 0; r < numRecoils; r++)
        {
            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", firingUnitDestination,
                                                                "time", time1,
                                                                "easetype", iTween.EaseType.easeInCirc));

            Vector3 firePos = Vector3.zero;
            firePos.y = 2.2f;

            eff_muzzle = Parent.GetEffects(1, eEffectTypes.sniperMuzzleFire)[0];
            eff_light = Parent.GetEffects(1, eEffectTypes.PointLight_INF)[0];

            for (int i = 0; i < 1; i++)
            {

                eff_muzzle.transform.parent = infantry.transform;
                eff_muzzle.transform.localPosition = new Vector3(0, 2.2f, -4);
                eff_muzzle.transform.rotation = Quaternion.Euler(new Vector3(0, angle1, 0));
                StartCoroutine(ActivateEffectOnDelay(eff_muzzle, 0.075f));

                eff_light.transform.parent = infantry.transform;
                eff_light.transform.localPosition = new Vector3(0, 2.2f, 0);
                eff_light.SetActive(true);

                infantry.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S027089720_bazooka.ToString(), 0.3f, 0);
            }
            yield return new WaitForSeconds(0.05f);

            sniperBullet = Parent.GetEffects(1, eEffectTypes.sniperBullet)[0];

            Vector3 rocketPos = posStart;
            rocketPos.y = 2.2f;
            sniperBullet.SetActive(true);
            sniperBullet.transform.rotation = Quaternion.Euler(0, angle1, 0);
            sniperBullet.transform.position = rocketPos;

            float dist = Vector3.Distance(posStart, posTarget);
            float rocketTime = dist / 100; ;
            if (rocketTime < 0.3f)
                rocketTime = 0.3f;

            cube.transform.position = posStart;
            cube.transform.rotation = Quaternion.Euler(0, angle1, 0);

            float distance1 = Vector3.Distance(rocketPos, posTarget);
            cube.transform.Translate(0, 0, distance1 - 7);
            Vector3 explPos = cube.transform.position;

            iTween.Stop(sniperBullet.gameObject);
            iTween.MoveTo(sniperBullet.gameObject, iTween.Hash("position", explPos,
                                                          "time", rocketTime,
                                                          "easetype", iTween.EaseType.easeInSine));

            float waitPreEnd = 0.5f;
            yield return new WaitForSeconds(waitPreEnd);

            yield return new WaitForSeconds(rocketTime - waitPreEnd);

            for (int i = 0; i < 1; i++)
            {
                float rndX = UnityEngine.Random.Range(0.5f, 4);
                float rndZ = UnityEngine.Random.Range(0.2f, 4);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                cube.transform.position = explPos;
                cube.transform.Translate(0, 3, 0);

                eff_ground.transform.position = cube.transform.position;

                eff_GroundRockHit.transform.position = cube.transform.position;

                // Both impact objects play the impact sound through the shared sound manager after
                // their own random 0.05–0.13 s delay, so it is heard twice.
                StartCoroutine(ActivateEffectOnDelay(eff_ground, 0.08f, "GUNS", soundImpactName, 0f));
                StartCoroutine(ActivateEffectOnDelay(eff_GroundRockHit, 0.08f, "GUNS", soundImpactName, 0f));
            }

            // On KILL the target is hidden and INF_EXPLODING_01 or TANK_EXPLODING_01, chosen by
            // unit type, plays the explosion on it.
            if (result == eCombatResult.KILL)
            {
                target.gameObject.SetActive(false);

                //Show & Activate explosion system
                string goName = string.Empty;
                if (target.unit.UnitType == UnitType.INFANTRY)
                    goName = "INF_EXPLODING_01";
                else
                    goName = "TANK_EXPLODING_01";

                GameObject goInfExplode = GameObject.Find(goName);
                scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
                script.Explode(target, "Explode");
            }

            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", targetDestination,
                                                              "time", time2,
                                                              "easetype", iTween.EaseType.easeInCirc));
            float wait = UnityEngine.Random.Range(0.05f, 0.3f) - (0.02f * r);

            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", origPos,
                                                                "time", time2,
                                                                "easetype", iTween.EaseType.easeOutCirc));
            yield return new WaitForSeconds(wait);

            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", origPosTarget,
                                                              "time", time1,
                                                              "easetype", iTween.EaseType.easeInCirc));

            // Here Proceed is called inside the recoil loop, right after the target's return
            // starts; the loop runs once.
            Proceed(id);
            yield return new WaitForSeconds(1);
        }

        eff_muzzle.SetActive(false);
        eff_light.SetActive(false);

        sniperBullet.SetActive(false);

        yield return new WaitForSeconds(1.5f);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", origRotation, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(1);

        Parent.HideAll(effect_ground);

        Parent.HideAll(effect_groundRockHit);

        eff_light.SetActive(false);
    }

    /// <summary>
    /// Thrown grenade at the blast-area corner shifted by AreaWidth; its aiming matches the rocket
    /// routines.
    /// </summary>
    private void GrenadeFire(cGameUnit infantry, AreaShootingAction asa, eCombatResult result, string id)
    {
        Vector3 infOrigRotation = infantry.transform.rotation.eulerAngles;
        Vector3 posStart = infantry.DraggableObject.transform.position;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = infantry.transform.position;
        cube.transform.rotation = infantry.transform.rotation;
        posStart = cube.transform.position;

        Vector3 posTarget = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(asa.ActualBlastArea.LeftCorner.Micro_y, asa.ActualBlastArea.LeftCorner.Micro_x, UnitType.INFANTRY);
        posTarget.y = 2.2f;
        posTarget.x += Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
        posTarget.z -= Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;

        //inseguimento di target
        Vector3 xzDistance = posTarget - posStart;
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (infantry.transform.position.x >= posTarget.x)
            angle = -angle;

        //inseguimento di "posizione" (in avanti e indietro o sx e dx)
        Vector3 xzDistance1 = posTarget - posStart;
        float angle1 = Vector3.Angle(xzDistance1, cube.transform.forward);

        Vector3 localTargetPos = infantry.transform.InverseTransformPoint(posTarget);
        Debug.Log("ANGOLO PRIMA " + angle1 + " " + localTargetPos.x);

        if (localTargetPos.x < 0)
            angle1 = 180 - angle1 + 180;

        Debug.Log("ANGOLO DOPO  " + angle1 + " " + localTargetPos.x);

        StartCoroutine(Animate_GrenadeFire_Global(id, angle1, angle, infantry, asa, posStart, posTarget, infOrigRotation, cube, result));
    }

    private IEnumerator Animate_GrenadeFire_Global(string id, float angle, float angle1, cGameUnit infantry, 
                                                   AreaShootingAction asa, Vector3 posStart, Vector3 posTarget,
                                                   Vector3 origRotation, GameObject cube, eCombatResult result)
    {
        Vector3 rot = Vector3.zero;
        rot.y = angle1 + 180;

        Debug.Log("INF ANGLE " + angle);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", rot, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(0.4f);

        StartCoroutine(Animate_GrenadeFire_recoil(id, angle, angle1, infantry, asa, posStart, posTarget, origRotation, cube,  result));
        yield return new WaitForSeconds(0.3f);
    }

    private IEnumerator Animate_GrenadeFire_recoil(string id, float angle, float angle1, cGameUnit infantry, AreaShootingAction asa,
                                                   Vector3 posStart, Vector3 posTarget, Vector3 origRotation, GameObject cube, eCombatResult result)
    {
        //INIT EFFECTS AND EFFECTS PARAM

        float targetRecoilDistance = 0;
        GameObject eff_ground = null;
        GameObject eff_GroundRockHit = null;
        eEffectTypes effect_ground = eEffectTypes.Explosion_02_TANK_FAIL;
        eEffectTypes effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
        string soundImpactName = string.Empty;
        // Hit and miss choose the same effect and sound; this routine moves no target unit.
        if (result == eCombatResult.DAMAGE || result == eCombatResult.KILL || result == eCombatResult.DAMAGEMARKERS)
        {
            targetRecoilDistance = -3f;
            effect_ground = eEffectTypes.Alpha_Core01;
            effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
            soundImpactName = eSoundsGUNS.GRENADE_EXPLOSION.ToString();
        }
        else
        {
            targetRecoilDistance = -0.5f;
            effect_ground = eEffectTypes.Alpha_Core01;
            effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
            soundImpactName = eSoundsGUNS.GRENADE_EXPLOSION.ToString();
        }
        eff_ground = Parent.GetEffects(1, effect_ground)[0];
        eff_GroundRockHit = Parent.GetEffects(1, effect_groundRockHit)[0];
        
        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = infantry.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, 5f);

        Vector3 origPos = infantry.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;

        cubePos2.transform.position = posTarget;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);

        Vector3 origPosTarget = posTarget;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;

        GameObject eff_muzzle = null;
        GameObject eff_light = null;

        GameObject sniperBullet = null;

        float time1 = 0.1f;
        float time2 = 0.2f;

        float numRecoils = 1;

        for (int r = 0; r < numRecoils; r++)
        {
            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", firingUnitDestination,
                                                                "time", time1,
                                                                "easetype", iTween.EaseType.easeInCirc));

            Vector3 firePos = Vector3.zero;
            firePos.y = 2.2f;

            eff_muzzle = Parent.GetEffects(1, eEffectTypes.sniperMuzzleFire)[0];
            eff_light = Parent.GetEffects(1, eEffectTypes.PointLight_INF)[0];

            // The throw sound plays, then 0.25 s pass before the projectile appears.
            infantry.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.GRENADE_START.ToString(), 0.3f, 0);
            yield return new WaitForSeconds(0.25f);

            for (int i = 0; i < 0; i++)
            {

                eff_muzzle.transform.parent = infantry.transform;
                eff_muzzle.transform.localPosition = new Vector3(0, 2.2f, -4);
                eff_muzzle.transform.rotation = Quaternion.Euler(new Vector3(0, angle1, 0));
                StartCoroutine(ActivateEffectOnDelay(eff_muzzle, 0.075f));

                eff_light.transform.parent = infantry.transform;
                eff_light.transform.localPosition = new Vector3(0, 2.2f, 0);
                eff_light.SetActive(true);
            }
            yield return new WaitForSeconds(0.05f);

            // The sniperBullet effect is the grenade, placed at the start at height 2.2.
            sniperBullet = Parent.GetEffects(1, eEffectTypes.sniperBullet)[0];

            Vector3 rocketPos = posStart;
            rocketPos.y = 2.2f;
            sniperBullet.SetActive(true);
            sniperBullet.transform.rotation = Quaternion.Euler(0, angle1, 0);
            sniperBullet.transform.position = rocketPos;

            float dist = Vector3.Distance(posStart, posTarget);
            // Flight time is distance / 30 with a 0.4 s floor, slower than a rocket: 60 units take
            // 2 s, while 9 units are raised to 0.4 s.
            float rocketTime = dist / 30; ;
            if (rocketTime < 0.4f)
                rocketTime = 0.4f;

            iTween.Stop(sniperBullet.gameObject);


            // Four-point path: start, points a quarter and three quarters of the way raised to y
            // 30, then the target, giving a high arc that iTween follows in rocketTime.
            Vector3[] points = new Vector3[4];
            points[0] = sniperBullet.transform.position;
            points[1] = Vector3.Lerp(sniperBullet.transform.position, posTarget, 0.25f);
            points[1].y = 30;
            points[2] = Vector3.Lerp(sniperBullet.transform.position, posTarget, 0.75f);
            points[2].y = 30;
            points[3] = posTarget;

            iTween.MoveTo(sniperBullet.gameObject, iTween.Hash("path", points, "position", posTarget,"time", rocketTime,
                                                     "easetype", iTween.EaseType.easeInSine));

            float waitPreEnd = 0.5f;
            // The two waits add up to rocketTime when it is 0.5 s or more, and to 0.5 s otherwise.
            yield return new WaitForSeconds(waitPreEnd);

            yield return new WaitForSeconds(rocketTime - waitPreEnd);

            for (int i = 0; i < 1; i++)
            {
                float rndX = UnityEngine.Random.Range(0.5f, 4);
                float rndZ = UnityEngine.Random.Range(0.2f, 4);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                // The blast lands at a random spot up to 4 units off the target point in x and z,
                // 3 units up.
                cube.transform.position = posTarget;
                cube.transform.Translate(rndX * rndDir, 3, rndZ * rndDir);

                eff_ground.transform.position = cube.transform.position;
                eff_GroundRockHit.transform.position = cube.transform.position;
                // Both impact objects play the grenade explosion sound, each after its own random
                // delay.
                StartCoroutine(ActivateEffectOnDelay(eff_ground, 0.08f, "GUNS", soundImpactName, 0f));
                StartCoroutine(ActivateEffectOnDelay(eff_GroundRockHit, 0.08f, "GUNS", soundImpactName, 0f));
            }

            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", origPos,
                                                                "time", time2,
                                                                "easetype", iTween.EaseType.easeOutCirc));
        }

        // Proceed comes 0.15 s after the blast; the turn back follows 2.5 s later and the effects
        // are hidden 3 s after that.
        yield return new WaitForSeconds(0.15f);
        Proceed(id);

        float wait = 1.5f;
        yield return new WaitForSeconds(wait);

        yield return new WaitForSeconds(1f);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", origRotation, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(3f);

        eff_muzzle.SetActive(false);
        eff_light.SetActive(false);

        sniperBullet.SetActive(false);

        Parent.HideAll(effect_ground);
        Parent.HideAll(effect_groundRockHit);
    }

    /// <summary>
    /// Same aiming and flow as GrenadeFire, used for rifle grenades, mortars and smoke grenades,
    /// with the bazooka sound at launch and a lower, single-peak arc.
    /// </summary>
    private void RifleGrenadeFire(cGameUnit infantry, AreaShootingAction asa, eCombatResult result, string id)
    {
        Vector3 infOrigRotation = infantry.transform.rotation.eulerAngles;
        Vector3 posStart = infantry.DraggableObject.transform.position;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = infantry.transform.position;
        cube.transform.rotation = infantry.transform.rotation;
        posStart = cube.transform.position;

        Vector3 posTarget = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(asa.ActualBlastArea.LeftCorner.Micro_y, asa.ActualBlastArea.LeftCorner.Micro_x, UnitType.INFANTRY);
        posTarget.y = 2.2f;
        posTarget.x += Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;
        posTarget.z -= Settings.GAMEWORLD.GAME_Scenario.MapManager.AreaWidth;

        //inseguimento di target
        Vector3 xzDistance = posTarget - posStart;
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (infantry.transform.position.x >= posTarget.x)
            angle = -angle;

        //inseguimento di "posizione" (in avanti e indietro o sx e dx)
        Vector3 xzDistance1 = posTarget - posStart;
        float angle1 = Vector3.Angle(xzDistance1, cube.transform.forward);

        Vector3 localTargetPos = infantry.transform.InverseTransformPoint(posTarget);
        Debug.Log("ANGOLO PRIMA " + angle1 + " " + localTargetPos.x);

        if (localTargetPos.x < 0)
            angle1 = 180 - angle1 + 180;

        Debug.Log("ANGOLO DOPO  " + angle1 + " " + localTargetPos.x);

        StartCoroutine(Animate_RifleGrenadeFire_Global(id, angle1, angle, infantry, asa, posStart, posTarget, infOrigRotation, cube, result));
    }

    private IEnumerator Animate_RifleGrenadeFire_Global(string id, float angle, float angle1, cGameUnit infantry, AreaShootingAction asa,
                                                        Vector3 posStart, Vector3 posTarget, Vector3 origRotation, GameObject cube, eCombatResult result)
    {
        Vector3 rot = Vector3.zero;
        rot.y = angle1 + 180;

        Debug.Log("INF ANGLE " + angle);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", rot, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(0.4f);

        StartCoroutine(Animate_RifleGrenadeFire_recoil(id, angle, angle1, infantry, asa, posStart, posTarget, origRotation, cube, result));
        yield return new WaitForSeconds(0.3f);
    }

    private IEnumerator Animate_RifleGrenadeFire_recoil(string id, float angle, float angle1, cGameUnit infantry, AreaShootingAction asa,
                                                        Vector3 posStart, Vector3 posTarget, Vector3 origRotation, GameObject cube, eCombatResult result)
    {
        //INIT EFFECTS AND EFFECTS PARAM

        float targetRecoilDistance = 0;
        GameObject eff_ground = null;
        GameObject eff_GroundRockHit = null;
        eEffectTypes effect_ground = eEffectTypes.Explosion_02_TANK_FAIL;
        eEffectTypes effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
        string soundImpactName = string.Empty;
        if (result == eCombatResult.DAMAGE || result == eCombatResult.KILL || result == eCombatResult.DAMAGEMARKERS)
        {
            targetRecoilDistance = -3f;
            effect_ground = eEffectTypes.Alpha_Core01;
            effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
            soundImpactName = eSoundsGUNS.GRENADE_EXPLOSION.ToString();
        }
        else
        {
            targetRecoilDistance = -0.5f;
            effect_ground = eEffectTypes.Alpha_Core01;
            effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
            soundImpactName = eSoundsGUNS.GRENADE_EXPLOSION.ToString();
        }
        eff_ground = Parent.GetEffects(1, effect_ground)[0];
        eff_GroundRockHit = Parent.GetEffects(1, effect_groundRockHit)[0];

        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = infantry.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, 5f);

        Vector3 origPos = infantry.transform.position;
        Vector3 firingUnitDestination = cubePos2.transform.position;
        firingUnitDestination.y = 1.2f;

        cubePos2.transform.position = posTarget;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle, 0);
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);

        Vector3 origPosTarget = posTarget;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 1.2f;

        GameObject eff_muzzle = null;
        GameObject eff_light = null;

        GameObject sniperBullet = null;

        float time1 = 0.1f;
        float time2 = 0.2f;

        float numRecoils = 1;

        for (int r = 0; r < numRecoils; r++)
        {
            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", firingUnitDestination,
                                                                "time", time1,
                                                                "easetype", iTween.EaseType.easeInCirc));

            Vector3 firePos = Vector3.zero;
            firePos.y = 2.2f;

            eff_muzzle = Parent.GetEffects(1, eEffectTypes.sniperMuzzleFire)[0];
            eff_light = Parent.GetEffects(1, eEffectTypes.PointLight_INF)[0];

            infantry.gameUnitSound.PlaySound("GUNS", eSoundsGUNS.S027089720_bazooka.ToString(), 0.3f, 0);
            yield return new WaitForSeconds(0.25f);

            for (int i = 0; i < 0; i++)
            {

                eff_muzzle.transform.parent = infantry.transform;
                eff_muzzle.transform.localPosition = new Vector3(0, 2.2f, -4);
                eff_muzzle.transform.rotation = Quaternion.Euler(new Vector3(0, angle1, 0));
                StartCoroutine(ActivateEffectOnDelay(eff_muzzle, 0.075f));

                eff_light.transform.parent = infantry.transform;
                eff_light.transform.localPosition = new Vector3(0, 2.2f, 0);
                eff_light.SetActive(true);
            }
            yield return new WaitForSeconds(0.05f);

            sniperBullet = Parent.GetEffects(1, eEffectTypes.sniperBullet)[0];

            Vector3 rocketPos = posStart;
            rocketPos.y = 2.2f;
            sniperBullet.SetActive(true);
            sniperBullet.transform.rotation = Quaternion.Euler(0, angle1, 0);
            sniperBullet.transform.position = rocketPos;

            float dist = Vector3.Distance(posStart, posTarget);
            // Flight time is distance / 45 with a 0.4 s floor, e.g. 90 units take 2 s.
            float rocketTime = dist / 45; ;
            if (rocketTime < 0.4f)
                rocketTime = 0.4f;

            iTween.Stop(sniperBullet.gameObject);


            // Three-point path: start, a point 40% of the way raised to y 20, then the target;
            // easeOutQuad slows it toward the end.
            Vector3[] points = new Vector3[3];
            points[0] = sniperBullet.transform.position;
            points[1] = Vector3.Lerp(sniperBullet.transform.position, posTarget, 0.4f);
            points[1].y = 20;
            points[2] = posTarget;

            iTween.MoveTo(sniperBullet.gameObject, iTween.Hash("path", points, "position", posTarget, "time", rocketTime,
                                                "easetype", iTween.EaseType.easeOutQuad));

			// This routine waits the full flight time before the blast.
			yield return new WaitForSeconds(rocketTime);

			for (int i = 0; i < 1; i++)
            {
                float rndX = UnityEngine.Random.Range(0.5f, 4);
                float rndZ = UnityEngine.Random.Range(0.2f, 4);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                cube.transform.position = posTarget;
                cube.transform.Translate(rndX * rndDir, 3, rndZ * rndDir);

                eff_ground.transform.position = cube.transform.position;
                eff_GroundRockHit.transform.position = cube.transform.position;
                StartCoroutine(ActivateEffectOnDelay(eff_ground, 0.08f, "GUNS", soundImpactName, 0f));
                StartCoroutine(ActivateEffectOnDelay(eff_GroundRockHit, 0.08f, "GUNS", soundImpactName, 0f));
            }

            // The shooter returns to its start with linear easing over 0.2 s.
            iTween.MoveTo(infantry.DraggableObject, iTween.Hash("position", origPos,
                                                                "time", time2,
                                                                "easetype", iTween.EaseType.linear));
        }

        // Proceed runs right after the blast; 1 s later the shooter turns back, and 3 s after that
        // the effects are hidden.
        Proceed(id);

        yield return new WaitForSeconds(1f);

        iTween.RotateTo(infantry.DraggableObject, iTween.Hash("rotation", origRotation, "time", 0.3f, "islocal", true));
        yield return new WaitForSeconds(3f);

        eff_muzzle.SetActive(false);
        eff_light.SetActive(false);

        sniperBullet.SetActive(false);

        Parent.HideAll(effect_ground);
        Parent.HideAll(effect_groundRockHit);
    }

    /// <summary>
    /// Public entry for a sticky bomb on target; no shooter is animated, only the charge on the
    /// target.
    /// </summary>
    public void StickyBombFire(string id, cGameUnit target, eCombatResult result)
    {
        StartCoroutine(Animate_StickyBombFire(id, target, result));
    }

    /// <summary>
    /// Detonates one sticky bomb: after 0.55 s the bomb from GetAStickyBomb explodes, 0.1 s later
    /// impact effects play at the target, which is pushed in a random direction and returned; then
    /// the sticky-bomb label is updated, Proceed is called, and effects are hidden 2.5 s later.
    /// </summary>
    private IEnumerator Animate_StickyBombFire(string id, cGameUnit target, eCombatResult result)
    {	
		// The starting 5 is replaced by -3 on a hit or -0.5 otherwise before it is used.
		float targetRecoilDistance = 5f;

        GameObject eff_ground = null;
        GameObject eff_GroundRockHit = null;
        eEffectTypes effect_ground = eEffectTypes.Explosion_02_TANK_FAIL;
        eEffectTypes effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
        string soundImpactName = string.Empty;
        if (result == eCombatResult.DAMAGE || result == eCombatResult.KILL || result == eCombatResult.DAMAGEMARKERS)
        {
            targetRecoilDistance = -3f;
            effect_ground = eEffectTypes.Alpha_Core06_HIT;
            effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
            soundImpactName = eSoundsGUNS.S025679622_explosion_8.ToString();
        }
        else
        {
            targetRecoilDistance = -0.5f;
            effect_ground = eEffectTypes.Alpha_Core06_FAIL;
            effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
            soundImpactName = eSoundsGUNS.S008723888_bullet_impact.ToString();
        }
        eff_ground = Parent.GetEffects(1, effect_ground)[0];
        eff_GroundRockHit = Parent.GetEffects(1, effect_groundRockHit)[0];

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = target.DraggableObject.transform.position;
        // With ints, Random.Range(0, 360) picks a whole-degree push direction from 0 to 359.
        int rndAngle = UnityEngine.Random.Range(0, 360);
        cubePos2.transform.rotation = Quaternion.Euler(0, rndAngle, 0);
        cubePos2.transform.Translate(0, 0, targetRecoilDistance);

        Vector3 origPosTarget = target.DraggableObject.transform.position;
        Vector3 targetDestination = cubePos2.transform.position;
        targetDestination.y = 2.2f;

        float time1 = 0.1f;
        float time2 = 0.2f;

        float numRecoils = 1;

        for (int r = 0; r < numRecoils; r++)
        {
			yield return new WaitForSeconds(0.05f);

            // The blast point is the target's position at height 3.
            Vector3 explPos = target.DraggableObject.transform.position;
            explPos.y = 3;

			yield return new WaitForSeconds(0.5f);

            GameObject goSB = target.GetAStickyBomb();
            // If the target has no bomb object left, the bomb explosion is skipped but the impact
            // effects still play.
            if(goSB != null)
            {
                GameObject goInfExplode = GameObject.Find("INF_EXPLODING_01");
                scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
                script.StickyBombExplode(goSB, "Explode");
            }

            yield return new WaitForSeconds(0.1f);

            eff_ground.transform.position = explPos;
            eff_GroundRockHit.transform.position = explPos;

            StartCoroutine(ActivateEffectOnDelay(eff_ground, 0.08f, "GUNS", soundImpactName, 0f));
            StartCoroutine(ActivateEffectOnDelay(eff_GroundRockHit, 0.08f, "GUNS", soundImpactName, 0f));

			yield return new WaitForSeconds(0.2f);

			iTween.MoveTo(target.DraggableObject, iTween.Hash("position", targetDestination,
                                                              "time", time2,
                                                              "easetype", iTween.EaseType.easeInCirc));

            float wait = UnityEngine.Random.Range(0.05f, 0.3f) - (0.02f * r);

			yield return new WaitForSeconds(wait);

			iTween.MoveTo(target.DraggableObject, iTween.Hash("position", origPosTarget,
                                                              "time", time1,
                                                              "easetype", iTween.EaseType.easeInCirc));
        }

		yield return new WaitForSeconds(0.35f);

        //Enable LabelStickyBombs
        target.UpdateStickyBombs(null);

		// Proceed comes 0.35 s after the target's return starts and after the label update.
		Proceed(id);

		yield return new WaitForSeconds(2.5f);

        Parent.HideAll(effect_ground);
        Parent.HideAll(effect_groundRockHit);
    }

    /// <summary>
    /// Sets up a light vehicle's machine-gun bursts at a target unit: picks impact effects and
    /// sounds by result, fetches impacts, computes the world and turret-relative angles, places
    /// muzzle and light, and starts the firing coroutine.
    /// </summary>
    public void LV_MachineGunFire(cGameUnit lv, cGameUnit target, eCombatResult result, string id)
    {
        float targetRecoilDistance = 0;

        GameObject[] eff_ground = null;
        GameObject[] eff_GroundRockHit = null;
        eEffectTypes effect_ground = eEffectTypes.groundImpact1;
        eEffectTypes effect_groundRockHit = eEffectTypes.CFXM2_GroundRockHit;
        string soundImpactName = string.Empty;
        int numRecoils = 0;

        // Any result but FAIL counts as a hit with a 5-unit push and an impact sound; FAIL pushes
        // 2.5 units with a bullet-pass sound. Both play two bursts.
        if (result != eCombatResult.FAIL)
        {
            effect_ground = eEffectTypes.groundImpact1;
            effect_groundRockHit = eEffectTypes.hitimpact_flesh;
            targetRecoilDistance = 5;
            soundImpactName = eSoundsGUNS.S008723875_bullet_impact.ToString();
            numRecoils = 2;
        }
        else if (result == eCombatResult.FAIL)
        {
            effect_ground = eEffectTypes.groundImpact1_FAIL;
            effect_groundRockHit = eEffectTypes.hitimpact_flesh;
            soundImpactName = eSoundsGUNS.S008723961_bullet_pass.ToString();
            targetRecoilDistance = 2.5f;
            numRecoils = 2;
        }

        // Ten ground impacts (five per burst) and five flesh hits are fetched; flesh hits are used
        // one per burst.
        eff_ground = Parent.GetEffects(5 * numRecoils, effect_ground);
        eff_GroundRockHit = Parent.GetEffects(5, effect_groundRockHit);
        
        Vector3 infOrigRotation = lv.transform.rotation.eulerAngles;
        Vector3 posStart = Vector3.zero;

        GameObject cube = GameObject.Find("CUBE_Position");
        cube.transform.position = lv.transform.position;
        cube.transform.rotation = lv.transform.rotation;
        posStart = cube.transform.position;

        Vector3 posTemp = target.DraggableObject.transform.position;
        posTemp.y = 1f;
        Vector3 xzDistance = posTemp - posStart;
        float angle = Vector3.Angle(xzDistance, new Vector3(0, 0, 1));

        Debug.Log("ANGOLO 1 PRIMA " + angle);

        //sono a sx del bersaglio
        if (lv.transform.position.x >= target.transform.position.x)
            angle = -angle;

        Vector3 xzDistance1 = posTemp - posStart;
        // Angle from the vehicle's forward, made 0–360 below; it becomes the turret's local
        // rotation.
        float angle1 = Vector3.Angle(xzDistance1, cube.transform.forward);

        Vector3 localTargetPos = lv.transform.InverseTransformPoint(posTemp);
        Debug.Log("ANGOLO PRIMA " + angle1 + " " + localTargetPos.x);

        if (localTargetPos.x < 0)
            angle1 = 180 - angle1 + 180;

        Debug.Log("ANGOLO DOPO  " + angle1 + " " + localTargetPos.x);

        cube.transform.position = lv.transform.position;
        cube.transform.rotation = Quaternion.Euler(0, angle, 0);
        // The muzzle is 2 units forward along the firing angle, then moved by the vehicle's
        // MG_LocalPosition in that same rotated frame, so the offset turns with the aim.
        cube.transform.Translate(0, 0, 2);
        cube.transform.Translate(lv.MG_LocalPosition);

        posStart = cube.transform.position;

        GameObject eff_muzzle = Parent.GetEffects(1, eEffectTypes.machinegunAutoMuzzleFire_v2)[0];

        GameObject eff_light = Parent.GetEffects(1, eEffectTypes.PointLight_LVMG)[0];

        Vector3 v = posStart;
        v.y = 2.5f;
        eff_muzzle.SetActive(false);
        eff_muzzle.transform.position = v;
        eff_muzzle.transform.localRotation = Quaternion.Euler(0, angle, 0);

        cube.transform.position = lv.transform.position;
        cube.transform.rotation = Quaternion.Euler(0, angle, 0);
        cube.transform.Translate(0, 0, 5);
        Vector3 posTarget = cube.transform.position;
        // The light goes 5 units forward along the firing angle at height 6.
        posTarget.y = 6;

        eff_light.SetActive(false);
        eff_light.transform.position = posTarget;

        // The coroutine's angle parameter receives angle1 (turret-relative) and its angle1
        // parameter the signed world angle.
        StartCoroutine(Animate_LV_MG_Fire(id, angle1, angle, lv, target, posStart, posTemp, eff_muzzle, v, eff_light, posTarget, eff_ground, eff_GroundRockHit, cube, infOrigRotation, soundImpactName, targetRecoilDistance, numRecoils, result));
    }

    /// <summary>
    /// Turns the turret, then plays numRecoils bursts: each kicks the vehicle back, shows flash and
    /// light, plays one MG sound, ejects six casings and, 0.35 s later, lays five scattered impacts
    /// with decals and tracers and pushes the target. After the bursts, Proceed runs 0.25 s later
    /// and impacts and decals are hidden 2 s after that.
    /// </summary>
    private IEnumerator Animate_LV_MG_Fire(string id, float angle, float angle1, cGameUnit lv, cGameUnit target,
                                           Vector3 posStart, Vector3 posTarget, GameObject fire_muzzle, Vector3 muzzlePos,
                                           GameObject fire_light, Vector3 lightPos, GameObject[] fire_groundimpacts, GameObject[] fire_groundimpactsRockHit,
                                           GameObject cube, Vector3 origRotation, string bulletSoundName, float targetRecoilDistance, int numRecoils,
                                           eCombatResult result)
    {
        //la torretta del lv ruota prima
        GameObject turret = lv.Tank_Turret;

        Vector3 rot = turret.transform.rotation.eulerAngles;
        rot.y = angle;

        Debug.Log("TURRET ANGLE " + angle);

        iTween.RotateTo(turret, iTween.Hash("rotation", rot, "time", 1, "islocal", true));
        // Waits 1.1 s so the 1 s turret turn is over before the first burst.
        yield return new WaitForSeconds(1.1f);

        float distance = Vector3.Distance(posStart, posTarget);
        Debug.Log("DISTANCE " + distance);

        GameObject cubePos2 = GameObject.Find("CUBE_Position2");
        cubePos2.transform.position = lv.DraggableObject.transform.position;
        cubePos2.transform.rotation = Quaternion.Euler(0, angle1, 0);
        // The kick point is 4 units back along the world angle, at height 1.2.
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

        // The kick-back takes 0.25 s and the return 0.15 s.
        float time1 = 0.25f;
        float time2 = 0.15f;

        int numFires = 5;

        //DECAL

        GameObject[] fire_bulletDecal = null;
        eEffectTypes effect = eEffectTypes.decal_concrete_05;
        // One decal per shot: five shots times two bursts gives ten.
        fire_bulletDecal = Parent.GetEffects(numFires * numRecoils, effect);

        int decalsCounter = 0;
        int bulletGroundCounter = 0;
        int bulletGroundAudioCounter = 0;
        for (int r = 0; r < numRecoils; r++)
        {
            iTween.MoveTo(lv.DraggableObject, iTween.Hash("position", firingUnitDestination,
                                                          "time", time1,
                                                          "easetype", iTween.EaseType.easeInCirc));

            fire_muzzle.SetActive(true);
            fire_light.SetActive(true);
            // One sound per burst; the unit's CLIP_FIRE replaces the default MG sound.
            string fireSoundName = eSoundsGUNS.S000200443_gun_machine_gun.ToString();
            if (lv.unit.CLIP_FIRE != null)
                fireSoundName = lv.unit.CLIP_FIRE;
            lv.gameUnitSound.PlaySound("GUNS", fireSoundName, 0f, eSoundFade.None, 0f, 0);

            StartCoroutine(EjectCartridges(fire_muzzle.transform.position, 6, lv, target));

            yield return new WaitForSeconds(0.35f);

            Debug.Log(numFires + " FIRES");
            // Five shots per burst land at random points 1–4 units off the target in x and z,
            // sharing one random sign, 3.2 units up.
            for (int i = 0; i < numFires; i++)
            {
                float rndX = UnityEngine.Random.Range(1f, 4f);
                float rndZ = UnityEngine.Random.Range(1f, 4f);
                int rndDir = UnityEngine.Random.Range(0, 10);
                if (rndDir > 5)
                    rndDir = 1;
                else
                    rndDir = -1;

                cube.transform.position = posTarget;
                cube.transform.Translate(rndX * rndDir, 3.2f, rndZ * rndDir);

                //decal
                if (decalsCounter < fire_bulletDecal.Length)
                {
                    // Up to ten decals, one per shot, are parented to the target's GameObject so
                    // they follow its push.
                    fire_bulletDecal[decalsCounter].transform.parent = target.gameObject.transform;
                    fire_bulletDecal[decalsCounter].transform.position = cube.transform.position;
                    fire_bulletDecal[decalsCounter].gameObject.SetActive(true);
                    decalsCounter++;
                }

                //EFFECT GROUND IMPACTS

                fire_groundimpacts[bulletGroundCounter].transform.position = cube.transform.position;
                // The counter wraps to 0 after the last ground impact, and the audio counter wraps
                // at the target's source count, so impacts cycle through the target's audio
                // sources.
                fire_groundimpacts[bulletGroundCounter].transform.position = cube.transform.position;
                bulletGroundCounter++;
                if (bulletGroundCounter >= fire_groundimpacts.Length)
                    bulletGroundCounter = 0;
                StartCoroutine(ActivateEffectOnDelay(fire_groundimpacts[bulletGroundCounter], 0.1f
                                                                    , "GUNS",
                                                                    bulletSoundName,
                                                                    0.2f,
                                                                    target.gameUnitSound.GetAudioSourceByIdx(bulletGroundAudioCounter)));
                bulletGroundAudioCounter++;
                if (bulletGroundAudioCounter >= target.gameUnitSound.audioSources.Length)
                    bulletGroundAudioCounter = 0;

                // Tracer lines are fetched for each shot but only the first is placed and shown,
                // scaled by distance / 42 and turned to the world angle.
                GameObject[] eff_lines = Parent.GetEffects(numFires, eEffectTypes.baseLineEffect_INF);
                float baseLen = 42;
                float scale = distance / baseLen;
                Vector3 lanePos = (posStart + posTarget) / 10;

                for (int r1 = 0; r1 < 1; r1++)
                {
                    eff_lines[r1].transform.position = fire_muzzle.transform.position;
                    eff_lines[r1].transform.localScale = new Vector3(1, 1, scale);
                    eff_lines[r1].transform.rotation = Quaternion.Euler(new Vector3(0, angle1, 0)); ;

                    rndDir = UnityEngine.Random.Range(0, 10);
                    bool activate = true;
                    if (activate)
                        StartCoroutine(ActivateEffectOnDelay(eff_lines[r1], 0.04f));
                }
            }

            // On a hit, this burst's flesh-hit plays 1 unit above the last impact, with the impact
            // sound on the target's audio source r.
            if (result != eCombatResult.FAIL)
            {
                Vector3 pos = cube.transform.position;
                pos.y += 1f;
                fire_groundimpactsRockHit[r].transform.position = pos;
                StartCoroutine(ActivateEffectOnDelay(fire_groundimpactsRockHit[r], 0.1f
                                                                    , "GUNS",
                                                                    bulletSoundName,
                                                                    0.3f,
                                                                    target.gameUnitSound.GetAudioSourceByIdx(r)));
            }
            
            // The target is pushed out in 0.15 s and brought back by a second tween delayed 0.2 s,
            // so both can be queued in the same frame.
            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", targetDestination,
                                                              "time", 0.15f,
                                                              "easetype", iTween.EaseType.easeInCirc));
            iTween.MoveTo(target.DraggableObject, iTween.Hash("position", origPosTarget,
                                                               "delay", 0.2f,
                                                               "time", 0.2f,
                                                               "easetype", iTween.EaseType.easeOutCirc));
                                                               
            iTween.MoveTo(lv.DraggableObject, iTween.Hash("position", origPos,
                                                                "time", time2,
                                                                "easetype", iTween.EaseType.easeOutCirc));
            // Each burst ends 0.45 s later with the flash off and all tracer lines hidden.
            yield return new WaitForSeconds(.45f);

            fire_muzzle.SetActive(false);
            
            Parent.HideAll(eEffectTypes.baseLineEffect_INF);
        }

        fire_muzzle.SetActive(false);
        fire_light.SetActive(false);

        fire_light.SetActive(false);

        yield return new WaitForSeconds(0.25f);
        // Proceed runs 0.25 s after the last burst; the impacts remain visible 2 s more.
        Proceed(id);
        yield return new WaitForSeconds(2f);

        {
            int r1 = 0;
            // Ground and flesh impacts are deactivated one by one; the decal type then goes
            // through HideAll.
            while (r1 < fire_groundimpacts.Length)
            {
                fire_groundimpacts[r1].SetActive(false);
                r1++;
            }
        }
        
        {
            int r1 = 0;
            while (r1 < fire_groundimpactsRockHit.Length)
            {
                fire_groundimpactsRockHit[r1].SetActive(false);
                r1++;
            }
        }
        
        Parent.HideAll(effect);

        fire_light.SetActive(false);
    }

    /// <summary>
    /// Spawns num casings at pos while casings are enabled, each 0.02–0.11 s after the previous:
    /// Random.Range(2, 12) with ints returns 2–11, divided by 100.
    /// </summary>
    private IEnumerator EjectCartridges(Vector3 pos, int num, cGameUnit shooter, cGameUnit target)
    {
        if (Settings.GAME_SETTINGS_USEBULLETS)
        {
            for (int i = 0; i < num; i++)
            {
                float wait = UnityEngine.Random.Range(2, 12) / 100f;
                yield return new WaitForSeconds(wait);

                // Each casing is a new clone of the prefab, kept inactive while it is placed and
                // given its shooter and target, then activated and given a random yaw.
                GameObject goBossoli = (GameObject)UnityEngine.Object.Instantiate(Settings.GAMEWORLD.CIM.MGcartridge_LV);
                goBossoli.gameObject.SetActive(false);
                goBossoli.transform.position = pos;
                TALTAVEL_SetInitialForces script = goBossoli.GetComponent<TALTAVEL_SetInitialForces>();
                script.shooter = shooter;
                script.target = target;
                goBossoli.gameObject.SetActive(true);
                ChangeCartridgeDirection(ref goBossoli);
            }
        }
    }

    /// <summary>
    /// One rifle casing at pos when casings are enabled; the coroutine ends at the end of the
    /// frame.
    /// </summary>
    private IEnumerator EjectSingleCartridge_Rifles(Vector3 pos, cGameUnit shooter, cGameUnit target)
    {
        if (Settings.GAME_SETTINGS_USEBULLETS)
        {
            GameObject goBossoli = (GameObject)UnityEngine.Object.Instantiate(Settings.GAMEWORLD.CIM.MGcartridge_RI);
            goBossoli.gameObject.SetActive(false);
            goBossoli.transform.position = pos;
            TALTAVEL_SetInitialForces script = goBossoli.GetComponent<TALTAVEL_SetInitialForces>();
            script.shooter = shooter;
            script.target = target;
            goBossoli.gameObject.SetActive(true);
            ChangeCartridgeDirection(ref goBossoli);
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Three MG casings 0.045 s apart when casings are enabled.
    /// </summary>
    private IEnumerator EjectSingleCartridge_MG(Vector3 pos, cGameUnit shooter, cGameUnit target)
    {
        if (Settings.GAME_SETTINGS_USEBULLETS)
        {
            for (int i = 0; i < 3; i++)
            {
                GameObject goBossoli = (GameObject)UnityEngine.Object.Instantiate(Settings.GAMEWORLD.CIM.MGcartridge_MG);
                goBossoli.gameObject.SetActive(false);
                goBossoli.transform.position = pos;
                TALTAVEL_SetInitialForces script = goBossoli.GetComponent<TALTAVEL_SetInitialForces>();
                script.shooter = shooter;
                script.target = target;
                goBossoli.gameObject.SetActive(true);
                ChangeCartridgeDirection(ref goBossoli);

                yield return new WaitForSeconds(0.045f);
            }
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Turns a casing by a random -5° to +5° about Y: a 0–10 draw minus 5.
    /// </summary>
    private void ChangeCartridgeDirection(ref GameObject go)
    {
        float angolo = UnityEngine.Random.Range(0f, 10f);
        angolo -= 5;

        go.transform.Rotate(new Vector3(0, 1, 0), angolo);
    }

    /// <summary>
    /// Shows an effect after a random 0.05 to maxDelay + 0.05 s; e.g. maxDelay 0.075 gives
    /// 0.05–0.125 s, and 0 gives exactly 0.05 s.
    /// </summary>
    private IEnumerator ActivateEffectOnDelay(GameObject effect, float maxDelay)
    {
        float delay = UnityEngine.Random.Range(0.05f, maxDelay + 0.05f);
        yield return new WaitForSeconds(delay);
        effect.SetActive(true);
    }

    /// <summary>
    /// Same delay, then plays the named sound through Utilities.soundManager only when both type
    /// and name are non-null.
    /// </summary>
    private IEnumerator ActivateEffectOnDelay(GameObject effect, float maxDelay, string soundTipo, string soundName, float pitchMod)
    {
        float delay = UnityEngine.Random.Range(0.05f, maxDelay + 0.05f);
        yield return new WaitForSeconds(delay);
        effect.SetActive(true);

        if (soundTipo != null && soundName != null)
            Utilities.soundManager.PlaySound(soundTipo, soundName, pitchMod);
    }

    /// <summary>
    /// Same delay, then asks the sound manager to play on the given audio source without testing
    /// the names.
    /// </summary>
    private IEnumerator ActivateEffectOnDelay(GameObject effect, float maxDelay, string soundTipo, string soundName, float pitchMod, AudioSource audioSource)
    {
        float delay = UnityEngine.Random.Range(0.05f, maxDelay + 0.05f);
        yield return new WaitForSeconds(delay);
        effect.SetActive(true);

        Utilities.soundManager.PlaySound(soundTipo, soundName, pitchMod, audioSource);
    }

    /// <summary>
    /// Same delay, then plays the sound through the unit's own gameUnitSound on source 0 with the
    /// given fade.
    /// </summary>
    private IEnumerator ActivateEffectOnDelay_Unit(GameObject effect, float maxDelay, string soundTipo, string soundName, float pitchMod, cGameUnit unit, eSoundFade fade, float fadeTime)
    {
        float delay = UnityEngine.Random.Range(0.05f, maxDelay + 0.05f);
        yield return new WaitForSeconds(delay);
        effect.SetActive(true);

        unit.gameUnitSound.PlaySound(soundTipo, soundName, pitchMod, fade, fadeTime, 0);
    }

    /// <summary>
    /// Returns the first record with this ID, or null when none matches, as List.Find returns the
    /// default; e.g. after the Final phase removed it.
    /// </summary>
    private cFireParameters GetParsFromID(string id)
    {
        cFireParameters pars = lstAnimations.Find(x => x.ID == id);
        return pars;
    }

    /// <summary>
    /// Moves the record for id one phase on and acts on the phase reached: ApplyResult starts the
    /// result coroutine for destruction, area or single fire; Final plays a win or loss cue,
    /// removes the record, raises Event_Anim_Fire_End and shows order textures. A null id does
    /// nothing; an ID with no record leaves pars null and the call throws.
    /// </summary>
    private void Proceed(string id)
    {
        if (id != null)
        {
            cFireParameters pars = lstAnimations.Find(x => x.ID == id);

            pars.Proceed();

            // Destruction is chosen by the parameters' combat type; otherwise a non-null asa marks
            // an area attack and a null one a single-target fire.
            if (pars.currentPhase == eFireAnimationPhase.ApplyResult)
            {
                if (pars.parameters.combatType == eCombatType.DESTRUCTION)
                    StartCoroutine(ApplyResultDestruction(pars.ID, pars.Attacker, pars.parameters.result));
                else
                {
                    if (pars.asa != null)
                        StartCoroutine(ApplyResultsBlast(pars.ID, pars.Attacker, pars.asa));
                    else
                    {
                        StartCoroutine(ApplyResultFire(pars.ID, pars.Attacker, pars.Defender, pars.result));
                    }
                }
            }

            // Tested after the ApplyResult branch on the same call, on the phase the record now
            // holds.
            if (pars.currentPhase == eFireAnimationPhase.Final)
            {
                //Play Victory/Defeat Sound
                if (pars.asa == null)
                {
                    // The cue plays only for single-target KILL or DAMAGE. ownTargetSide is true
                    // when the defender is on the local player's side or, with no defender, when
                    // the attacker is not.
                    if (pars.result == eCombatResult.KILL || pars.result == eCombatResult.DAMAGE)
                    {
                        bool ownTargetSide = false;
                        if (pars.Defender != null)
                            ownTargetSide = (pars.Defender.unit.PlayerSide == Settings.GAMEWORLD.GAME_Model.gameState.OwnSide) ? true : false;
                        else if (pars.Attacker != null)
                            ownTargetSide = (pars.Attacker.unit.PlayerSide != Settings.GAMEWORLD.GAME_Model.gameState.OwnSide) ? true : false;

                        // The cue plays from the attacker when present, else the defender: timpani
                        // when the own side was hit, trumpet otherwise.
                        cGameUnit gameUnit = (pars.Attacker == null) ? pars.Defender : pars.Attacker;
                        if(gameUnit != null)
                        {
                            if (ownTargetSide)
                                gameUnit.gameUnitSound.PlaySound("BASIC", eSoundsBASIC.S043052316_dramatic_timpani_drum_02.ToString(), -0.15f, 0);
                            else
                                gameUnit.gameUnitSound.PlaySound("BASIC", eSoundsBASIC.trumpet_trombone_tube_great_vi.ToString(), -0.2f, 0);
                        }
                    }
                }

                // Removal comes before the event, so the record is already gone from lstAnimations
                // when handlers run.
                lstAnimations.Remove(GetParsFromID(id));

                if (Event_Anim_Fire_End != null)
                    Event_Anim_Fire_End();

                // Order textures hidden at the start of FireMain are shown again last.
                ShowUnitsOrders(true, pars);
            }
        }
    }

    /// <summary>
    /// Shows or hides order textures: the attacker when present, the defender for FIRE, and each
    /// unit targeted in the blast area for BLAST; DESTRUCTION touches only the attacker.
    /// </summary>
    private void ShowUnitsOrders(bool show, cFireParameters pars)
    {
        if (pars.Attacker != null)
        {
            pars.Attacker.ShowOrderTexture(show);
        }
            
        if (pars.parameters.combatType == eCombatType.FIRE)
            pars.Defender.ShowOrderTexture(show);

        if (pars.parameters.combatType == eCombatType.BLAST)
        {
            cGameUnit GameUnit_Target = null;
            foreach (ShootingAction sa in pars.asa.ActualBlastArea.ShootingActions)
            {
                GameUnit_Target = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(sa.target, false);
                GameUnit_Target.ShowOrderTexture(show);
            }
        }
    }

    /// <summary>
    /// After 0.15 s, goes through every shooting action of the blast area, recomputing each result
    /// with CheckCombatResult; kills by explosive weapons hide the target and play its explosion,
    /// 0.15 s apart. Then smoke is placed if the action changed it, the camera shakes, and after
    /// 0.4 s the per-target updates start.
    /// </summary>
    private IEnumerator ApplyResultsBlast(string id, cGameUnit att, AreaShootingAction asa)
    {
        yield return new WaitForSeconds(0.15f);

        cGameUnit target = null;
        foreach (ShootingAction sa in asa.ActualBlastArea.ShootingActions)
        {
            target = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(sa.target, false);
            eCombatResult result = CheckCombatResult(sa);
            if (result == eCombatResult.KILL && sa.Weapon.IsExplosive)
            {
                target.gameObject.SetActive(false);

                //Show & Activate explosion system
                string goName = string.Empty;
                if (target.unit.UnitType == UnitType.INFANTRY)
                    goName = "INF_EXPLODING_01";
                else
                    goName = "TANK_EXPLODING_01";

                GameObject goInfExplode = GameObject.Find(goName);
                scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
                script.Explode(target, "Explode");

                yield return new WaitForSeconds(0.15f);
            }
        }

        if (asa != null && asa.Consequence_AreSmokesChanged == true)
            Parent.PlaceSmoke();

        Settings.GAMEWORLD.CIM.cameraScript.ShakeNormal();

        yield return new WaitForSeconds(0.4f);
        StartCoroutine(WaitForEndOfAnimation_Blast(id));
    }

    /// <summary>
    /// Per target: KILL turns tanks and vehicles into wrecks and hides other units; DAMAGE flips
    /// the unit; DAMAGEMARKERS adds damage smoke once per unit and, for a hull marker, suppression
    /// markers; SUPPRESSIONMARKERS adds the suppression change. Each addition waits 0.75 s first,
    /// and Proceed follows the last target.
    /// </summary>
    private IEnumerator WaitForEndOfAnimation_Blast(string id)
    {
        cFireParameters pars = GetParsFromID(id);
        
        cGameUnit target = null;
        int SuppressionMarkers = 0;

        foreach (ShootingAction sa in pars.asa.ActualBlastArea.ShootingActions)
        {
            SuppressionMarkers = 0;
            eCombatResult result = CheckCombatResult(sa);
            
            target = Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(sa.target, false);
            if (result == eCombatResult.KILL)
            {
                if (target.unit.UnitType == UnitType.TANK || target.unit.UnitType == UnitType.VEHICLE)
                    Parent.ActivateWreckForVehicle(target);
                else
                    target.gameObject.SetActive(false);
            }
            else if (result == eCombatResult.DAMAGE)
            {
                target.Flip(false, false);
            }
            else if (result == eCombatResult.DAMAGEMARKERS)
            {
                if (!target.hasAlreadyDamageSmokeEffect)
                {
                    Parent.ActivateVehicleDamageSmoke(target);
                    target.hasAlreadyDamageSmokeEffect = true;
                }
                if (sa.Consequence_DamageMarker == DamageMarker.HULL)
                    SuppressionMarkers = sa.Consequence_TargetSuppressedCount - sa.TargetSuppressedCountBefore;
            }
            else if (result == eCombatResult.SUPPRESSIONMARKERS)
            {
                // The count added is the change the action made, e.g. 1 before and 3 after adds 2;
                // zero or less adds nothing.
                SuppressionMarkers = sa.Consequence_TargetSuppressedCount - sa.TargetSuppressedCountBefore;
            }

            if (SuppressionMarkers > 0)
            {
                yield return new WaitForSeconds(0.75f);
                target.scriptGameUnitMarkers.AddSuppressionMarkers(SuppressionMarkers);
            }
        }

        Proceed(id);
    }

    /// <summary>
    /// Single-target result: an explosive-weapon KILL hides the target, plays the infantry or tank
    /// explosion and shakes hard; any other KILL hides the target and plays Explo2 of the infantry
    /// explosion with a rock sound and a normal shake. After 0.4 s the follow-up coroutine applies
    /// wrecks, flips and markers.
    /// </summary>
    private IEnumerator ApplyResultFire(string id, cGameUnit att, cGameUnit target, eCombatResult result)
    {
        cFireParameters pars = GetParsFromID(id);

        if (result == eCombatResult.KILL && pars.shootingAction.Weapon.IsExplosive)
        {
            target.gameObject.SetActive(false);

            //Show & Activate explosion system
            string goName = string.Empty;
            if (target.unit.UnitType == UnitType.INFANTRY)
                goName = "INF_EXPLODING_01";
            else
                goName = "TANK_EXPLODING_01";

            GameObject goInfExplode = GameObject.Find(goName);
            scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
            script.Explode(target, "Explode");

            Settings.GAMEWORLD.CIM.cameraScript.ShakeBig();
        }
        else if (result == eCombatResult.KILL)
        {
            target.gameObject.SetActive(false);

            GameObject goInfExplode = GameObject.Find("INF_EXPLODING_01");
            att.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.rock_impact.ToString(), 0.3f, eSoundFade.None, 0f, 0);
            // Units of Length 2 get the explosion stretched to 2 on Z; others get scale 1,
            // resetting any earlier stretch on this shared object.
            if (target.unit.Length == 2)
                goInfExplode.transform.localScale = new Vector3(1, 1, 2);
            else
                goInfExplode.transform.localScale = new Vector3(1, 1, 1);

            scriptAnimateUnitExplode script = goInfExplode.GetComponent<scriptAnimateUnitExplode>();
            script.Explode(target, "Explo2");

            Settings.GAMEWORLD.CIM.cameraScript.ShakeNormal();
        }

        yield return new WaitForSeconds(0.4f);
        StartCoroutine(WaitForEndOfAnimation(id));
    }

    /// <summary>
    /// For destruction fire: a wreck still on a square gets its damage marker updated, otherwise
    /// hidden; a building with defence left gets a damage marker, and one with none that is a wreck
    /// is destroyed with the building damage data. After 0.4 s WaitForEndOfAnimation runs.
    /// </summary>
    private IEnumerator ApplyResultDestruction(string id, cGameUnit att, eCombatResult result)
    {
        cFireParameters pars = GetParsFromID(id);

        if (pars.combatType == eCombatType.DESTRUCTION)
        {
            if (pars.parameters.wda != null)
            {
                if (pars.parameters.TargetWreckUnit.unit.Square != null)
                    pars.parameters.TargetWreckUnit.UpdateWreckDamageMarker();
                else
                    pars.parameters.TargetWreckUnit.HideWreckDamageMarker();
            }
            else if (pars.parameters.bda != null)
            {
                if (pars.parameters.TargetBuilding.building.ActualDefenseValue > 0)
                {
                    pars.parameters.TargetBuilding.SetupDamageMarker();
                }
                else
                {
                    if (pars.parameters.TargetBuilding.building.IsWreck)
                    {
                        pars.parameters.TargetBuilding.DestroyBuilding(pars.parameters.bda);
                    }
                }
            }
        }

        yield return new WaitForSeconds(0.4f);
        StartCoroutine(WaitForEndOfAnimation(id));
    }

    /// <summary>
    /// Applies the lasting single-target result from the record: wreck or hide on KILL, flip on
    /// DAMAGE, one-time damage smoke on DAMAGEMARKERS, then suppression markers, and finally
    /// Proceed.
    /// </summary>
    private IEnumerator WaitForEndOfAnimation(string id)
    {
        cFireParameters pars = GetParsFromID(id);

        int SuppressionMarkers = 0;

        if (pars.result == eCombatResult.KILL)
        {
            if (pars.Defender.unit.UnitType == UnitType.TANK || pars.Defender.unit.UnitType == UnitType.VEHICLE)
            {
                Parent.ActivateWreckForVehicle(pars.Defender);
            }
                
            else
                pars.Defender.gameObject.SetActive(false);
        }   
        else if (pars.result == eCombatResult.DAMAGE)
        {
            pars.Defender.Flip(false, false);
        }
        else if (pars.result == eCombatResult.DAMAGEMARKERS)
        {
            if (!pars.Defender.hasAlreadyDamageSmokeEffect)
            {
                Parent.ActivateVehicleDamageSmoke(pars.Defender);
                pars.Defender.hasAlreadyDamageSmokeEffect = true;
            }

            if (pars.shootingAction.Consequence_DamageMarker == DamageMarker.HULL)
                SuppressionMarkers = pars.shootingAction.Consequence_TargetSuppressedCount - pars.shootingAction.TargetSuppressedCountBefore;
        }
        
        // When the action left any suppression, the count is recomputed as after minus before,
        // replacing the hull-marker value set above.
        if (pars.shootingAction != null && pars.shootingAction.Consequence_TargetSuppressedCount > 0)
        {
            SuppressionMarkers = pars.shootingAction.Consequence_TargetSuppressedCount - pars.shootingAction.TargetSuppressedCountBefore;
        }
        
        // Markers are added only for a positive count on a unit not destroyed, after a 0.75 s
        // pause.
        if (SuppressionMarkers > 0 && !pars.Defender.unit.IsDestroyed)
        {
            yield return new WaitForSeconds(0.75f);
            pars.Defender.scriptGameUnitMarkers.AddSuppressionMarkers(SuppressionMarkers);
        }
        Proceed(id);
    }

    /// <summary>
    /// Maps a ShootingAction's recorded consequences to the result the animations use; the default
    /// is FAIL.
    /// </summary>
    public eCombatResult CheckCombatResult(ShootingAction sa)
    {
        eCombatResult result = eCombatResult.FAIL;

        // Suppressive fire gives SUPPRESSIONMARKERS when Consequence_Outcome is positive and FAIL
        // otherwise, without looking at hits.
        if (sa.IsSuppressiveFire)
        {
            if (sa.Consequence_Outcome > 0)
                result = eCombatResult.SUPPRESSIONMARKERS;
        }
        else if(sa.Consequence_Hit == true)
        {
            // A hit infantry unit is KILL when it has no square after the shot and DAMAGE when it
            // keeps one; a hit vehicle is always KILL; any other type is KILL when its resulting
            // side is a wreck and DAMAGEMARKERS otherwise.
            if (sa.target.UnitType == UnitType.INFANTRY)
            {
                if (sa.Consequence_TargetSquare == null)
                    result = eCombatResult.KILL;
                else
                    result = eCombatResult.DAMAGE;
            }
            else if (sa.target.UnitType == UnitType.VEHICLE)
            {
                result = eCombatResult.KILL;
            }
            else
            {
                Debug.Log("AAAA");
                Debug.Log(sa.Consequence_TargetSide.IsWreck);
                if (sa.Consequence_TargetSide.IsWreck)
                    result = eCombatResult.KILL;
                else
                    result = eCombatResult.DAMAGEMARKERS;
            }
        }
        else
        {
            result = eCombatResult.FAIL;
        }



        Debug.Log("***********************************");
        Debug.Log(result.ToString());
        Debug.Log("***********************************");

        return result;
    }
}
