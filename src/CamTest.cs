/*
 * Moves a camera rig (the parent transform of this object) over a ground plane at y = 0 so that
 * chosen map points land at a chosen place on screen, and zooms it out and back around fire
 * sequences. Setup casts a ray through the view center onto the ground and stores the rig's offset
 * from that ground point. The GotoTarget methods add that offset to a target so the target ends up
 * under the screen center, then place the rig at once or move it with an iTween tween. The fire
 * coroutines center between attacker and target, then raise the rig in steps until visibility
 * checks pass. The save methods store the position or height that ZoomInAfterFire, RestoreZoom and
 * RestoreSavedCameraPosition later return to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CamTest : MonoBehaviour {
    /// <summary>
    /// Camera whose view is measured; when left unset, Setup and GotoTarget_UpperInTheScreen look
    /// it up by the MainCamera tag.
    /// </summary>
    public Camera myCamera;
    /// <summary>
    /// Rig position stored by SaveCameraPosition and tweened back to by RestoreSavedCameraPosition;
    /// it is zero until saved.
    /// </summary>
    Vector3 savedCameraPos = Vector3.zero;
    /// <summary>
    /// Rig position minus the ground point seen at a viewport point, refreshed by Setup; adding it
    /// to a ground point gives the rig position that shows that point there. For example, a rig at
    /// (0, 20, -15) that sees (0, 0, 5) at the center gives (0, 20, -20), so targeting (10, 0, 10)
    /// places the rig at (10, 20, -10).
    /// </summary>
    Vector3 groundCamOffset;
    /// <summary>
    /// Last rig destination computed by the move methods; Update2 smooths toward it.
    /// </summary>
    Vector3 camTarget;
    /// <summary>
    /// Velocity carried between SmoothDamp calls in Update2, read and written through ref.
    /// </summary>
    Vector3 camSmoothDampV;
    /// <summary>
    /// Rig position saved before a fire zoom-out and returned to by ZoomInAfterFire.
    /// </summary>
    Vector3 SAVED_POSITION_BEFORE_FIRE = Vector3.zero;
    /// <summary>
    /// Rig height saved by SaveCameraZoom for RestoreZoom; it is 0 until saved.
    /// </summary>
    float SAVED_LAST_ZOOM_Y;

    /// <summary>
    /// Parent of this object, the rig that the fire routines move; reading it throws when this
    /// object has no parent.
    /// </summary>
    Transform cameraParentTransform {
        get{
            return transform.parent.transform; 
        }
    }

    /// <summary>
    /// Gets the world pos of the 3D Camera at the specified viewport point, with height set to 0.
    /// 
    /// For example, when viewing the center of the screen, you will get a world mouse position at the center of view.
    /// </summary>
    /// <returns>The world pos at viewport point.</returns>
    /// <param name="vx">Vx.</param>
    /// <param name="vy">Vy.</param>
    Vector3 GetWorldPosAtViewportPoint(float vx, float vy) {
        // Viewport coordinates run 0 to 1 from the bottom left, so (0.5, 0.5) is the screen center
        // and (0.5, 0.75) is three quarters up.
        Ray mouseRay = myCamera.ViewportPointToRay (new Vector3 (vx, vy, 0));
        // Ground is the horizontal plane through the origin, so the result always has y = 0
        // whatever terrain is drawn.
        Plane surfacePlane = new Plane(Vector3.up, Vector3.zero);
        float dist;
        surfacePlane.Raycast(mouseRay, out dist);
        Vector3 worldMousePos = mouseRay.GetPoint (dist);

        return worldMousePos;
    }

    void Setup(){
        // Setup the "Minus Camera POV" which represents the "Vector3.zero point" of the game world
        if (myCamera == null) {
            // Only looked up when unset, so an assigned camera is kept; the lookup throws if no
            // object carries the tag.
            myCamera = GameObject.FindGameObjectWithTag ("MainCamera").gameObject.GetComponent<Camera> ();
        }
        Vector3 worldPos = GetWorldPosAtViewportPoint (0.5f, 0.5f);
        // Measured from the camera's own parent and its current view, so the offset follows the
        // rig's present height and angle, and each call overwrites any y set by the newY
        // overloads.
        groundCamOffset = myCamera.transform.parent.transform.position - worldPos;
    }

    public void GotoTargetImmediately(Vector3 targetOnMap) {
        // Setup runs first so the offset matches the current view before it is added.
        Setup ();
        camTarget = targetOnMap + groundCamOffset;
        // Stopping any running tween keeps it from pulling the rig away after the jump.
        iTween.Stop (transform.parent.transform.gameObject);
        transform.parent.transform.position = camTarget;
        Debug.Log (camTarget.y);
    }

    public void GotoTarget(Vector3 targetOnMap, float time){
        Setup ();
        camTarget = targetOnMap + groundCamOffset;
        iTween.Stop (transform.parent.transform.gameObject);
        iTween.MoveTo (transform.parent.transform.gameObject, camTarget, time);
    }

    public void GotoTarget(MapPoint mp, float time) {
        Setup();
        // The map point is turned into a world position through the map manager, placed as for an
        // infantry unit, then handled like the Vector3 overload.
        Vector3 target = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(mp.Micro_y,mp.Micro_x,UnitType.INFANTRY);

        camTarget = target + groundCamOffset;
        iTween.Stop(transform.parent.transform.gameObject);
        iTween.MoveTo(transform.parent.transform.gameObject, camTarget, time);
    }

    public void GotoTarget_UpperInTheScreen(Vector3 targetOnMap, float time)
    {
        if (myCamera == null)
        {
            myCamera = GameObject.FindGameObjectWithTag("MainCamera").gameObject.GetComponent<Camera>();
        }
        // A point three quarters up the screen is measured instead of the center, so the target
        // ends up in the upper part of the view.
        Vector3 worldPos = GetWorldPosAtViewportPoint(0.5f, 0.75f);
        // This local hides the field, so the stored center offset is left unchanged.
        Vector3 groundCamOffset = myCamera.transform.parent.transform.position - worldPos;

        camTarget = targetOnMap + groundCamOffset;
        iTween.Stop(transform.parent.transform.gameObject);
        iTween.MoveTo(transform.parent.transform.gameObject, camTarget, time);
    }

    public void GotoTarget(Vector3 targetOnMap, float time, float newY){
        Setup ();
        // Replacing the offset's height makes the rig height targetOnMap.y + newY, so for a ground
        // target newY is the final camera height while x and z still keep the target centered.
        groundCamOffset.y = newY;
        camTarget = targetOnMap + groundCamOffset;
        // The hash form sets easeOutCubic so the move slows as it arrives.
        iTween.MoveTo (transform.parent.transform.gameObject, iTween.Hash ("position", camTarget, "time", time,"easetype", iTween.EaseType.easeOutCubic));

    }
    /// <summary>
    /// Same sum as the newY GotoTarget but without moving anything; it still overwrites
    /// groundCamOffset and camTarget, which later calls see until the next Setup.
    /// </summary>
    Vector3 GetCamTargetPos(Vector3 targetOnMap, float newY) {
        Setup ();
        groundCamOffset.y = newY;
        camTarget = targetOnMap + groundCamOffset;
        return camTarget;        
    }

    public void RestoreZoom(float time) {
        // Keeps the rig's current x and z and only swaps in the saved height.
        camTarget = transform.parent.transform.position;
        camTarget.y = SAVED_LAST_ZOOM_Y; // pos on ground + saved zoom amount
        iTween.Stop(transform.parent.transform.gameObject);
        iTween.MoveTo(transform.parent.transform.gameObject, camTarget, time);
    }

    public void SaveCameraZoom() {
        // Must run before RestoreZoom; only the height is kept.
        SAVED_LAST_ZOOM_Y = transform.parent.transform.position.y;
    }

    public void SaveCameraPosition() {
        savedCameraPos = transform.parent.transform.position;
    }
    
    /// <summary>
    /// Saves the camera position to be restored by ZoomInAfterFire().
    /// </summary>
    public void SaveCameraPositionForFire() {
        SAVED_POSITION_BEFORE_FIRE = cameraParentTransform.position;
    }

    public void ZoomOutForFire2(cGameUnit att, List<MapSquare> targetSquares)
    {
        // Saved before the coroutine starts, so ZoomInAfterFire returns to the view from before
        // the attacker centering.
        SAVED_POSITION_BEFORE_FIRE = cameraParentTransform.position;
        StartCoroutine(this.routine_ZoomOutForFire3_cube(att, targetSquares));
    }
    public void ZoomOutForFire2(cGameUnit att, cGameUnit target) {
        SAVED_POSITION_BEFORE_FIRE = cameraParentTransform.position;
        StartCoroutine(this.routine_ZoomOutForFire3_unit(att, target));
    }

    IEnumerator routine_ZoomOutForFire3_unit(cGameUnit att, cGameUnit target){
        // First center to show both attacker and defender
        att.MoveCameraHere(0.25f);
        // The 0.3 s wait outlasts the 0.25 s centering move, so positions are read after it lands.
        yield return new WaitForSeconds(0.3f);
        Vector3 posbefore = cameraParentTransform.position;
        Vector3 pos1 = att.gameObject.transform.position;
        // Attacker and target are flattened to the current height, so their average differs from
        // the ground only in y, which is then zeroed.
        pos1.y = posbefore.y;
        Vector3 pos2 = target.gameObject.transform.position;
        pos2.y = posbefore.y;
        Vector3 middlePos = (pos1 + pos2) / 2;
        middlePos.y = 0;
        // With the offset's height set to the current rig height, the midpoint is centered without
        // changing the zoom.
        Vector3 camt = GetCamTargetPos(middlePos, posbefore.y);
        iTween.MoveTo(this.cameraParentTransform.gameObject, camt, 0.5f);
        // Waits just past the 0.5 s tween plus two frame ends, so renderer visibility reflects the
        // new view.
        yield return new WaitForSeconds(0.51f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Vector3 campos = middlePos;
        int maxY = 200;

        bool attVisible = att.gameObject.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D);
        bool defVisible = target.gameObject.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D);

        attVisible = true;
        // Visibility is judged on each unit's goVisibility objects, shown for the check and hidden
        // at the end; a unit counts as visible only when every one of them is.
        att.ShowVisibilityTokens(true);
        foreach (GameObject go in att.goVisibility)
        {
            if (!go.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D))
            {
                attVisible = false;
                break;
            }
        }
        defVisible = true;
        target.ShowVisibilityTokens(true);
        foreach (GameObject go in target.goVisibility)
        {
            if (!go.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D))
            {
                defVisible = false;
                break;
            }
        }

        Vector3 view1 = Settings.GAMEWORLD.CIM.mainCamera3D.WorldToViewportPoint(att.gameObject.transform.position);
        Vector3 view2 = Settings.GAMEWORLD.CIM.mainCamera3D.WorldToViewportPoint(target.gameObject.transform.position);

        bool someoneAtStartWasCoveredDown = false; // the start zoomed out position is set to the below the screen, so that the game can nicely zoom the start
        if (view1.y < 0.15f || view2.y < 0.15f)
        {
            someoneAtStartWasCoveredDown = true;
        }

        bool someoneAtStartWasCoderedRight = false; // the start zoomed out position is set to the below the screen, so that the game can nicely zoom the start
        if (view1.x > 0.9f || view2.x > 0.9f)
        {
            someoneAtStartWasCoveredDown = true;
        }

        // campos starts at the midpoint's y of 0 and gains 2 per step, breaking once above 200, so
        // the climb takes at most 101 steps, or 202 units of rise.
        while (!(attVisible && defVisible))
        {
            if (campos.y > maxY)
            {
                break;
            }
            campos.y += 2;
            // Setup measures the current height again on each call, so passing a point 2 above the
            // ground raises the rig by 2 per step, while campos.y counts the total climb.
            GotoTargetImmediately(middlePos + Vector3.up * 2);
            // One frame end per step lets the new view render before visibility is checked again.
            yield return new WaitForEndOfFrame();
            attVisible = true;
            foreach(GameObject go in att.goVisibility) {
                if (!go.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D))
                {
                    attVisible = false;
                    break;
                }
            }
            defVisible = true;
            foreach (GameObject go in target.goVisibility)
            {
                if (!go.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D))
                {
                    defVisible = false;
                    break;
                }
            }

        }
        // Tokens are hidden on both exits, whether the loop ended on visibility or on the cap.
        att.ShowVisibilityTokens(false);
        target.ShowVisibilityTokens(false);
        yield return new WaitForEndOfFrame();

    }
    /// <summary>
    /// True only when every cube passes; an empty list returns true.
    /// </summary>
    bool CubesAreVisible(List<GameObject> Cubes)
    {
        foreach (GameObject cube in Cubes)
        {
            bool b = cube.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D);
            if (!b)
            {
                return false;
            }
        }
        return true;
    }



    IEnumerator routine_ZoomOutForFire3_cube(cGameUnit att, List<MapSquare> targetSquares)
    {
        // First center to show both attacker and defender
        att.MoveCameraHere(0.25f);
        yield return new WaitForSeconds(0.3f);
        Settings.GAMEWORLD.CIM.ShowCubesForZoomout(true);
        List<GameObject> cgo = Settings.GAMEWORLD.CIM.cubes_for_zoomout;
        int counter = 0;
        Settings.GAMEWORLD.CIM.ShowCubesForZoomout(false);
        // One cube per target square, raised to y = 4 and activated; the pool must hold at least
        // as many cubes as there are squares, or indexing fails.
        foreach (MapSquare ms in targetSquares)
        {
            Vector3 pos = Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Square(ms.Position.Micro_y, ms.Position.Micro_x);
            pos.y = 4;
            cgo[counter].transform.position = pos;
            cgo[counter].gameObject.SetActive(true);
            counter += 1;
        }

        
        Vector3 posbefore = cameraParentTransform.position;
        Vector3 pos1 = att.gameObject.transform.position;
        pos1.y = posbefore.y;
        // The first cube stands for the target area when picking the midpoint; the other squares
        // are brought into view only by the climb.
        Vector3 pos2 = cgo[0].transform.position;
        pos2.y = posbefore.y;
        Vector3 middlePos = (pos1 + pos2) / 2;
        middlePos.y = 0;
        Vector3 camt = GetCamTargetPos(middlePos, posbefore.y);
        iTween.MoveTo(this.cameraParentTransform.gameObject, camt, 0.5f);
        yield return new WaitForSeconds(0.51f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Vector3 campos = middlePos;
        int maxY = 200;

        // Only the cubes placed for this shot are checked; with no target squares counter is 0 and
        // the cube check passes at once.
        bool cubesVisible = CubesAreVisible(cgo.GetRange(0, counter));
        bool attVisible = true;
        att.ShowVisibilityTokens(true);
        foreach (GameObject go in att.goVisibility)
        {
            if (!go.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D))
            {
                attVisible = false;
                break;
            }
        }
        

        Vector3 view1 = Settings.GAMEWORLD.CIM.mainCamera3D.WorldToViewportPoint(att.gameObject.transform.position);
        Vector3 view2 = Settings.GAMEWORLD.CIM.mainCamera3D.WorldToViewportPoint(cgo[0].transform.position);

        bool someoneAtStartWasCoveredDown = false; // the start zoomed out position is set to the below the screen, so that the game can nicely zoom the start
        if (view1.y < 0.15f || view2.y < 0.15f)
        {
            someoneAtStartWasCoveredDown = true;
        }

        bool someoneAtStartWasCoderedRight = false; // the start zoomed out position is set to the below the screen, so that the game can nicely zoom the start
        if (view1.x > 0.9f || view2.x > 0.9f)
        {
            someoneAtStartWasCoveredDown = true;
        }

        // Same climb and cap as the unit version: 2 per step, stopping once campos.y passes 200.
        while (!attVisible || !cubesVisible)
        {
            if (campos.y > maxY)
            {
                break;
            }
            campos.y += 2;
            GotoTargetImmediately(middlePos + Vector3.up * 2);
            yield return new WaitForEndOfFrame();
            attVisible = true;
            foreach (GameObject go in att.goVisibility)
            {
                if (!go.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D))
                {
                    attVisible = false;
                    break;
                }
            }
            
            cubesVisible = CubesAreVisible(cgo.GetRange(0, counter));

        }
        att.ShowVisibilityTokens(false);
        // Hides the pool again once the climb is done.
        Settings.GAMEWORLD.CIM.ShowCubesForZoomout(false);
        yield return new WaitForEndOfFrame();

    }

    IEnumerator routine_ZoomOutForFire2(cGameUnit att, cGameUnit target) {
        // First center to show both attacker and defender
        att.MoveCameraHere(0.25f);
        yield return new WaitForSeconds(0.3f);
        Vector3 posbefore = cameraParentTransform.position;
        Vector3 pos1 = att.DraggableObject.transform.position;
        pos1.y = posbefore.y;
        Vector3 pos2 = target.DraggableObject.transform.position;
        pos2.y = posbefore.y;
        Vector3 middlePos = (pos1 + pos2) / 2;
        middlePos.y = posbefore.y;
        // Moves the rig straight to the midpoint at its current height, without the ground offset,
        // so the midpoint ends up under the rig rather than at the screen center.
        iTween.MoveTo(this.cameraParentTransform.gameObject, middlePos, 0.5f);
        yield return new WaitForSeconds(0.51f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Camera cam = Settings.GAMEWORLD.CIM.mainCamera3D;
        Vector3 campos = middlePos;
        int maxY = 200;
        bool attVisible = att.gameObject.renderer.IsVisibleFrom(cam);
        bool defVisible = target.gameObject.renderer.IsVisibleFrom(cam);
        Vector3 view1 = cam.WorldToViewportPoint(att.gameObject.transform.position);
        Vector3 view2 = cam.WorldToViewportPoint(target.gameObject.transform.position);

        // A unit below 0.15 of the view height or right of 0.9 of its width counts as crowding the
        // edge; for example view1 = (0.95, 0.5) sets nearRight.
        bool nearBottom = view1.y < 0.15f || view2.y < 0.15f;
        bool nearRight = view1.x > 0.9f || view2.x > 0.9f;
        bool someoneAtStartWasCoveredDown = nearBottom || nearRight;
        bool someoneAtStartWasCoderedRight = false;

        // Raises the rig straight up by 2 per frame end while either unit is hidden or crowds the
        // bottom or right edge, and stops once the height passes 200.
        while (campos.y <= maxY && (!attVisible || !defVisible || nearBottom || nearRight)) {
            campos.y += 2;
            cameraParentTransform.position = campos;
            yield return new WaitForEndOfFrame();
            attVisible = att.gameObject.renderer.IsVisibleFrom(cam);
            defVisible = target.gameObject.renderer.IsVisibleFrom(cam);
            view1 = cam.WorldToViewportPoint(att.gameObject.transform.position);
            view2 = cam.WorldToViewportPoint(target.gameObject.transform.position);
            nearBottom = view1.y < 0.15f || view2.y < 0.15f;
            nearRight = view1.x > 0.9f || view2.x > 0.9f;
        }
        // One more step of 2 after the loop gives a margin beyond the first passing view.
        campos.y += 2;
        cameraParentTransform.position = campos;

        // If either unit started near the bottom or right edge, the rig also moves 5 back along z.
        if (someoneAtStartWasCoveredDown) {
            // someone was at the bottom of the screen, so move the view back a bit more
            campos = cameraParentTransform.position;
            campos.z -= 5;
            cameraParentTransform.position = campos;
        }
        if (someoneAtStartWasCoderedRight) {
            campos = cameraParentTransform.position;
            campos.x += 5;
            cameraParentTransform.position = campos;
        }
        yield return new WaitForEndOfFrame();
    }

    // Old without 2 in the name
    public void ZoomOutForFire(cGameUnit att, cGameUnit target) {
        SAVED_POSITION_BEFORE_FIRE = cameraParentTransform.position;
        StartCoroutine(this.routine_ZoomOutForFire(att, target));
    }
    IEnumerator routine_ZoomOutForFire(cGameUnit att, cGameUnit target) {
        // First center to show both attacker and defender
        att.MoveCameraHere(0.25f);
        yield return new WaitForSeconds(0.3f);
        Vector3 posbefore = cameraParentTransform.position;
        Vector3 pos1 = att.DraggableObject.transform.position;
        pos1.y = posbefore.y;
        Vector3 pos2 = target.DraggableObject.transform.position;
        pos2.y = posbefore.y;
        Vector3 middlePos = (pos1 + pos2)/2;
        middlePos.y = posbefore.y;
        iTween.MoveTo(this.cameraParentTransform.gameObject, middlePos, 0.5f);
        yield return new WaitForSeconds(0.51f);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Vector3 campos = middlePos;
        int maxY = 200;
        bool attVisible = att.gameObject.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D);
        bool defVisible = target.gameObject.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D);

        // Climbs 1 unit per frame end from the current height up to 200, judged on the units' own
        // renderers rather than on visibility tokens.
        while( campos.y <= maxY && (!attVisible || !defVisible)) {
            campos.y += 1;
            cameraParentTransform.position = campos;
            yield return new WaitForEndOfFrame();
            attVisible = att.gameObject.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D);
            defVisible = target.gameObject.renderer.IsVisibleFrom(Settings.GAMEWORLD.CIM.mainCamera3D);
        }
        // A further 15 units of height gives a margin beyond the first view where both are
        // visible.
        campos.y += 15;
        cameraParentTransform.position = campos;

        yield return new WaitForEndOfFrame();

    }
    public void ZoomInAfterFire() {
        // Stops any zoom tween so the 0.4 s move back is the only one acting on the rig.
        iTween.Stop(cameraParentTransform.gameObject);
        iTween.MoveTo(cameraParentTransform.gameObject, SAVED_POSITION_BEFORE_FIRE, 0.4f);
    }

    public void RestoreSavedCameraPosition(float time) {
        iTween.Stop(transform.parent.transform.gameObject);
        // Returns to savedCameraPos, which stays zero until SaveCameraPosition has run.
        iTween.MoveTo(transform.parent.transform.gameObject, savedCameraPos, time);
    }

    /// <summary>
    /// Unity does not call this on its own; it must be called every frame for SmoothDamp to
    /// advance, and it relies on groundCamOffset from an earlier Setup.
    /// </summary>
    void Update2() {
        if (Input.GetMouseButtonDown (0)) {
            // Get world position of mouse
            float vx = Input.mousePosition.x / camera.pixelWidth;
            float vy = Input.mousePosition.y / camera.pixelHeight;

            Vector3 worldMousePos = GetWorldPosAtViewportPoint (vx, vy);

            camTarget = worldMousePos + groundCamOffset;
        }
        // Eases the camera's parent toward camTarget, taking roughly 0.5 s to settle.
        myCamera.transform.parent.transform.position = Vector3.SmoothDamp(myCamera.transform.parent.transform.position,
                                                                          camTarget,
                                                                          ref camSmoothDampV,
                                                                          0.5f);

    }
}
