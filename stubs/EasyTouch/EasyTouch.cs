// Stand-in for the EasyTouch plug-in: the static gesture events the game subscribes to, and the
// Gesture each one passes. Here the events are raised by TouchDriver (the host's taps and drags).
// The scene's EasyTouch object carries the plug-in's settings; a scene without one has the defaults.
using UnityEngine;

public class EasyTouch : MonoBehaviour
{
	// Auto-select: a press on an object picks it, and a one-finger move from it is a drag; when off
	// (the default) every one-finger move is a swipe.
	public bool autoSelect;

	internal static EasyTouch instance;

	void Awake() { instance = this; }

	public enum SwipeType { None, Left, Right, Up, Down }

	public delegate void GestureHandler(Gesture gesture);

	public static event GestureHandler On_TouchStart;
	public static event GestureHandler On_TouchDown;
	public static event GestureHandler On_TouchUp;
	public static event GestureHandler On_SimpleTap;
	public static event GestureHandler On_DoubleTap;
	public static event GestureHandler On_LongTapStart;
	public static event GestureHandler On_LongTap;
	public static event GestureHandler On_LongTapEnd;
	public static event GestureHandler On_DragStart;
	public static event GestureHandler On_Drag;
	public static event GestureHandler On_DragEnd;
	public static event GestureHandler On_SwipeStart;
	public static event GestureHandler On_Swipe;
	public static event GestureHandler On_SwipeEnd;
	public static event GestureHandler On_PinchIn;
	public static event GestureHandler On_PinchOut;
	public static event GestureHandler On_PinchEnd;
	public static event GestureHandler On_Cancel2Fingers;
	public static event GestureHandler On_SwipeStart2Fingers;
	public static event GestureHandler On_Swipe2Fingers;
	public static event GestureHandler On_SwipeEnd2Fingers;

	internal enum Kind { TouchStart, TouchDown, TouchUp, SimpleTap, DoubleTap, DragStart, Drag, DragEnd, SwipeStart, Swipe, SwipeEnd }

	internal static void Raise(Kind kind, Gesture g)
	{
		GestureHandler h = null;
		switch (kind)
		{
			case Kind.TouchStart: h = On_TouchStart; break;
			case Kind.TouchDown: h = On_TouchDown; break;
			case Kind.TouchUp: h = On_TouchUp; break;
			case Kind.SimpleTap: h = On_SimpleTap; break;
			case Kind.DoubleTap: h = On_DoubleTap; break;
			case Kind.DragStart: h = On_DragStart; break;
			case Kind.Drag: h = On_Drag; break;
			case Kind.DragEnd: h = On_DragEnd; break;
			case Kind.SwipeStart: h = On_SwipeStart; break;
			case Kind.Swipe: h = On_Swipe; break;
			case Kind.SwipeEnd: h = On_SwipeEnd; break;
		}
		if (h != null) h(g);
	}
}

public class Gesture
{
	public int touchCount = 1;
	public Vector2 startPosition;
	public Vector2 position;
	public Vector2 deltaPosition;
	public float actionTime;
	public float deltaTime;
	public EasyTouch.SwipeType swipe;
	public float deltaPinch;
}
