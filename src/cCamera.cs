/*
 * Drives the camera rig: the script sits on a child object and moves or rotates its parent
 * transform. For mouse zoom, Pinch picks one of five fixed heights and Update animates the
 * parent's height toward it; touch zoom moves the height directly and clamps it. Changing the army
 * direction first recenters on a unit near the map center, then turns the parent to yaw 0 or 180.
 * The shake methods jolt this object itself.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class cCamera : MonoBehaviour {

    public CamTest scriptCamTest;
    
    /// <summary>
    /// Start overwrites this with PC_DefaultZoomLevel, so play begins at level 2, height 120.
    /// </summary>
    int PC_CurrentZoomLevel=1;
    int PC_NextZoomLevel=1;
    int PC_DefaultZoomLevel=2;
    int PC_MAXZoomLevel=4;
    float[] PC_ZoomLevels_Y;
    float timeForZoomAnimation=0.35f;
    float timeTemp;
    float yDest;
    float yNow;
    bool zoomanimationstarted;
    
    public int MapScrollSensitivity=40;
    
	public int armydirection=4;
	
	public cCamera() {
	}
	public void Start() {
		scriptCamTest=GetComponent<CamTest>();
		if (scriptCamTest==null)
		    throw(new Exception("NO CAMTEST SCRIPT ATTACHED"));
        
        // The index is the zoom level, from 0 (height 75) up to PC_MAXZoomLevel 4 (height 200);
        // the Update lerp reads its start and end heights from here.
        PC_ZoomLevels_Y=new float[5];
        PC_ZoomLevels_Y[0]=75f;
        PC_ZoomLevels_Y[1]=100f;
        PC_ZoomLevels_Y[2]=120f;
        PC_ZoomLevels_Y[3]=160f;
        PC_ZoomLevels_Y[4]=200f;
        PC_CurrentZoomLevel=PC_DefaultZoomLevel;
        
	}
    
    public void ChangeDirection(int direction, GAME_SCENARIO scenario) {
        armydirection=direction;
        StartCoroutine(animate_changedirection(scenario,direction));
    }
    /// <summary>
    /// Centers the view on the unit nearest the map center, if there is one, waits 0.1 s, then
    /// rotates the parent over 2.5 s while keeping its x and z angles. Direction 0 gives yaw 0, and
    /// any other value gives yaw 180.
    /// </summary>
    IEnumerator animate_changedirection(GAME_SCENARIO scenario, int direction) {
        
        cGameUnit unit=scenario.OwnArmy.GetUnitNearestToMapCenter();
        
        if (unit!=null) {
            Vector3 pos=unit.WorldPosition;
            scenario.gameworld.CIM.cameraScript.scriptCamTest.GotoTarget(pos,1,120);
        }
        yield return new WaitForSeconds(0.1f);
        
        Vector3 dir=Vector3.zero;
        if (direction==0)
            dir=new Vector3(transform.parent.eulerAngles.x,0,transform.parent.eulerAngles.z);
        else
            dir=new Vector3(transform.parent.eulerAngles.x,180,transform.parent.eulerAngles.z);
        
        iTween.RotateTo(transform.parent.gameObject,dir,2.5f);
    }
    
    public void Pinch(float ve, eZoomType zoomType) {
        
        // Input is ignored while a step animation runs, so each level change finishes before the
        // next one starts.
        if (zoomanimationstarted)
            return;
        if (vChatWindow.IsShown)
            return;
        
        if (zoomType==eZoomType.Mouse) {
            Vector3 v3=transform.parent.transform.position;
            // A negative wheel value moves to a higher level, which is a greater height; from
            // level 2 the target becomes 3, so the height goes from 120 to 160. Levels are clamped
            // to 0..4, and at a limit nothing animates.
            if (ve<0) {
                PC_NextZoomLevel=PC_CurrentZoomLevel+1;
                if (PC_NextZoomLevel>PC_MAXZoomLevel)
                    PC_NextZoomLevel=PC_MAXZoomLevel;
            }
            else {
                PC_NextZoomLevel=PC_CurrentZoomLevel-1;
                if (PC_NextZoomLevel<0)
                    PC_NextZoomLevel=0;
            }
            if (PC_CurrentZoomLevel!=PC_NextZoomLevel) {
                timeTemp=0;
                zoomanimationstarted=true;
            }
        }
        else if (zoomType==eZoomType.Touch) {
             Vector3 v3=transform.parent.transform.position;
            if (ve>0) {
                // The step is |ve|/30*deltaTime*10; with ve 60 and 0.02 s per frame the camera
                // drops 0.4 units. CheckedCameraPos keeps the height within 50..200.
                v3.y-=System.Math.Abs(ve)/30f*Time.deltaTime*10f;
            }
            else {
                v3.y+=System.Math.Abs(ve)/30f*Time.deltaTime*10f;
            }
            transform.parent.transform.position=CheckedCameraPos(v3, eCameraMovementType.Pinch);
        }
    }
    
    void Update() {
        if (zoomanimationstarted) {
            timeTemp+=Time.deltaTime;
            // The lerp always starts from the current level's height, not from last frame's value,
            // so halfway through the 0.35 s a move from 120 to 160 gives 140.
            if (timeTemp<timeForZoomAnimation) {
                yDest=(float)PC_ZoomLevels_Y[PC_NextZoomLevel];
                yNow=(float)PC_ZoomLevels_Y[PC_CurrentZoomLevel];
                yNow=Mathf.Lerp(yNow,yDest,timeTemp/timeForZoomAnimation);
            }
            else {
                // Snapping to the exact target height before committing the level keeps the final
                // height from falling short of the target.
                yNow=(float)PC_ZoomLevels_Y[PC_NextZoomLevel];
                PC_CurrentZoomLevel=PC_NextZoomLevel;
                zoomanimationstarted=false;
            }
            Vector3 v3=transform.parent.transform.position;
            v3.y=yNow;
            transform.parent.transform.position=v3;
        }
    }
    
    Vector3 CheckedCameraPos(Vector3 pos, eCameraMovementType cmt) {
        
        int MapMaxY=200;
        int  MapMaxX=200;
        int MapMinY=50;
        int MapMinX=-200;
        
        int MapMaxZ=200;
        int MapMinZ=-200;
        
        
        // Pinch clamps only the height, to 50..200. Other movement types clamp x and z to
        // -200..200 and leave the height untouched.
        if (cmt==eCameraMovementType.Pinch) {
            if (pos.y>MapMaxY)
                pos.y=MapMaxY;
            else if (pos.y<MapMinY)
                pos.y=MapMinY;
            
        }
        else {
            if (pos.x>MapMaxX)
                pos.x=MapMaxX;
            else if (pos.x<MapMinX)
                pos.x=MapMinX;
            
            if (pos.z>MapMaxZ)
                pos.z=MapMaxZ;
            else if (pos.z<MapMinZ)
                pos.z=MapMinZ;
        }
        
        return pos;
        
    }
    
	
    public void ShakeSmall() {
		iTween.ShakePosition(gameObject,new Vector3(0.3f,0.3f,2.5f),0.15f);   
    }
    public void ShakeNormal() {
	    iTween.ShakePosition(gameObject,new Vector3(0,0,5.5f),0.35f);   
    }
    public void ShakeBig() {
        iTween.ShakePosition(gameObject,new Vector3(0,0,10.5f),0.55f);   
    }
    public void ShakeBigger() {
        iTween.ShakePosition(gameObject,new Vector3(0,0,15.5f),0.55f);   
    }
    
    
    
}
