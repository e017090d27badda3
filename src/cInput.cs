/*
 * Turns EasyTouch gestures and mouse input into this component's own events, and attaches to each
 * event what lies under the pointer. OnEnable hooks static EasyTouch handlers. Most handlers call
 * SetOnMouseOverObjects_NEW first, which casts rays from the 2D UI camera and the main camera and
 * rebuilds two tables mapping tags to the nearest hit GameObject, and then raise the matching
 * public event with both tables. Handlers that skip the refresh pass along whatever tables the
 * last refresh built. Pinch gestures and the scroll wheel go to the cCamera component on the main
 * camera. Update polls the wheel and mouse-button releases once per frame.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Input class for touch and handling gui
/// </summary>
public class cInput : MonoBehaviour
{
	/// <summary>
	/// Every gesture event has the same signature: the 3D hit table, the 2D hit table and the
	/// EasyTouch gesture that caused it.
	/// </summary>
	public delegate void EVENT_DragStart(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_DragStart Event_DragStart;

	public delegate void EVENT_DragEnd(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_DragEnd Event_DragEnd;

	public delegate void EVENT_Drag(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_Drag Event_Drag;

	public delegate void EVENT_TouchDown(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_TouchDown Event_TouchDown;

	public delegate void EVENT_TouchUp(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI , Gesture gesture);
	public event EVENT_TouchUp Event_TouchUp;

	public delegate void EVENT_TouchStart(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_TouchStart Event_TouchStart;

	public delegate void EVENT_SimpleTap(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_SimpleTap Event_SimpleTap;

	public delegate void EVENT_LongTapStart(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_LongTapStart Event_LongTapStart;

	public delegate void EVENT_LongTap(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_LongTap Event_LongTap;

	public delegate void EVENT_DoubleTap(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_DoubleTap Event_DoubleTap;

	public delegate void EVENT_LongTapEnd(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_LongTapEnd Event_LongTapEnd;

	public delegate void EVENT_SwipeStart(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_SwipeStart Event_SwipeStart;

	public delegate void EVENT_Swipe(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_Swipe Event_Swipe;

	public delegate void EVENT_SwipeEnd(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_SwipeEnd Event_SwipeEnd;

	//2-fingers swipe
	public delegate void EVENT_SwipeStart2Fingers(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_SwipeStart2Fingers Event_SwipeStart2Fingers;

	public delegate void EVENT_Swipe2Fingers(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_Swipe2Fingers Event_Swipe2Fingers;

	public delegate void EVENT_SwipeEnd2Fingers(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_SwipeEnd2Fingers Event_SwipeEnd2Fingers;

	public delegate void EVENT_Cancel2Fingers(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_Cancel2Fingers Event_Cancel2Fingers;
	
	public delegate void EVENT_PinchEnd(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI, Gesture gesture);
	public event EVENT_PinchEnd Event_PinchEnd;

	/// <summary>
	/// The mouse-button events carry only the two tables, with no gesture, because Update raises
	/// them from polled input rather than from EasyTouch.
	/// </summary>
	public delegate void EVENT_RightMouseClick(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI);
	public event EVENT_RightMouseClick Event_RMB;

	public delegate void EVENT_LeftMouseClick(Hashtable mouseOverObjects, Hashtable mouseOverObjectsNGUI);
	public event EVENT_LeftMouseClick Event_LMB;

	[HideInInspector]
	public Camera mainCamera;
	
	/// <summary>
	/// Left null until the first table refresh, which finds it by the "CAMERA2D" tag. Update's
	/// right-click path calls that refresh before it uses this camera.
	/// </summary>
	[HideInInspector]
	public Camera nguiCamera2D;
    protected Ray ray;

	protected RaycastHit hitInfo;

	public GameObject draggui_dock_mouseover;
	public GameObject draggui_dock3D_mouseover;
	public GameObject draggui_gameobj_mouseover;
	public GameObject draggui_gameobj3D_mouseover;

	/// <summary>
	/// Looked up again on every access rather than cached, so it always reads the component on
	/// whatever mainCamera currently holds.
	/// </summary>
	protected cCamera cameraScript
	{
		get { return ((cCamera)mainCamera.GetComponent (typeof(cCamera))); }	
	}
	

	
	/// <summary>
	/// Set when a two-finger swipe or a pinch above the threshold starts. Both flags are cleared
	/// together when a two-finger swipe ends.
	/// </summary>
	private bool is2FingersSwipeStarted;
	private bool is2FingersPinchStarted;
	
	public float minCameraHeight = 6;
	public float maxCameraHeight = 12;
	
	/// <summary>
	/// Replaced by a new Hashtable on each refresh rather than cleared, so a subscriber that kept
	/// an earlier table still sees its old contents. Keys are upper-cased 3D tags.
	/// </summary>
	private Hashtable ht3DMouseOver = new Hashtable();
	/// <summary>
	/// Keys are the tags exactly as listed in Settings.strTags2D, without upper-casing.
	/// </summary>
	private Hashtable ht2DMouseOver = new Hashtable();
	
    
	void Awake ()
	{
		
		
	}
	
    void Start() 
	{
		Settings.DebugLog(    "*******************************" );
		Settings.DebugLog(    "START cMyInput2Base" );
 		Settings.DebugLog(	  "*******************************" );
		// Resolved once here by tag. SetOnMouseOverObjects_NEW looks it up again if it has since
		// become null.
		mainCamera = ((Camera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent (typeof(Camera)));
		if (mainCamera == null) {
			throw new Exception("Main camera NULL");
		}
	
		
    }
	#region easytouch events handlers - (OnEnable/OnDisable/Handlers)
	/// <summary>
	/// Subscribes to easy touch events
	/// </summary>
	protected void OnEnable()
	{
		// EasyTouch events are static, so each handler stays attached to this instance until it is
		// removed with -=.
		EasyTouch.On_TouchStart			+= EasyTouch_On_TouchStart;		
		EasyTouch.On_TouchDown			+= EasyTouch_On_TouchDown;		
		EasyTouch.On_TouchUp			+= EasyTouch_On_TouchUp;			
		EasyTouch.On_SimpleTap			+= EasyTouch_On_SimpleTap;		
		EasyTouch.On_LongTapStart		+= EasyTouch_On_LongTapStart;	
		EasyTouch.On_LongTap			+= EasyTouch_On_LongTap;			
		EasyTouch.On_LongTapEnd			+= EasyTouch_On_LongTapEnd;		
		EasyTouch.On_DragStart			+= EasyTouch_On_DragStart;		
		EasyTouch.On_Drag				+= EasyTouch_On_Drag;			
		EasyTouch.On_DragEnd			+= EasyTouch_On_DragEnd;			
		EasyTouch.On_SwipeStart			+= EasyTouch_On_SwipeStart;		
		EasyTouch.On_Swipe				+= EasyTouch_On_Swipe;			
		EasyTouch.On_SwipeEnd			+= EasyTouch_On_SwipeEnd;		
		EasyTouch.On_PinchIn			+= EasyTouch_On_PinchIn;			
		EasyTouch.On_PinchOut			+= EasyTouch_On_PinchOut;		
		EasyTouch.On_Cancel2Fingers		+= EasyTouch_On_Cancel2Fingers;	
		EasyTouch.On_SwipeStart2Fingers	+= EasyTouch_On_SwipeStart2Fingers;
		EasyTouch.On_Swipe2Fingers		+= EasyTouch_On_Swipe2Fingers;	
		EasyTouch.On_SwipeEnd2Fingers	+= EasyTouch_On_SwipeEnd2Fingers;
		EasyTouch.On_PinchEnd			+= EasyTouch_On_PinchEnd;
		EasyTouch.On_DoubleTap			+= EasyTouch_On_DoubleTap;	
	}

	private void HandleOn_Cancel2Fingers(Gesture gesture)
	{
		
	}
	
	/// <summary>
	/// Unsubscribe from easy touch events
	/// </summary>
	protected void OnDisable()
	{	
		EasyTouch.On_TouchStart			-= EasyTouch_On_TouchStart;		
		EasyTouch.On_TouchDown			-= EasyTouch_On_TouchDown;		
		EasyTouch.On_TouchUp			-= EasyTouch_On_TouchUp;			
		EasyTouch.On_SimpleTap			-= EasyTouch_On_SimpleTap;		
		EasyTouch.On_LongTapStart		-= EasyTouch_On_LongTapStart;	
		EasyTouch.On_LongTap			-= EasyTouch_On_LongTap;			
		EasyTouch.On_LongTapEnd			-= EasyTouch_On_LongTapEnd;		
		EasyTouch.On_DragStart			-= EasyTouch_On_DragStart;		
		EasyTouch.On_Drag				-= EasyTouch_On_Drag;			
		EasyTouch.On_DragEnd			-= EasyTouch_On_DragEnd;			
		EasyTouch.On_SwipeStart			-= EasyTouch_On_SwipeStart;		
		EasyTouch.On_Swipe				-= EasyTouch_On_Swipe;			
		EasyTouch.On_SwipeEnd			-= EasyTouch_On_SwipeEnd;		
		EasyTouch.On_PinchIn			-= EasyTouch_On_PinchIn;			
		EasyTouch.On_PinchOut			-= EasyTouch_On_PinchOut;		
		EasyTouch.On_Cancel2Fingers		-= EasyTouch_On_Cancel2Fingers;	
		EasyTouch.On_SwipeStart2Fingers	-= EasyTouch_On_SwipeStart2Fingers;
		EasyTouch.On_Swipe2Fingers		-= EasyTouch_On_Swipe2Fingers;	
		EasyTouch.On_SwipeEnd2Fingers	-= EasyTouch_On_SwipeEnd2Fingers;
		EasyTouch.On_DoubleTap -= EasyTouch_On_DoubleTap;	
	}
	
	/// <summary>
	/// Unsubscribe from easy touch events (example EasyTouch.On_SwipeStart	-= EasyTouch_On_SwipeStart)
	/// </summary>
	private void OnDestroy()
	{
		// Repeats the removals done in OnDisable. In C#, removing a delegate that is no longer
		// attached has no effect, so running both has no extra effect.
		EasyTouch.On_TouchStart			-= EasyTouch_On_TouchStart;		
		EasyTouch.On_TouchDown			-= EasyTouch_On_TouchDown;		
		EasyTouch.On_TouchUp			-= EasyTouch_On_TouchUp;			
		EasyTouch.On_SimpleTap			-= EasyTouch_On_SimpleTap;		
		EasyTouch.On_LongTapStart		-= EasyTouch_On_LongTapStart;	
		EasyTouch.On_LongTap			-= EasyTouch_On_LongTap;			
		EasyTouch.On_LongTapEnd			-= EasyTouch_On_LongTapEnd;		
		EasyTouch.On_DragStart			-= EasyTouch_On_DragStart;		
		EasyTouch.On_Drag				-= EasyTouch_On_Drag;			
		EasyTouch.On_DragEnd			-= EasyTouch_On_DragEnd;			
		EasyTouch.On_SwipeStart			-= EasyTouch_On_SwipeStart;		
		EasyTouch.On_Swipe				-= EasyTouch_On_Swipe;			
		EasyTouch.On_SwipeEnd			-= EasyTouch_On_SwipeEnd;		
		EasyTouch.On_PinchIn			-= EasyTouch_On_PinchIn;			
		EasyTouch.On_PinchOut			-= EasyTouch_On_PinchOut;		
		EasyTouch.On_Cancel2Fingers		-= EasyTouch_On_Cancel2Fingers;	
		EasyTouch.On_SwipeStart2Fingers	-= EasyTouch_On_SwipeStart2Fingers;
		EasyTouch.On_Swipe2Fingers		-= EasyTouch_On_Swipe2Fingers;	
		EasyTouch.On_SwipeEnd2Fingers	-= EasyTouch_On_SwipeEnd2Fingers;
		EasyTouch.On_DoubleTap	-= EasyTouch_On_DoubleTap;	

		nguiCamera2D = null;
		mainCamera = null;
		DestroyImmediate (nguiCamera2D, false);
		DestroyImmediate (mainCamera, false);
		Settings.DebugLog("MyInput2Base DESTROYEDDDD");
	}

	/// <summary>
	/// Each handler refreshes the tables for the gesture first and then raises the event only if it
	/// has subscribers, so subscribers never see tables from before this gesture.
	/// </summary>
	private void EasyTouch_On_DoubleTap (Gesture gesture)
	{
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_DoubleTap != null) 
		{
			Event_DoubleTap(ht3DMouseOver, ht2DMouseOver,gesture);
		}
	}
	
	
	private void EasyTouch_On_SwipeEnd2Fingers (Gesture gesture)
	{
		// Clearing both flags here ends the two-finger state whether the gesture turned into a
		// swipe or a pinch.
		is2FingersSwipeStarted = false;
		is2FingersPinchStarted = false;
		
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_SwipeEnd2Fingers != null) 
		{
			Event_SwipeEnd2Fingers(ht3DMouseOver, ht2DMouseOver,gesture);
		}
	}

	private void EasyTouch_On_Swipe2Fingers (Gesture gesture)
	{
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_Swipe2Fingers != null) 
		{
			Event_Swipe2Fingers(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}

	private void EasyTouch_On_SwipeStart2Fingers (Gesture gesture)
	{
		is2FingersSwipeStarted = true;
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_SwipeStart2Fingers != null) 
		{
			Event_SwipeStart2Fingers(ht3DMouseOver, ht2DMouseOver,gesture);
		}
	}

	private void EasyTouch_On_Cancel2Fingers (Gesture gesture)
	{
	}

	private void EasyTouch_On_PinchEnd(Gesture gesture)
	{
	}
	private void EasyTouch_On_PinchOut(Gesture gesture)
	{

		// Ignores pinch changes of 0.01 or less and sends a rate rather than a distance. For
		// example, a deltaPinch of 0.5 over a deltaTime of 0.02 s sends 25 to the camera.
		if (gesture.deltaPinch > 0.01f)
		{
			is2FingersPinchStarted = true;
			Pinch(gesture.deltaPinch/gesture.deltaTime, eZoomType.Touch);
		}
	}
	private void EasyTouch_On_PinchIn (Gesture gesture)
	{
		if (gesture.deltaPinch > 0.01f) 
		{
			is2FingersPinchStarted = true;
			// Pinching in sends the same rate negated, so the same 0.5 over 0.02 s becomes -25.
			Pinch(-gesture.deltaPinch/gesture.deltaTime, eZoomType.Touch);
		}
	}

	private void EasyTouch_On_SwipeEnd (Gesture gesture)
	{
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_SwipeEnd != null) 
		{
			Event_SwipeEnd(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}

	/// <summary>
	/// Does not refresh, so subscribers get the tables built at SwipeStart or by whichever refresh
	/// ran last.
	/// </summary>
	private void EasyTouch_On_Swipe (Gesture gesture)
	{
		if (Event_Swipe != null) 
		{
			Event_Swipe(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}
	private void EasyTouch_On_SwipeStart (Gesture gesture)
	{
		// Uses the gesture's start position, so the hit test is made where the finger first went
		// down, not where it is when the swipe is recognized.
		SetOnMouseOverObjects_NEW(gesture,true,Vector3.zero);
		if (Event_SwipeStart != null) 
		{
			Event_SwipeStart(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}
	
	private void EasyTouch_On_DragEnd (Gesture gesture)
	{
		// Refreshes at the current position, so drag-end subscribers see what lies under the
		// release point.
		SetOnMouseOverObjects_NEW(gesture);

		if (Event_DragEnd != null) 
		{
			Event_DragEnd(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}
	
	/// <summary>
	/// Does not refresh, so each Drag call passes the tables built at DragStart's start position
	/// unless another handler refreshed them in between.
	/// </summary>
	private void EasyTouch_On_Drag (Gesture gesture)
	{
		if (Event_Drag != null) 
		{
			Event_Drag(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}
	private void EasyTouch_On_DragStart (Gesture gesture)
	{
		SetOnMouseOverObjects_NEW(gesture,true,Vector3.zero);
		if (Event_DragStart != null) 
		{
			Event_DragStart(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}
	
	
	private void EasyTouch_On_LongTapEnd (Gesture gesture)
	{
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_LongTapEnd != null) 
		{
			Event_LongTapEnd(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}
	
	private void EasyTouch_On_LongTap (Gesture gesture)
	{
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_LongTap != null) 
		{
			Event_LongTap(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}

	private void EasyTouch_On_LongTapStart (Gesture gesture)
	{
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_LongTapStart != null) 
		{
			Event_LongTapStart(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}
	
	
	private void EasyTouch_On_SimpleTap (Gesture gesture)
	{
		SetOnMouseOverObjects_NEW(gesture);
		if (Event_SimpleTap != null) 
		{
			Event_SimpleTap(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}

	
	private void EasyTouch_On_TouchUp (Gesture gesture)
	{
		Settings.DebugLog("TOUCH UP *" + gesture.touchCount);
		// Refreshes at the release position, so touch-up targets can differ from those found at
		// touch start.
		SetOnMouseOverObjects_NEW(gesture);
		Settings.DebugLog("3d hits count " + ht3DMouseOver.Count);
		if (Event_TouchUp != null) 
		{
			Event_TouchUp(ht3DMouseOver, ht2DMouseOver,gesture);
		}
	}

	private void EasyTouch_On_TouchDown (Gesture gesture)
	{
		// Fires only for a single touch and without a refresh, so it relies on the tables built by
		// TouchStart.
		if (gesture.touchCount == 1) 
		{
			if (Event_TouchDown != null) 
			{
				Event_TouchDown(ht3DMouseOver, ht2DMouseOver,gesture);
			}
		}
	}
	
	private void EasyTouch_On_TouchStart(Gesture gesture)
	{
		// A start with more than one finger leaves the tables and subscribers untouched.
		if (gesture.touchCount == 1) 
		{
			SetOnMouseOverObjects_NEW(gesture);
			if (Event_TouchStart != null) 
			{
				Event_TouchStart(ht3DMouseOver, ht2DMouseOver, gesture);
			}	
		}
	}

	#endregion
	
    /// <summary>
    /// Called per frame
    /// </summary>
	void Update() 
	{
			/////
			// PINCH mouse
	        if (Input.GetAxis("Mouse ScrollWheel") > 0) 
			{
				// The branches are exclusive, so in a frame where the wheel moves, a mouse-button
				// release is ignored. The wheel always sends a fixed 1 or -1, whatever the scroll
				// amount.
				Pinch(1f, eZoomType.Mouse);
		    }
		    else if (Input.GetAxis("Mouse ScrollWheel") < 0) 
			{
				Pinch(-1f, eZoomType.Mouse);
		    }  
			/////
			// R-MOUSE 		
			else if (Input.GetMouseButtonUp(1))
			{
				if(Event_RMB != null)
				{
					// A null gesture makes the refresh use Input.mousePosition. The refresh also
					// resolves nguiCamera2D, which the next line needs.
					SetOnMouseOverObjects_NEW(null,true, Input.mousePosition);
					Ray rayNGUI = nguiCamera2D.ScreenPointToRay(Input.mousePosition);
					// The mask 1 << 8 keeps only hits on layer 8. Any such hit under the cursor
					// returns before Event_RMB is raised, although the tables have already been
					// rebuilt.
					RaycastHit[] hitInfoNGuiCam = Physics.RaycastAll(rayNGUI, 100000000, 1 << 8);
					if (hitInfoNGuiCam!=null&&hitInfoNGuiCam.Length>0)
					{
						return;
					}
					
					Event_RMB(ht3DMouseOver, ht2DMouseOver);
				}

			}
			/////
			// L-MOUSE
			else if (Input.GetMouseButtonUp(0)) 
			{	
				// Left clicks do not refresh, so subscribers get the tables from the last gesture
				// or right-click refresh.
				if(Event_LMB != null)
				{
					Event_LMB(ht3DMouseOver, ht2DMouseOver);
				}
			}
	
	}
	
	/// <summary>
	/// Pinch 
	/// </summary>
	protected virtual void Pinch(float ve, eZoomType zoomType)
	{
		// Virtual. The default forwards the signed amount and the input kind unchanged to
		// cCamera.Pinch.
		cameraScript.Pinch(ve,zoomType);
	}
	
	/// <summary>
	/// Returns the first matching hit in array order, which is not necessarily the nearest. With no
	/// match it returns a default RaycastHit whose transform is null, which callers test for.
	/// </summary>
	protected RaycastHit GetRaycastHitByLayer(RaycastHit[] hitInfo, int layerNumber)
	{
		foreach (RaycastHit hit in hitInfo)
		{
			if (hit.transform != null)
			{
				if (hit.transform.gameObject.layer == layerNumber)
				{
					return hit;
				}
			}
		}
		return new RaycastHit();
	}

	protected RaycastHit GetRaycastHitByLayerNearest(RaycastHit[] hitInfos, int layerNumber)
	{
		// Hits at 10000 units or farther are never chosen. For example, hits on the layer at 50
		// and then 20 give the one at 20.
		float dist = 10000f;
		RaycastHit raycastHit = new RaycastHit();

		foreach (RaycastHit tmpHit in hitInfos)
		{
			if (tmpHit.transform != null
			    && tmpHit.transform.gameObject.layer == layerNumber
			    && tmpHit.distance < dist)
			{
				raycastHit = tmpHit;
				dist = raycastHit.distance;
			}
		}
		return raycastHit;
	}

    protected RaycastHit GetRaycastHitByTagNearest(RaycastHit[] hitInfos, string tag, bool isNGUIObject)
    {
        // Compares tags exactly and keeps the smallest distance below 100000. For example, hits
        // tagged the same at 30 and then 12 give 12. With no match it returns a hit whose
        // transform is null.
        float dist = 100000;
        float farthestDist = -1000000;

		RaycastHit raycastHit = new RaycastHit();

		foreach (RaycastHit tmpHit in hitInfos)
		{
			if (tmpHit.transform != null
			    && tmpHit.transform.gameObject.tag == tag
			    && tmpHit.distance < dist)
            {
                raycastHit = tmpHit;
                    dist = raycastHit.distance;
			}
		}

		return raycastHit;
	}
	
	/// <summary>
	/// Chooses the screen point and then rebuilds both tables. With a null gesture it uses
	/// mousePosition, and the Vector2 cast drops z. Otherwise it uses the current position, or the
	/// start position when bUsePositionStart is true.
	/// </summary>
	protected virtual void SetOnMouseOverObjects_NEW(Gesture gesture, bool bUsePositionStart, Vector3 mousePosition)
	{
		Vector2 screenCoords = Vector2.zero;
		if (gesture == null)
		{	//for R-MOUSE Click events, we dont have touch positions, so we need to take it from Input:
			screenCoords = (Vector2)mousePosition;
		}
		else
		{
			if (!bUsePositionStart) 
			{
				screenCoords = gesture.position;
			} 
			else 
			{
				screenCoords = gesture.startPosition;
			}
		}
        if (nguiCamera2D == null)
        {
            Settings.DebugLog(".........................");
            Settings.DebugLog("...SEARCH CAMERA");
            Settings.DebugLog(".........................");
            nguiCamera2D = (Camera)GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent(typeof(Camera));
        }
          Ray rayNGUI = nguiCamera2D.ScreenPointToRay(screenCoords);
		  // Casts with no layer mask and a very long range, so every collider along the UI
		  // camera's ray is a candidate.
		  RaycastHit[] hitInfoNGuiCam = Physics.RaycastAll(rayNGUI,100000000);
        ht2DMouseOver = new Hashtable();
        foreach (int layer in Settings.iNLayers2D)
        {
            foreach (string tag in Settings.strTags2D)
            {
              RaycastHit hitraycast = GetRaycastHitByTagNearest(hitInfoNGuiCam, tag,true);

              if (hitraycast.transform != null)
              {
                  Settings.DebugLog("HIT TAG " + tag + " GO: " + hitraycast.transform.parent.gameObject.name);
                    // Stores the object that owns the collider under the tag's exact text, and the
                    // nearest hit per tag wins.
                    ht2DMouseOver[tag] = hitraycast.transform.gameObject;
              }
            }
        }
        
        if(mainCamera == null)
        {
            Settings.DebugLog("...SEARCH MAIN CAMERA");
            mainCamera = ((Camera)GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(Camera)));
        }
		Ray ray = mainCamera.ScreenPointToRay(screenCoords);
		// The world ray stops at 1000 units, so objects beyond that never enter the 3D table.
		RaycastHit[] hitInfoCam = Physics.RaycastAll(ray,1000);
		foreach (RaycastHit h in hitInfoCam) {
			Settings.DebugLog("HIT " + h.transform.gameObject.name + " " + h.transform.gameObject.tag + " " + h.transform.gameObject.layer);
		}
		
		ht3DMouseOver = new Hashtable();
		
        foreach (string tag in Settings.strTags3D)
        {
            
            Settings.DebugLog("Checking tag " + tag);
            RaycastHit raycastHit = GetRaycastHitByTagNearest(hitInfoCam, tag,false);

			if (raycastHit.transform != null) 
			{
				Settings.DebugLog("nearest " + raycastHit.transform.gameObject.name );
			}
			else
			{
				Settings.DebugLog("nearest null!" );
			}
			
			if (raycastHit.transform != null) 
			{
				// A tag with no hit is left out of the table rather than stored as null, so
				// subscribers should test ContainsKey or check for null before using a lookup.
				ht3DMouseOver[tag.ToUpper()] = raycastHit.transform.gameObject;
				Settings.DebugLog("Hit, added tag " + tag);
			}
        }
	}

    protected virtual void SetOnMouseOverObjects_NEW(Gesture gesture)
    {
        // Uses the gesture's current position. Handlers that need the start position call the
        // three-argument form directly.
        SetOnMouseOverObjects_NEW(gesture, false, Vector3.zero);
    }

	/// <summary>
	/// Moves the origin from the bottom-left corner to the screen centre. For example, with half
	/// sizes 960 and 540, the point (1000, 300) becomes (40, -240), and z is unchanged.
	/// </summary>
	protected Vector3 ConvertMouseCoordinates(Vector3 mc)
	{
		mc.x = mc.x - Settings.ScreenWidthHalf;
		if (mc.y >= Settings.ScreenHeightHalf) 
		{
			mc.y = mc.y - Settings.ScreenHeightHalf;
		}
		else
		{
			mc.y = mc.y - Settings.ScreenHeightHalf;
		}		

		return mc;
	}
}
