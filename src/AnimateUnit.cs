/*
 * Drives a game unit's piece through timed lift, drop, flip, shake and move animations, using
 * iTween tweens run inside Unity coroutines. The public Animate and Raise methods check that the
 * cGameUnit is in play and then start a coroutine. Each coroutine records a name in
 * htCurrentAnimations while it runs, and isAnimating reports whether any name is present. The drop
 * and go-to coroutines poll isAnimating before they begin, so they follow earlier animations, and
 * several coroutines end by handing the unit to Settings.GAMEWORLD.CIM.EffectsManager for the
 * return step. Start must run first, since it fetches the unit and float components and creates
 * the table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimateUnit : MonoBehaviour {

    /// <summary>
    /// Used as a set of running animation names; the stored value is always 1 and only the keys
    /// matter. It is created in Start, so it is null until Start has run.
    /// </summary>
    public Hashtable htCurrentAnimations;

    /// <summary>
    /// True while at least one name is recorded; reading it before Start has created the table
    /// throws.
    /// </summary>
    public bool isAnimating { get { return htCurrentAnimations.Count > 0; } }

    /// <summary>
    /// Adds the name when starting and removes it when stopping. A second start of the same name is
    /// ignored, and a stop of an absent name does nothing. There is no count per name, so when
    /// Flip, FlipFast and DiscoverAmbushFast overlap under the shared key FLIP, the first one to
    /// finish clears the key for all of them.
    /// </summary>
    public void SetAnimation(string animationName, bool isStarting) {
        if (isStarting) {
            if (!htCurrentAnimations.ContainsKey(animationName)) {
                htCurrentAnimations.Add(animationName, 1);
            }
        } else {
            if (htCurrentAnimations.ContainsKey(animationName)) {
                htCurrentAnimations.Remove(animationName);
            }
        }
    }

    private AnimateUnitFloat scriptAnimateFloat;

    /// <summary>
    /// Ease used for the final settle of the drops in RaiseAnimationDown,
    /// RaiseAnimationDownAI_Spotted and RaiseAnimationDownFromTheSky; it can be assigned in the
    /// inspector.
    /// </summary>
    public iTween.EaseType easetype = iTween.EaseType.easeOutBounce;

    Vector3 vOrig;
    /// <summary>
    /// Set by RaiseAnimationUp to the lifted target: the piece's position plus 6 on y.
    /// </summary>
    Vector3 vHigh;
    /// <summary>
    /// The piece's Euler angles, captured in RaiseAnimationUp before the tilt.
    /// </summary>
    Vector3 vEulerOrig;

    Material oldMaterialBeforeGlow = null;
    bool glowActive = false;
    Material matGlow = null;
    /// <summary>
    /// Cached in Start from the same GameObject. Nearly every entry point reads unit.isInPlay, so a
    /// missing cGameUnit fails at the first call.
    /// </summary>
    cGameUnit unit;
    bool continueFloating;

    /// <summary>
    /// Floating needs both the optional AnimateUnitFloat component and a unit in play. If either is
    /// missing, FloatingStart and FloatingStop silently do nothing.
    /// </summary>
    bool canFloat {
        get {
            if ((scriptAnimateFloat == null) || (!unit.isInPlay)) {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Runs before the first frame; every public method depends on the references set here.
    /// </summary>
    void Start () {
        unit = this.GetComponent<cGameUnit>();
        scriptAnimateFloat = this.GetComponent<AnimateUnitFloat>();
        htCurrentAnimations = new Hashtable();
    }

    /// <summary>
    /// The effect is hidden before the in-play check, so for a unit not in play it stays hidden.
    /// Otherwise the coroutine places the effect and turns it back on.
    /// </summary>
    public void RaiseUp(GameObject effectOnRaise) {
        effectOnRaise.SetActive(false);
        if (unit.isInPlay) {
            StartCoroutine(RaiseAnimationUp(effectOnRaise));
        }

    }

    /// <summary>
    /// Starts the drop at the given speed; the coroutine itself waits for other running animations
    /// first.
    /// </summary>
    public void RaiseDown(GameObject effectOnGround, bool fast) {
        if (unit.isInPlay) {
            StartCoroutine(RaiseAnimationDown(effectOnGround, fast));
        }
    }

    /// <summary>
    /// Starts the same RaiseAnimationDown coroutine as RaiseDown, with the same arguments.
    /// </summary>
    public void RaiseDownAI_Spotted(GameObject effectOnGround, bool fast) {
        if (unit.isInPlay) {
            StartCoroutine(RaiseAnimationDown(effectOnGround, fast));
        }

    }

    /// <summary>
    /// Drops the piece from high above its square; unlike RaiseDown, it does not wait for other
    /// animations.
    /// </summary>
    public void RaiseDownFromTheSky(GameObject effectOnGround) {
        if (unit.isInPlay) {
            StartCoroutine(RaiseAnimationDownFromTheSky(effectOnGround));
        }

    }

    /// <summary>
    /// Slides the piece back over its square at its current height and then drops it, keeping the
    /// direction it has now.
    /// </summary>
    public void AnimateReturnontResetDirection(GameObject effectOnGround) {
        if (unit.isInPlay) {
            StartCoroutine(UnitReturnDontResetDirection(effectOnGround));
        }

    }

    /// <summary>
    /// Same return as above, but it first restores the direction saved in
    /// StartMovement_OrigDirectionValue.
    /// </summary>
    public void AnimateReturn(GameObject effectOnGround)  {
        if (unit.isInPlay) {
            StartCoroutine(UnitReturn(effectOnGround));
        }
    }

    /// <summary>
    /// A quicker return that uses a quarter of the normal travel time and then the fast drop.
    /// </summary>
    public void AnimateReturnFast(GameObject effectOnGround) {
        if (unit.isInPlay) {
            StartCoroutine(UnitReturnFast(effectOnGround));
        }

    }

    /// <summary>
    /// Return variant for an AI unit that was spotted; its drop goes through
    /// RaiseAnimationDownAI_Spotted.
    /// </summary>
    public void AnimateReturnFastAI_Spotted(GameObject effectOnGround) {
        if (unit.isInPlay) {
            StartCoroutine(UnitReturnFastAI_Spotted(effectOnGround));
        }
    }


    /// <summary>
    /// Moves the unit's area to destination, turns infantry toward dir, slides the piece there and
    /// drops it.
    /// </summary>
    public void AnimateGoTo(GameObject effectOnGround, MapSquare destination, int dir) {
        if (unit.isInPlay) {
            StartCoroutine(UnitGoTo(effectOnGround, destination, dir));
        }

    }

    /// <summary>
    /// Moves the piece over destination with a small dip below yOffset, then starts floating.
    /// </summary>
    public void AnimateMoveTo(MapSquare destination, float yOffset) {
        Debug.Log("ANIMATE MOVE TO ");
        if (unit.isInPlay) {
            StartCoroutine(UnitMoveTo(destination, yOffset));
        }
    }

    public void AnimateRaiseDownAndUp() {
        if (unit.isInPlay) {
            StartCoroutine(UnitRaiseDownAndUp());
        }

    }

    /// <summary>
    /// Ambush reveal: a fast flip that shows the first side.
    /// </summary>
    public void AnimateDiscoverAmbush() {
        if (unit.isInPlay) {

            StartCoroutine(DiscoverAmbushFast());
        }
    }

    /// <summary>
    /// fast picks FlipFast, which holds its state about 1.2 s, over Flip, which holds it about 1.85
    /// s. useOtherSide chooses which texture set is applied mid-spin.
    /// </summary>
    public void AnimateFlip(bool fast, bool useOtherSide = false) {
        if (unit.isInPlay) {
            if (fast) {
                StartCoroutine(FlipFast(useOtherSide));
            } else {
                StartCoroutine(Flip(useOtherSide));
            }
        }
    }

    public void FloatingStart() {
        if (canFloat) {
            scriptAnimateFloat.StartFloat();
        }
    }

    /// <summary>
    /// EndFloat is also skipped once the unit has left play, so a floating piece that is no longer
    /// in play is not stopped here.
    /// </summary>
    public void FloatingStop() {
        if (canFloat) {
            scriptAnimateFloat.EndFloat();
        }
    }

    public void AnimateRaiseAndShake() {
        if (unit.isInPlay) {
            StartCoroutine(RaiseAndShake());
        }

    }

    /// <summary>
    /// Same as AnimateRaiseAndShake but with a longer pause before the return; it does nothing when
    /// another animation is running.
    /// </summary>
    public void AnimateRaiseAndShakeLongerForTutorial() {
        if (unit.isInPlay) {
            StartCoroutine(RaiseAndShakeLongerForTutorial());
        }
    }

    public void AnimateRaiseUp() {
        if (unit.isInPlay) {
            StartCoroutine(RaiseUp());
        }
    }

    /// <summary>
    /// Always uses the fast drop.
    /// </summary>
    public void AnimateRaiseDown(GameObject effect) {
        if (unit.isInPlay) {
            StartCoroutine(RaiseAnimationDown(effect, true));
        }
    }

    /// <summary>
    /// Lifts the piece 3.5 units over 0.3 s with easeOutBack. The name is held for 0.35 s so the
    /// tween can finish before isAnimating clears.
    /// </summary>
    IEnumerator RaiseUp() {
        SetAnimation("RaiseUp", true);

        Vector3 pos = unit.DraggableObject.transform.position;
        iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", new Vector3(pos.x, pos.y + 3.5f, pos.z), "time", 0.3f,
            "easetype", iTween.EaseType.easeOutBack)); // easeOutBack
        yield return new WaitForSeconds(0.35f);
        SetAnimation("RaiseUp", false);
    }

    /// <summary>
    /// Lifts the piece 15 units and shakes it around y by up to 30 degrees for 0.5 s. It then
    /// restores the rotation read before the shake and asks the effects manager to return the unit
    /// without resetting its direction. The name is held about 1.8 s (0.4 + 0.6 + 0.2 + 0.6).
    /// </summary>
    IEnumerator RaiseAndShake() {
        SetAnimation("RaiseAndShake", true);

        Vector3 pos = unit.DraggableObject.transform.position;
        iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", new Vector3(pos.x, pos.y + 15f, pos.z), "time", 0.3f,
            "easetype", iTween.EaseType.easeOutBack)); // easeOutBack

        yield return new WaitForSeconds(0.4f);

        Vector3 rot = unit.DraggableObject.transform.eulerAngles;
        iTween.ShakeRotation(unit.DraggableObject, new Vector3(0f, 30f, 0f), 0.5f);
        yield return new WaitForSeconds(0.6f);
        // Writes the angles saved before the shake onto the unit's transform, after the 0.5 s
        // shake has had 0.6 s to end.
        unit.transform.eulerAngles = rot;

        yield return new WaitForSeconds(0.2f);
        Settings.GAMEWORLD.CIM.EffectsManager.AnimateUnitReturnDontResetDirection(this.unit, false);
        yield return new WaitForSeconds(0.6f);
        SetAnimation("RaiseAndShake", false);
    }

    IEnumerator RaiseAndShakeLongerForTutorial() {
        // Runs only when nothing else is animating. Otherwise it waits for the end of the frame
        // and exits without any effect.
        if (!isAnimating) {
            SetAnimation("RaiseAndShakeLongerForTutorial", true);

            Vector3 pos = unit.DraggableObject.transform.position;
            iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", new Vector3(pos.x, pos.y + 15f, pos.z), "time", 0.3f,
                "easetype", iTween.EaseType.easeOutBack)); // easeOutBack

            yield return new WaitForSeconds(0.4f);

            Vector3 rot = unit.DraggableObject.transform.eulerAngles;
            iTween.ShakeRotation(unit.DraggableObject, new Vector3(0f, 30f, 0f), 0.5f);
            yield return new WaitForSeconds(0.6f);
            unit.transform.eulerAngles = rot;

            // This 1.5 s pause, against 0.2 s in RaiseAndShake, keeps the shaken piece in the air
            // longer.
            yield return new WaitForSeconds(1.5f);
            Settings.GAMEWORLD.CIM.EffectsManager.AnimateUnitReturnDontResetDirection(this.unit, false);
            yield return new WaitForSeconds(0.6f);
            SetAnimation("RaiseAndShakeLongerForTutorial", false);
        } else {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Lifts the piece 30 units and rolls it a full 360 degrees about z with a spring ease over 0.5
    /// s. The textures are swapped a quarter-second in, so the change happens mid-spin. It then
    /// restores the rotation and returns the unit, holding the name FLIP about 1.85 s (0.4 + 0.25 +
    /// 0.4 + 0.2 + 0.6).
    /// </summary>
    IEnumerator Flip(bool useOtherSide = false) {

        SetAnimation("FLIP", true);

        Vector3 pos = unit.DraggableObject.transform.position;
        iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", new Vector3(pos.x, pos.y + 30f, pos.z), "time", 0.3f,
            "easetype", iTween.EaseType.easeOutBack)); // easeOutBack

        yield return new WaitForSeconds(0.4f);

        Vector3 rot = unit.DraggableObject.transform.eulerAngles;
        iTween.RotateAdd(unit.DraggableObject, iTween.Hash("amount", new Vector3(0f, 0f, 360f), "time", 0.5f,
            "easetype", iTween.EaseType.spring));

        yield return new WaitForSeconds(0.25f);

        // With useOtherSide false the current side's textures are reapplied; with true the other
        // side is shown.
        if (!useOtherSide) {
            unit.ManageTexturesForCurrentSide();
        } else {
            unit.ManageTexturesForOtherSide();
        }

        yield return new WaitForSeconds(0.4f);
        // Puts back the Euler angles saved before the roll, so no leftover spring rotation
        // remains.
        unit.transform.eulerAngles = rot;

        yield return new WaitForSeconds(0.2f);
        Settings.GAMEWORLD.CIM.EffectsManager.AnimateUnitReturn(this.unit, true, true);
        yield return new WaitForSeconds(0.6f);
        SetAnimation("FLIP", false);
    }

    /// <summary>
    /// Same shape as FlipFast, but it always shows the first side and picks the return by the
    /// unit's owner.
    /// </summary>
    IEnumerator DiscoverAmbushFast() {

        SetAnimation("FLIP", true);

        Vector3 pos = unit.DraggableObject.transform.position;
        iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", new Vector3(pos.x, pos.y + 30f, pos.z), "time", 0.15f,
            "easetype", iTween.EaseType.easeOutBack)); // easeOutBack

        yield return new WaitForSeconds(0.2f);

        Vector3 rot = unit.DraggableObject.transform.eulerAngles;
        iTween.RotateAdd(unit.DraggableObject, iTween.Hash("amount", new Vector3(0f, 0f, 360f), "time", 0.25f,
            "easetype", iTween.EaseType.spring));

        yield return new WaitForSeconds(0.125f);

        unit.ManageTexturesForFirstSide();

        yield return new WaitForSeconds(0.2f);
        unit.transform.eulerAngles = rot;

        yield return new WaitForSeconds(0.1f);

        // A unit on the side in gameState.OwnSide returns normally; a unit of any other side takes
        // the AI-spotted return.
        if (this.unit.unit.PlayerSide == Settings.GAMEWORLD.GAME_Model.gameState.OwnSide) {
            Settings.GAMEWORLD.CIM.EffectsManager.AnimateUnitReturn(this.unit, true, true);
        } else {
            Settings.GAMEWORLD.CIM.EffectsManager.AnimateUnitReturnAI_Spotted(this.unit, true, true);
        }

        yield return new WaitForSeconds(0.6f);
        SetAnimation("FLIP", false);
    }

    /// <summary>
    /// A half-time Flip: the lift takes 0.15 s, the roll 0.25 s, and the textures change at 0.125
    /// s. The FLIP key is held about 1.225 s in total.
    /// </summary>
    IEnumerator FlipFast(bool useOtherSide = false) {

        SetAnimation("FLIP", true);

        Vector3 pos = unit.DraggableObject.transform.position;
        iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", new Vector3(pos.x, pos.y + 30f, pos.z), "time", 0.15f,
            "easetype", iTween.EaseType.easeOutBack)); // easeOutBack

        yield return new WaitForSeconds(0.2f);

        Vector3 rot = unit.DraggableObject.transform.eulerAngles;
        iTween.RotateAdd(unit.DraggableObject, iTween.Hash("amount", new Vector3(0f, 0f, 360f), "time", 0.25f,
            "easetype", iTween.EaseType.spring));

        yield return new WaitForSeconds(0.125f);

        unit.ManageTexturesForCurrentSide();

        if (!useOtherSide) {
            unit.ManageTexturesForCurrentSide();
        } else {
            unit.ManageTexturesForOtherSide();
        }

        yield return new WaitForSeconds(0.2f);
        unit.transform.eulerAngles = rot;

        yield return new WaitForSeconds(0.1f);
        Settings.GAMEWORLD.CIM.EffectsManager.AnimateUnitReturn(this.unit, true, true);
        yield return new WaitForSeconds(0.6f);
        SetAnimation("FLIP", false);
    }

    IEnumerator Float_NOTUSED() {

        SetAnimation("FLOATOLD", true);

        Vector3 origPos = this.unit.DraggableObject.transform.position;
        Vector3 newPos = origPos;
        newPos.y -= 3;

        iTween.MoveTo(this.unit.DraggableObject.gameObject, iTween.Hash("position", newPos, "time", 2.0f, "looptype", iTween.LoopType.pingPong));

        yield return new WaitForSeconds(5);
        this.unit.DraggableObject.transform.position = origPos;

        SetAnimation("FLOATOLD", false);
    }



    /// <summary>
    /// Places the raise effect at the unit's particle position with this component's rotation. It
    /// lifts the piece 6 units while tilting it by (-20, -5, -5) over 0.15 s, and shows the effect.
    /// The name is cleared after 0.2 s, but the effect stays on for another 1 s.
    /// </summary>
    IEnumerator RaiseAnimationUp(GameObject effectOnRaise) {

        SetAnimation("RaiseAnimationUp", true);

        Debug.Log("RAISE ANIM UP");

        // This local hides the unit field of the same name.
        cGameUnit unit = this.GetComponent<cGameUnit>();
        Vector3 vOrigUnit = unit.WorldPosition;
        Vector3 vOrigParticles = unit.WorldPositionForParticles;
        vHigh = unit.DraggableObject.transform.position;

        effectOnRaise.transform.position = vOrigParticles;
        effectOnRaise.transform.rotation = this.transform.rotation;

        vEulerOrig = unit.DraggableObject.transform.eulerAngles;
        vHigh.y += 6;
        float time = 0.15f;
        iTween.MoveTo(unit.DraggableObject, vHigh, time);
        iTween.RotateAdd(unit.DraggableObject, new Vector3(-20f, -05f, -5f), time);

        effectOnRaise.SetActive(true);

        yield return new WaitForSeconds(time + 0.05f);
        SetAnimation("RaiseAnimationUp", false);
        Debug.Log("RAISE ANIM UP ENDS");
        effectOnRaise.SetActive(true);
        yield return new WaitForSeconds(1f);
        effectOnRaise.SetActive(false);
    }

    /// <summary>
    /// For Artillery
    /// </summary>
    /// <param name="effectOnGround"></param>
    /// <param name="destination"></param>
    public void Animate_RaiseDustOnGround(GameObject effectOnGround, MapSquare destination) {
        // Unlike the other entry points, this one is not guarded by isInPlay.
        StartCoroutine(routine_RaiseDustOnGround(effectOnGround, destination));
    }

    /// <summary>
    /// Shows the ground effect at destination for 1 s. The position comes from the map manager,
    /// with the micro row passed before the micro column and INFANTRY placement.
    /// </summary>
    IEnumerator routine_RaiseDustOnGround(GameObject effectOnGround, MapSquare destination) {

        SetAnimation("RaiseDustOnGround", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();
        Vector3 vOrigParticles = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(destination.Position.Micro_y, destination.Position.Micro_x, UnitType.INFANTRY);

        effectOnGround.transform.position = vOrigParticles;
        effectOnGround.transform.rotation = unit.transform.rotation;


        Debug.Log("DUST ON " + effectOnGround.transform.position);

        // Appends the suffix on every call, so repeated use lengthens the name each time.
        effectOnGround.gameObject.name += "_ZZZ";

        // Turning the object off and then on makes Unity run its enable logic again, even if the
        // object was already active.
        effectOnGround.SetActive(false);
        effectOnGround.SetActive(true);

        yield return new WaitForSeconds(1);

        effectOnGround.SetActive(false);

        SetAnimation("RaiseDustOnGround", false);
    }

    /// <summary>
    /// Waits for other animations, then checks the piece's height. If the piece is more than 0.3
    /// above basePosY, it drops onto its square with effect, sound and camera shake. Otherwise it
    /// is only placed with PlaceInSquare(true).
    /// </summary>
    IEnumerator RaiseAnimationDown(GameObject effectOnGround, bool fast) {

        float time = 0;
        // Polls every 0.1 s while anything is animating. Each pass adds one frame's Time.deltaTime
        // to time, not the 0.1 s waited, and the loop ends once that sum exceeds 3 even if
        // animations are still running.
        while (isAnimating) {
            time += Time.deltaTime;
            yield return new WaitForSeconds(0.1f);
            if (time > 3f) {
                break;
            }
        }


        SetAnimation("RaiseAnimationDown", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();
        // Example: with basePosY at 1 and the piece at y 7 after RaiseAnimationUp, 7 > 1.3, so the
        // drop animates. A piece at 1.2 is only placed in its square.
        if (unit.DraggableObject.transform.position.y > unit.basePosY + 0.3f) {

            Vector3 vOrigUnit = unit.WorldPosition;
            Vector3 vOrigParticles = unit.WorldPositionForParticles;

            effectOnGround.transform.position = vOrigParticles;
            effectOnGround.transform.rotation = unit.transform.rotation;

            // The fast path issues two 0.4 s tweens: one to height 1 with easeOutExpo and one to
            // the square with easetype. The slow path uses a single 0.8 s tween.
            if (fast) {
                Vector3 pos1 = vOrigUnit;
                pos1.y = 1;
                iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", pos1, "time", 0.4f, "easetype", iTween.EaseType.easeOutExpo));
                iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", vOrigUnit, "time", 0.4f, "easetype", easetype)); // easeOutBounce
            } else {
                iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", vOrigUnit, "time", 0.8f, "easetype", easetype)); // easeOutBounce
            }

            // Turns the piece to face the unit's current Direction over 0.5 s, alongside the fall.
            iTween.RotateTo(unit.DraggableObject, unit.Get_RotationByDirection(unit.unit.Direction.DirectionValue), 0.5f);

            effectOnGround.SetActive(true);
            Debug.Log("Setting active effect on ground");
            yield return new WaitForSeconds(0.3f);
            unit.gameUnitSound.PlaySound_DropOnGround();

            // Tanks get the normal camera shake, vehicles the small one, and other types none.
            if (unit.unit.UnitType == UnitType.TANK) {
                Settings.GAMEWORLD.CIM.cameraScript.ShakeNormal();
            } else if (unit.unit.UnitType == UnitType.VEHICLE) {
                Settings.GAMEWORLD.CIM.cameraScript.ShakeSmall();
            }

            yield return new WaitForSeconds(1.2f);
            Debug.Log("Setting INACTIVE effect on ground");
            effectOnGround.SetActive(false);
        } else {
            unit.PlaceInSquare(true);
        }

        SetAnimation("RaiseAnimationDown", false);
    }


    /// <summary>
    /// Drop for a spotted AI unit, using the same wait loop. The target is the unit transform's
    /// position with y set to basePosY, reached by a single 0.4 s tween, with no camera shake. A
    /// piece that is already low has its y set directly.
    /// </summary>
    IEnumerator RaiseAnimationDownAI_Spotted(GameObject effectOnGround) {

        float time = 0;
        while (isAnimating) {
            time += Time.deltaTime;
            yield return new WaitForSeconds(0.1f);
            if (time > 3f) {
                break;
            }
        }


        SetAnimation("RaiseAnimationDownAI_Spotted", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();
        if (unit.DraggableObject.transform.position.y > unit.basePosY + 0.3f) {
            Vector3 posNow = unit.transform.position;
            Vector3 posAfter = posNow;
            posAfter.y = unit.basePosY;

            Vector3 vOrigParticles = posAfter;

            effectOnGround.transform.position = vOrigParticles;
            effectOnGround.transform.rotation = unit.transform.rotation;

            iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", posAfter, "time", 0.4f, "easetype", easetype)); // easeOutBounce
            iTween.RotateTo(unit.DraggableObject, unit.Get_RotationByDirection(unit.unit.Direction.DirectionValue), 0.5f);

            effectOnGround.SetActive(true);
            Debug.Log("Setting active effect on ground");
            yield return new WaitForSeconds(0.3f);
            unit.gameUnitSound.PlaySound_DropOnGround();

            yield return new WaitForSeconds(1.2f);
            Debug.Log("Setting INACTIVE effect on ground");
            effectOnGround.SetActive(false);
        } else {
            Vector3 pos = unit.DraggableObject.transform.position;
            pos.y = unit.basePosY;
            unit.DraggableObject.transform.position = pos;

        }

        SetAnimation("RaiseAnimationDownAI_Spotted", false);
    }


    /// <summary>
    /// Sets the piece 80 units above its square and lets it fall for 2 s. The effect appears at 0.9
    /// s with a landing sound chosen by unit type, and everything ends 1.5 s later, about 2.4 s in
    /// all.
    /// </summary>
    IEnumerator RaiseAnimationDownFromTheSky(GameObject effectOnGround) {

        SetAnimation("RaiseAnimationDownFromTheSky", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();
        Vector3 vOrigUnit = unit.WorldPosition;
        Vector3 vOrigParticles = unit.WorldPositionForParticles;

        effectOnGround.transform.position = vOrigParticles;

        Vector3 vStart = vOrigUnit;
        vStart.y = 80;
        unit.DraggableObject.transform.position = vStart;

        iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", vOrigUnit, "time", 2f, "easetype", easetype)); // easeOutBounce
        iTween.RotateTo(unit.DraggableObject, unit.Get_RotationByDirection(unit.unit.Direction.DirectionValue), 0.5f);

        yield return new WaitForSeconds(0.9f);
        effectOnGround.SetActive(true);

        if (unit.unit.UnitType == UnitType.INFANTRY) {
            unit.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.footstep_dirt_large_02.ToString(), 0.3f, 0);
        } else if (unit.unit.UnitType == UnitType.VEHICLE) {
            unit.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.footstep_dirt_large_05.ToString(), 0.3f, 0);
        } else {
            unit.gameUnitSound.PlaySound("VARIOUS", eSoundsVARIOUS.footstep_wood_large_03.ToString(), 0.3f, 0);
        }

        yield return new WaitForSeconds(1.5f);

        effectOnGround.SetActive(false);
        SetAnimation("RaiseAnimationDownFromTheSky", false);
    }

    /// <summary>
    /// Return time scales with horizontal distance at 70 units per second, with a 0.2 s floor. A
    /// piece 35 units away takes 0.5 s; one 7 units away takes 0.2 s instead of 0.1 s.
    /// </summary>
    IEnumerator UnitReturnDontResetDirection(GameObject effectOnGround) {

        SetAnimation("UnitReturn", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();
        Debug.Log("ORIGINAL DIR " + unit.StartMovement_OrigDirectionValue);

        Vector3 pos = unit.WorldPosition;
        // Keeps the current height, so the slide is horizontal and the later drop does the
        // descent.
        pos.y = unit.DraggableObject.transform.position.y;
        float dist = Vector3.Distance(pos, unit.DraggableObject.transform.position);
        dist = Mathf.Abs(dist);
        float time = dist / 70f;
        if (time < 0.2f) {
            time = 0.2f;
        }
        iTween.MoveTo(unit.DraggableObject, pos, time);
        Debug.Log("RETURN TIME " + time.ToString("0.00") + " " + time);
        yield return new WaitForSeconds(time);
        // The name must be cleared before RaiseDown. RaiseAnimationDown waits while isAnimating is
        // true, so leaving UnitReturn set would hold the drop back until its wait loop gave up.
        SetAnimation("UnitReturn", false);
        this.RaiseDown(effectOnGround, false);
        yield return new WaitForSeconds(1.5f);
    }

    IEnumerator UnitReturn(GameObject effectOnGround) {

        SetAnimation("UnitReturn", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();
        Debug.Log("ORIGINAL DIR " + unit.StartMovement_OrigDirectionValue);
        // Restores the facing saved at the start of the move, before the drop's RotateTo reads
        // Direction.
        unit.unit.Direction = new Direction45(unit.StartMovement_OrigDirectionValue);

        Vector3 pos = unit.WorldPosition;
        pos.y = unit.DraggableObject.transform.position.y;
        float dist = Vector3.Distance(pos, unit.DraggableObject.transform.position);
        dist = Mathf.Abs(dist);
        float time = dist / 70f;
        if (time < 0.2f) {
            time = 0.2f;
        }
        iTween.MoveTo(unit.DraggableObject, pos, time);
        Debug.Log("RETURN TIME " + time.ToString("0.00") + " " + time);
        yield return new WaitForSeconds(time);
        SetAnimation("UnitReturn", false);
        this.RaiseDown(effectOnGround, false);
        yield return new WaitForSeconds(1.5f);
    }

    IEnumerator UnitReturnFast(GameObject effectOnGround) {

        SetAnimation("UnitReturnFast", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();

        unit.unit.Direction = new Direction45(unit.StartMovement_OrigDirectionValue);

        Vector3 pos = unit.WorldPosition;
        pos.y = unit.DraggableObject.transform.position.y;
        float dist = Vector3.Distance(pos, unit.DraggableObject.transform.position);
        dist = Mathf.Abs(dist);
        // A quarter of the normal time, with no floor. At 140 units the tween takes 0.5 s and the
        // name is cleared 0.2 s before it ends, at 0.3 s. When time is below 0.2 s the wait is
        // negative.
        float time = dist / 70f / 4f;
        iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", pos, "time", time, "easetype", iTween.EaseType.easeOutExpo));
        Debug.Log("RETURN TIME " + time.ToString("0.00"));
        yield return new WaitForSeconds(time - 0.2f);

        SetAnimation("UnitReturnFast", false);

        // Fast drop, so the piece falls with 0.4 s tweens.
        this.RaiseDown(effectOnGround, true);
        yield return new WaitForSeconds(0f);
    }



    /// <summary>
    /// Waits the same distance-based time as UnitReturnFast under the same name, then starts
    /// RaiseAnimationDownAI_Spotted directly.
    /// </summary>
    IEnumerator UnitReturnFastAI_Spotted(GameObject effectOnGround) {

        SetAnimation("UnitReturnFast", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();

        unit.unit.Direction = new Direction45(unit.StartMovement_OrigDirectionValue);

        Vector3 pos = unit.WorldPosition;
        pos.y = unit.DraggableObject.transform.position.y;
        float dist = Vector3.Distance(pos, unit.DraggableObject.transform.position);
        dist = Mathf.Abs(dist);
        float time = dist / 70f / 4f;
        Debug.Log("RETURN TIME " + time.ToString("0.00"));
        yield return new WaitForSeconds(time - 0.2f);
        SetAnimation("UnitReturnFast", false);
        StartCoroutine(RaiseAnimationDownAI_Spotted(effectOnGround));
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Waits for running animations as RaiseAnimationDown does. It then moves the unit to
    /// destination and slides the piece there at its current height in 0.3 s, whatever the
    /// distance.
    /// </summary>
    IEnumerator UnitGoTo(GameObject effectOnGround, MapSquare destination, int dir) {

        float time = 0;
        while (isAnimating) {
            time += Time.deltaTime;
            yield return new WaitForSeconds(0.1f);
            if (time > 3f) {
                break;
            }
        }

        SetAnimation("UnitGoTo", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();
        // Assigned before WorldPosition is read below; only infantry take the new direction dir.
        unit.CurrentArea = destination;
        if (unit.unit.UnitType == UnitType.INFANTRY) {
            unit.unit.Direction = new Direction45(dir);
        }

        Vector3 pos = unit.WorldPosition;
        pos.y = unit.DraggableObject.transform.position.y;
        float dist = Vector3.Distance(pos, unit.DraggableObject.transform.position);
        dist = Mathf.Abs(dist);
        time = 0.3f;
        iTween.MoveTo(unit.DraggableObject, pos, time);
        yield return new WaitForSeconds(0.5f);

        // RaiseDown starts while UnitGoTo is still recorded. The drop's wait loop therefore yields
        // once for 0.1 s and starts after the next line clears the name.
        this.RaiseDown(effectOnGround, false);

        SetAnimation("UnitGoTo", false);
        yield return new WaitForSeconds(1.5f);
    }


    /// <summary>
    /// Looks up the position of destination's square and dips to yOffset minus 2.5 in 0.15 s. It
    /// then rises to yOffset in 0.2 s with easeInQuart and starts floating. For a yOffset of 10,
    /// the piece goes to 7.5 and then to 10.
    /// </summary>
    IEnumerator UnitMoveTo(MapSquare destination, float yOffset) {

        SetAnimation("UnitMoveTo", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();

        Vector3 pos = unit.game_world.GAME_Scenario.MapManager.GetWorldPosition_Square(destination.Position.Micro_y, destination.Position.Micro_x);
        pos.y = yOffset - 2.5f;

        float time = 0.15f;
        iTween.MoveTo(unit.DraggableObject, pos, time);
        yield return new WaitForSeconds(time);

        pos.y = yOffset;
        time = 0.2f;
        iTween.MoveTo(unit.DraggableObject, iTween.Hash("position", pos, "time", time, "easetype", iTween.EaseType.easeInQuart));
        yield return new WaitForSeconds(time + 0.1f);

        Debug.Log("UNIT MOVE TO ");

        // Floating starts only after the settle wait, and only if canFloat holds.
        FloatingStart();

        SetAnimation("UnitMoveTo", false);
    }

    /// <summary>
    /// Dips 2.5 units in 0.25 s, waits 0.4 s, then returns to the starting point in 0.5 s, about
    /// 0.9 s in all.
    /// </summary>
    IEnumerator UnitRaiseDownAndUp() {

        SetAnimation("UnitRaiseDownAndUp", true);

        cGameUnit unit = this.GetComponent<cGameUnit>();

        Vector3 posOrig = unit.DraggableObject.transform.position;
        Vector3 pos = posOrig;
        pos.y -= 2.5f;

        float time = 0.3f;
        iTween.MoveTo(unit.DraggableObject, pos, 0.25f);
        yield return new WaitForSeconds(time + 0.1f);

        iTween.MoveTo(unit.DraggableObject, posOrig, 0.5f);
        yield return new WaitForSeconds(0.5f);

        SetAnimation("UnitRaiseDownAndUp", false);
    }

    public void Animate_LaunchSmallGrenade(int howMany, cGameUnit target) {
    }
    void OnGUI_NOTNOW() {

        if (htCurrentAnimations != null && htCurrentAnimations.Count > 0) {
            string s = string.Empty;
            foreach (DictionaryEntry entry in htCurrentAnimations) {
                s += gameObject.name + " " + entry.Key + "\r\n";
            }
            GUI.Label(new Rect(100, 100, 500, 1000), s);
        }
    }

}
