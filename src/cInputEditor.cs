/*
 * Turns EasyTouch gestures into editor events that carry two hashtables alongside the gesture.
 * OnEnable subscribes private handlers to the EasyTouch statics, and OnDisable and OnDestroy
 * unsubscribe them. Every handler except Drag, Swipe, SimpleTap, TouchDown and the pinch pair
 * first calls SetOnMouseOverObjects_NEW, which raycasts from both cameras and replaces
 * ht2DMouseOver and ht3DMouseOver; each then raises its matching event. Pinch gestures go to the
 * CameraManager on the main camera. A static instance property returns the last component to run
 * Awake, creating one if none exists.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Input Editor Base
/// </summary>
public class cInputEditor: MonoBehaviour 
{
	/// <summary>
	/// Found by the MainCamera tag in Start, and again in SetOnMouseOverObjects_NEW whenever it is
	/// null.
	/// </summary>
	[HideInInspector] public Camera mainCamera;
	/// <summary>
	/// Looked up lazily by the CAMERA2D tag on the first mouse-over refresh, and cleared in
	/// OnDestroy.
	/// </summary>
	[HideInInspector] public Camera nguiCamera2D;
	protected Ray ray;
  protected RaycastHit hitInfo;
	
	/// <summary>
	/// Every editor event has this shape: the 3D table, the 2D table, then the gesture. Subscribers
	/// receive the table instances current at the moment the event is raised.
	/// </summary>
	public delegate void EVENT_EDITOR_DragStart(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_DragStart Event_DragStart;
    public delegate void EVENT_EDITOR_DragEnd(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_DragEnd Event_DragEnd;
    public delegate void EVENT_EDITOR_Drag(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_Drag Event_Drag;
    public delegate void EVENT_EDITOR_TouchDown(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_TouchDown Event_TouchDown;
    public delegate void EVENT_EDITOR_TouchUp(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_TouchUp Event_TouchUp;
    public delegate void EVENT_EDITOR_TouchStart(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_TouchStart Event_TouchStart;
    public delegate void EVENT_EDITOR_SimpleTap(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_SimpleTap Event_SimpleTap;
    public delegate void EVENT_EDITOR_LongTapStart(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_LongTapStart Event_LongTapStart;
    public delegate void EVENT_EDITOR_LongTap(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_LongTap Event_LongTap;
    public delegate void EVENT_EDITOR_LongTapEnd(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_LongTapEnd Event_LongTapEnd;
    public delegate void EVENT_EDITOR_SwipeStart(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_SwipeStart Event_SwipeStart;
    public delegate void EVENT_EDITOR_Swipe(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_Swipe Event_Swipe;
    public delegate void EVENT_EDITOR_SwipeEnd(Hashtable mouseOver3D, Hashtable mouseOver2D, Gesture gesture);
    public event EVENT_EDITOR_SwipeEnd Event_SwipeEnd;
	
	public GameObject draggui_dock_mouseover;
	public GameObject draggui_dock3D_mouseover;
	public GameObject draggui_gameobj_mouseover;
	public GameObject draggui_gameobj3D_mouseover;

	private static cInputEditor _instance;

    public float minCameraHeight = 6;
    public float maxCameraHeight = 12;

    /// <summary>
    /// Replaced, not cleared, by each SetOnMouseOverObjects_NEW call, so a subscriber holding an
    /// older reference keeps the older table.
    /// </summary>
    Hashtable ht3DMouseOver = new Hashtable();
    Hashtable ht2DMouseOver = new Hashtable();
  /// <summary>
  /// Fetches the CameraManager from mainCamera on every access; no copy is cached.
  /// </summary>
  protected CameraManager cameraScript
  {
    get
    {
      return (CameraManager) mainCamera.GetComponent( typeof( CameraManager));
    }
  }

  /// <summary>
  /// Gets the instance.
  /// </summary>
  /// <value>The instance.</value>
  public static cInputEditor instance
  {
    get
    {
      // Falls back to a new GameObject with this component; its Awake sets _instance, and the
      // GetComponent assignment returns that same component.
      if ( _instance == null )
      {
        Debug.LogWarning( "No cInput component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details." );
        GameObject obj = new GameObject();
        obj.name = "cInputEditor";
        obj.AddComponent<cInputEditor>();
        _instance = obj.GetComponent<cInputEditor>();
      }

      return _instance;
    }
  }

  // Awake is called when the script instance is being loaded.
  private void Awake ()
  {
		Debug.Log("_____________________");
		Debug.Log("_____________________");
		Debug.Log("_____________________");
    // Each Awake overwrites _instance, so with two components in a scene the one that wakes later
    // is returned.
    _instance = this;
  }

  /// <summary>
  /// The start method...
  /// </summary>
  private void Start ()
  {
		// Start requires an object tagged MainCamera that carries a Camera; without the Camera the
		// exception stops setup here.
		mainCamera = (Camera) GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(Camera));
		if(mainCamera==null)
		{
      throw new System.Exception("Main camera NULL");
    }
  }
	/// <summary>
  /// Subscribe to events
	/// </summary>
  protected void OnEnable()
  {
		Debug.Log("*******************");
		Debug.Log("*******************");
		Debug.Log("*******************");
		// Pairs with OnDisable, where each of these fifteen handlers is removed, so a disable
		// followed by a re-enable leaves one subscription per handler.
		EasyTouch.On_TouchStart += EasyTouch_On_TouchStart;
		EasyTouch.On_TouchDown += EasyTouch_On_TouchDown;
		EasyTouch.On_TouchUp += EasyTouch_On_TouchUp;
		
		EasyTouch.On_SimpleTap += EasyTouch_On_SimpleTap;
		
		EasyTouch.On_LongTapStart += EasyTouch_On_LongTapStart;
		EasyTouch.On_LongTap += EasyTouch_On_LongTap;
		EasyTouch.On_LongTapEnd += EasyTouch_On_LongTapEnd;
		
		EasyTouch.On_DragStart += EasyTouch_On_DragStart;
		EasyTouch.On_Drag += EasyTouch_On_Drag;
		EasyTouch.On_DragEnd += EasyTouch_On_DragEnd;
		
		EasyTouch.On_SwipeStart += EasyTouch_On_SwipeStart;
		EasyTouch.On_Swipe += EasyTouch_On_Swipe;
		EasyTouch.On_SwipeEnd += EasyTouch_On_SwipeEnd;
		
		EasyTouch.On_PinchIn += EasyTouch_On_PinchIn;
		EasyTouch.On_PinchOut += EasyTouch_On_PinchOut;
	}
	
	/// <summary>
  /// Unsubscribe to events
	/// </summary>
	protected void OnDisable(){
		EasyTouch.On_TouchStart -= EasyTouch_On_TouchStart;
		EasyTouch.On_TouchDown -= EasyTouch_On_TouchDown;
		EasyTouch.On_TouchUp -= EasyTouch_On_TouchUp;
		
		EasyTouch.On_SimpleTap -= EasyTouch_On_SimpleTap;

		EasyTouch.On_LongTapStart -= EasyTouch_On_LongTapStart;
		EasyTouch.On_LongTap -= EasyTouch_On_LongTap;
		EasyTouch.On_LongTapEnd -= EasyTouch_On_LongTapEnd;
		
		EasyTouch.On_DragStart -= EasyTouch_On_DragStart;
		EasyTouch.On_Drag -= EasyTouch_On_Drag;
		EasyTouch.On_DragEnd -= EasyTouch_On_DragEnd;
		
		EasyTouch.On_SwipeStart -= EasyTouch_On_SwipeStart;
		EasyTouch.On_Swipe -= EasyTouch_On_Swipe;
		EasyTouch.On_SwipeEnd -= EasyTouch_On_SwipeEnd;
		
		EasyTouch.On_PinchIn -= EasyTouch_On_PinchIn;
		EasyTouch.On_PinchOut -= EasyTouch_On_PinchOut;
	}
	
	private void OnDestroy() {
		// Repeats the OnDisable removals; in C#, removing a delegate that is not subscribed has no
		// effect, so running both does no harm.
		EasyTouch.On_TouchStart -= EasyTouch_On_TouchStart;
		EasyTouch.On_TouchDown -= EasyTouch_On_TouchDown;
		EasyTouch.On_TouchUp -= EasyTouch_On_TouchUp;

		EasyTouch.On_SimpleTap -= EasyTouch_On_SimpleTap;

		EasyTouch.On_LongTapStart -= EasyTouch_On_LongTapStart;
		EasyTouch.On_LongTap -= EasyTouch_On_LongTap;
		EasyTouch.On_LongTapEnd -= EasyTouch_On_LongTapEnd;
		
		EasyTouch.On_DragStart -= EasyTouch_On_DragStart;
		EasyTouch.On_Drag -= EasyTouch_On_Drag;
		EasyTouch.On_DragEnd -= EasyTouch_On_DragEnd;
		
		EasyTouch.On_SwipeStart -= EasyTouch_On_SwipeStart;
		EasyTouch.On_Swipe -= EasyTouch_On_Swipe;
		EasyTouch.On_SwipeEnd -= EasyTouch_On_SwipeEnd;
		
		EasyTouch.On_PinchIn -= EasyTouch_On_PinchIn;
		EasyTouch.On_PinchOut -= EasyTouch_On_PinchOut;
		
		nguiCamera2D = null;
		mainCamera = null;
		
		Debug.Log("MyInput2Base DESTROYEDDDD");
	}
	
	private void EasyTouch_On_PinchOut(Gesture gesture)
	{
		// Pinch out passes deltaPinch unchanged and pinch in negates it, so the sign carries the
		// direction: a delta of 4 becomes 4 or -4.
		Pinch(gesture.deltaPinch,eZoomType.Touch);
	}
	
	private void EasyTouch_On_PinchIn(Gesture gesture)
	{
		Pinch(-gesture.deltaPinch,eZoomType.Touch);
	}
	
	/// <summary>
	/// End events refresh at the current position, so the tables reflect what lies under the finger
	/// when the swipe ends.
	/// </summary>
	private void EasyTouch_On_SwipeEnd(Gesture gesture)
	{
		// Set On Mouse Over Objects
        SetOnMouseOverObjects_NEW(gesture);
		
        // EVENT: D_EDITOR_Swipe END
        if ( this.Event_SwipeEnd != null )
            this.Event_SwipeEnd(ht3DMouseOver, ht2DMouseOver, gesture);
	}

	/// <summary>
	/// Continuous swipe frames do not refresh; they reuse the tables from SwipeStart unless another
	/// refreshing event came in between.
	/// </summary>
	private void EasyTouch_On_Swipe(Gesture gesture)
	{
        // EVENT: D_EDITOR_Swipe not start and not end (for continues swipe)
		if(this.Event_Swipe!=null)
			this.Event_Swipe(ht3DMouseOver,ht2DMouseOver,gesture);
	}
	
	/// <summary>
	/// Refreshes at gesture.startPosition, so the tables describe where the swipe began rather than
	/// where it was detected.
	/// </summary>
	public void EasyTouch_On_SwipeStart(Gesture gesture)
	{
		// Set On Mouse Over Objects
        SetOnMouseOverObjects_NEW(gesture,true);
		// EVENT: D_EDITOR_Swipe START
        if ( this.Event_SwipeStart != null )
            this.Event_SwipeStart(ht3DMouseOver, ht2DMouseOver, gesture);
	}
	
	private void EasyTouch_On_DragEnd(Gesture gesture)
	{

		// Set On Mouse Over Objects
        SetOnMouseOverObjects_NEW(gesture);
		
        // EVENT: D_EDITOR_Drag END
        if ( this.Event_DragEnd != null )
            this.Event_DragEnd(ht3DMouseOver, ht2DMouseOver, gesture);
		
	}

	/// <summary>
	/// Like Swipe, each drag frame raises Event_Drag with the tables built at DragStart, so no
	/// raycast runs per frame.
	/// </summary>
	private void EasyTouch_On_Drag(Gesture gesture)
	{
		
        
        // EVENT: D_EDITOR_Drag not start and not end (for continues drag)
		if(this.Event_Drag!=null)
			this.Event_Drag(ht3DMouseOver,ht2DMouseOver,gesture);
	}
	
	private void EasyTouch_On_DragStart(Gesture gesture)
	{
		
		
        // Set On Mouse Over Objects
        SetOnMouseOverObjects_NEW(gesture,true);
		
        // EVENT: D_EDITOR_Drag START
        if ( this.Event_DragStart != null )
            this.Event_DragStart(ht3DMouseOver, ht2DMouseOver, gesture);
	}
	
	private void EasyTouch_On_LongTapEnd(Gesture gesture)
	{
		// Set On Mouse Over Objects
        SetOnMouseOverObjects_NEW(gesture);
		
        // EVENT: LONG TAP END
        if ( this.Event_LongTapEnd != null )
            this.Event_LongTapEnd(ht3DMouseOver, ht2DMouseOver, gesture);
	}

	/// <summary>
	/// Unlike drag and swipe, every long-tap frame refreshes the tables at the current position.
	/// </summary>
	private void EasyTouch_On_LongTap(Gesture gesture)
	{
		// Set On Mouse Over Objects
        SetOnMouseOverObjects_NEW(gesture);
		
        // EVENT: LOG TAP (for continues long tap)
		if(this.Event_LongTap!=null)
			this.Event_LongTap(ht3DMouseOver,ht2DMouseOver,gesture);
	}
	
	private void EasyTouch_On_LongTapStart(Gesture gesture)
	{
		// Set On Mouse Over Objects
        SetOnMouseOverObjects_NEW(gesture);
		
        // EVENT: LONG TAP START
        if ( this.Event_LongTapStart != null )
            this.Event_LongTapStart(ht3DMouseOver, ht2DMouseOver, gesture);
	}
	
	/// <summary>
	/// Raises Event_SimpleTap with whatever tables the last refreshing event left.
	/// </summary>
	private void EasyTouch_On_SimpleTap(Gesture gesture)
	{
		// EVENT: LEFT MOUSE CLICK
		if(this.Event_SimpleTap!=null)
			this.Event_SimpleTap(ht3DMouseOver,ht2DMouseOver, gesture);
	}
	
	private void EasyTouch_On_TouchUp(Gesture gesture)
	{
		// Set On Mouse Over Objects
        SetOnMouseOverObjects_NEW(gesture);
		
        // EVENT: LEFT MOUSE UP
        if ( this.Event_TouchUp != null )
            this.Event_TouchUp(ht3DMouseOver, ht2DMouseOver, gesture);
	}

	/// <summary>
	/// Only single-finger touches raise Event_TouchDown, and no refresh happens first; touches with
	/// more fingers are dropped here.
	/// </summary>
	private void EasyTouch_On_TouchDown(Gesture gesture)
	{
		// 1 finger touching the screen
	  if (gesture.touchCount==1)
		{
			
        // EVENT: LEFT MOUSE DOWN
        if ( this.Event_TouchDown != null )
            this.Event_TouchDown(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}

	/// <summary>
	/// Events for EasyTouch
	/// </summary>
	private void EasyTouch_On_TouchStart(Gesture gesture){
		// 1 finger touching the screen
	  if (gesture.touchCount==1)
		{
			// Set On Mouse Over Objects
      SetOnMouseOverObjects_NEW(gesture);
			
			// EVENT: LEFT MOUSE DOWN
			if(this.Event_TouchStart!=null)
        this.Event_TouchStart(ht3DMouseOver, ht2DMouseOver, gesture);
		}
	}

	/// <summary>
	/// Fires when a user Zooms the camera from a touch gesture
	/// </summary>
	/// <param name="ve"></param>
	/// <param name="zoomType"></param>
	protected virtual void Pinch( float ve, eZoomType zoomType ) {
		// Every zoom goes through CameraManager.Pinch on mainCamera; a subclass can override this
		// to route it elsewhere.
		cameraScript.Pinch( ve, zoomType );
	}
	
    /// <summary>
    /// Getting Mouse over 2d and 3d Objects by camera
    /// </summary>
	protected virtual void SetOnMouseOverObjects_NEW(Gesture gesture,bool bUsePositionStart)
	{
		// bUsePositionStart selects gesture.startPosition instead of gesture.position; the start
		// handlers pass true so the hits match where the gesture began.
		Vector2 _posMouse = Vector2.zero;
		if(bUsePositionStart == false)
			_posMouse = gesture.position;
		else
			_posMouse = gesture.startPosition;
		
		//============================
        // 2D Camera - NGUI
        //============================
		if(nguiCamera2D==null){
        	// The tag search runs only while the field is null, so it happens once per camera
        	// until OnDestroy clears the field.
        	nguiCamera2D = (Camera) GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent(typeof(Camera));
			
		}
        Ray _ray2d = nguiCamera2D.ScreenPointToRay(_posMouse);
        // The 2D ray reaches 100000000 units and the 3D ray 1000. RaycastAll returns hits in no
        // set order, which is why the nearest-hit helpers compare distances.
        RaycastHit[] _hitInfo = Physics.RaycastAll(_ray2d, 100000000);
        ht2DMouseOver = new Hashtable();
		
        //============================
        // 3D Camera
        //============================    
        if ( mainCamera == null )
        {
				Debug.Log("...SEARCH MAIN CAMERA");
			    mainCamera = (Camera) GameObject.FindGameObjectWithTag("MainCamera").GetComponent(typeof(Camera));
		
        }
		
        Ray ray3d = mainCamera.ScreenPointToRay(_posMouse);
        RaycastHit[] hitInfoArray = Physics.RaycastAll(ray3d, 1000);
		
        ht3DMouseOver = new Hashtable();
	}
	
    /// <summary>
    /// Getting Mouse over 2d and 3d Objects by camera
    /// </summary>
	protected virtual void SetOnMouseOverObjects_NEW(Gesture gesture)
	{
		// Default form, used by most handlers: it samples the current touch position.
		SetOnMouseOverObjects_NEW(gesture,false);
	}
	
    /// <summary>
    /// Returns the first hit on the layer in array order, not the nearest. With no match it returns
    /// a default RaycastHit whose transform is null, so callers should test transform.
    /// </summary>
    protected RaycastHit GetRaycastHitByLayer(RaycastHit[] hitInfo, int layerNumber)
    {
        foreach (RaycastHit h in hitInfo)
        {
            if (h.transform != null)
            {
                if (h.transform.gameObject.layer == layerNumber)
                    return h;
            }
        }

        return new RaycastHit();
    }
	
  protected RaycastHit GetRaycastHitByLayerNearest ( RaycastHit[] hitInfos, int layerNumber )
  {
    // A starting bound of 10000 means hits at that distance or beyond never win. With layer hits
    // at 5 then 3, the 5 is taken first, then the 3 replaces it because 3 < 5.
    float rayCastLen = 10000f;
    RaycastHit hitFrom = new RaycastHit();
    foreach ( RaycastHit hit in hitInfos )
    {
		if ( hit.transform != null )
        {
			if ( hit.transform.gameObject.layer == layerNumber && hit.distance < rayCastLen)
			{
				hitFrom = hit;
				rayCastLen = hitFrom.distance;
			}
        }
    }
    return hitFrom;
  }
  
  /// <summary>
  /// The same nearest search, by tag, with a 100000 bound. When isNGUIObject is true every tag
  /// match is skipped, so the default RaycastHit is returned.
  /// </summary>
  protected RaycastHit GetRaycastHitByTagNearest ( RaycastHit[] hitInfos, string tag, bool isNGUIObject )
  {
    float rayCastLen = 100000f;
    RaycastHit hitFrom = new RaycastHit();
    foreach ( RaycastHit hit in hitInfos )
    {
		if ( hit.transform != null )
        {
          	if(hit.transform.gameObject.tag==tag)
			{
				if(isNGUIObject==true){
					continue;
				}
				else{
					if(hit.distance < rayCastLen)
					{
						hitFrom = hit;
						rayCastLen = hitFrom.distance;
					}
				}
			}

        }
    }
    return hitFrom;
  }
  
  /// <summary>
  /// Identity mapping: the input vector is returned as it is.
  /// </summary>
  protected Vector3 ConvertMouseCoordinates ( Vector3 mc ) {
    return mc;
  }
}
