// Not EasyTouch API: the host's way to touch the screen (commands tap and drag). Each call plays
// one whole one-finger gesture, raising the events EasyTouch raises for it in order. As EasyTouch
// does on a desktop, the gesture is the mouse: the pointer moves with the finger and the left
// button is held while it is down. The gesture runs the engine's frames while the finger is
// down (one for a tap, eleven for a drag); the button is let go at the next frame.
using UnityEngine;

public static class TouchDriver
{
	const int dragSteps = 10;
	const float doubleTapTime = 0.3f;
	static Vector2 lastTap;
	static float lastTapTime = float.NegativeInfinity;

	// The engine's clock starts again with each game, so a tap of an earlier one is forgotten.
	internal static void Reset() { lastTapTime = float.NegativeInfinity; }

	// Taps the screen point where the active object of that name is seen.
	public static void Tap(string objectName)
	{
		GameObject go = null;
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
			if (t.name == objectName && t.gameObject.activeInHierarchy) { go = t.gameObject; break; }
		if (go == null) { Debug.LogWarning("tap: no active object named " + objectName); return; }
		Vector2 p = ScreenPointOf(go);
		Tap(p.x, p.y);
	}

	// TouchStart and TouchDown, one frame held, then TouchUp and SimpleTap, at one point; a second
	// tap on that point within the double-tap time then raises DoubleTap too.
	public static void Tap(float x, float y)
	{
		Vector2 p = new Vector2(x, y);
		float since = Time.realtimeSinceStartup - lastTapTime;
		Press(p);
		EasyTouch.Raise(EasyTouch.Kind.TouchStart, Make(p, p, Vector2.zero, 0f));
		EasyTouch.Raise(EasyTouch.Kind.TouchDown, Make(p, p, Vector2.zero, 0f));
		EngineHost.RunFrames(1);
		EasyTouch.Raise(EasyTouch.Kind.TouchUp, Make(p, p, Vector2.zero, EngineHost.FrameTime));
		EasyTouch.Raise(EasyTouch.Kind.SimpleTap, Make(p, p, Vector2.zero, EngineHost.FrameTime));
		bool twice = p == lastTap && since >= 0f && since <= doubleTapTime;
		if (twice) EasyTouch.Raise(EasyTouch.Kind.DoubleTap, Make(p, p, Vector2.zero, EngineHost.FrameTime));
		lastTap = p;
		lastTapTime = twice ? float.NegativeInfinity : Time.realtimeSinceStartup;
	}

	// A press at (x1,y1) held one frame, moved to (x2,y2) in even steps a frame apart, and
	// released there. As in EasyTouch it is a drag when the scene's EasyTouch auto-selects and the
	// press is on an object (a ray from the main camera, or from another camera such as the UI's,
	// hits a collider), otherwise a swipe.
	public static void Drag(float x1, float y1, float x2, float y2)
	{
		Vector2 a = new Vector2(x1, y1), b = new Vector2(x2, y2);
		RaycastHit hit;
		bool onObject = EasyTouch.instance != null && EasyTouch.instance.autoSelect && (Physics.Raycast(Camera.main.ScreenPointToRay(a), out hit) || System.Array.Exists(Camera.allCameras, c => Physics.Raycast(c.ScreenPointToRay(a), out hit)));
		EasyTouch.Kind start = onObject ? EasyTouch.Kind.DragStart : EasyTouch.Kind.SwipeStart;
		EasyTouch.Kind move = onObject ? EasyTouch.Kind.Drag : EasyTouch.Kind.Swipe;
		EasyTouch.Kind end = onObject ? EasyTouch.Kind.DragEnd : EasyTouch.Kind.SwipeEnd;

		float t = 0f;
		Press(a);
		EasyTouch.Raise(EasyTouch.Kind.TouchStart, Make(a, a, Vector2.zero, t));
		EasyTouch.Raise(EasyTouch.Kind.TouchDown, Make(a, a, Vector2.zero, t));
		EngineHost.RunFrames(1);
		t += EngineHost.FrameTime;
		Press(a);
		EasyTouch.Raise(EasyTouch.Kind.TouchDown, Make(a, a, Vector2.zero, t));
		EasyTouch.Raise(start, Make(a, a, Vector2.zero, t));
		Vector2 prev = a;
		for (int i = 1; i <= dragSteps && !EngineHost.QuitRequested; i++)
		{
			EngineHost.RunFrames(1);
			t += EngineHost.FrameTime;
			Vector2 p = Vector2.Lerp(a, b, (float)i / dragSteps);
			Press(p);
			EasyTouch.Raise(EasyTouch.Kind.TouchDown, Make(a, p, p - prev, t));
			Gesture g = Make(a, p, p - prev, t);
			g.swipe = Direction(p - a);
			EasyTouch.Raise(move, g);
			prev = p;
		}
		EngineHost.RunFrames(1);
		EasyTouch.Raise(EasyTouch.Kind.TouchUp, Make(a, b, Vector2.zero, t));
		Gesture last = Make(a, b, Vector2.zero, t);
		last.swipe = Direction(b - a);
		EasyTouch.Raise(end, last);
	}

	// The pointer goes to the point with the left button held for the next frame.
	static void Press(Vector2 p)
	{
		EngineHost.MousePosition = new Vector3(p.x, p.y, 0f);
		EngineHost.PressMouse(0);
	}

	static Gesture Make(Vector2 start, Vector2 pos, Vector2 delta, float actionTime)
	{
		Gesture g = new Gesture();
		g.startPosition = start;
		g.position = pos;
		g.deltaPosition = delta;
		g.actionTime = actionTime;
		g.deltaTime = EngineHost.FrameTime;
		return g;
	}

	static EasyTouch.SwipeType Direction(Vector2 d)
	{
		if (d == Vector2.zero) return EasyTouch.SwipeType.None;
		if (Mathf.Abs(d.x) >= Mathf.Abs(d.y)) return d.x > 0 ? EasyTouch.SwipeType.Right : EasyTouch.SwipeType.Left;
		return d.y > 0 ? EasyTouch.SwipeType.Up : EasyTouch.SwipeType.Down;
	}

	// The object's position on the screen of the first camera whose ray there hits the object
	// (or one of its children), else of the main camera.
	static Vector2 ScreenPointOf(GameObject go)
	{
		foreach (Camera cam in Camera.allCameras)
		{
			Vector3 sp = cam.WorldToScreenPoint(go.transform.position);
			foreach (RaycastHit hit in Physics.RaycastAll(cam.ScreenPointToRay(sp)))
				if (hit.transform != null && hit.transform.IsChildOf(go.transform)) return sp;
		}
		return Camera.main.WorldToScreenPoint(go.transform.position);
	}
}
