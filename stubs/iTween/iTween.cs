// Stand-in for the iTween animation plug-in: each call adds an iTween component to the target
// that, after "delay", moves the value over "time" seconds with the engine's frames and then
// sends its callbacks by message name (onstart, onupdate, oncomplete, each with its optional
// target and params). Keys are read without regard to case. A new tween of the same kind on the
// same object ends the one running there, without its callbacks.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear, spring,
		easeInSine, easeInCubic, easeInQuart, easeInCirc, easeInBack,
		easeOutQuad, easeOutCubic, easeOutQuart, easeOutQuint, easeOutExpo, easeOutCirc, easeOutBack, easeOutBounce, easeOutElastic,
		easeInOutQuad
	}

	public enum LoopType { none, pingPong }

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		// With an odd count the last key is dropped here; iTween's Hash logs an error and returns
		// null instead.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, "move", args); }

	// Puts the object at "position" now and moves it back to where it was.
	public static void MoveFrom(GameObject target, Hashtable args)
	{
		Hashtable a = Clean(args);
		bool local = Bool(a, "islocal");
		Vector3 here = local ? target.transform.localPosition : target.transform.position;
		Vector3 from = TargetPosition(a, here);
		if (local) target.transform.localPosition = from; else target.transform.position = from;
		a["position"] = here;
		a.Remove("x"); a.Remove("y"); a.Remove("z"); a.Remove("path");
		Launch(target, "move", a);
	}

	public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, "rotateto", args); }
	// "amount" counts whole turns on each axis.
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, "rotateby", args); }
	// "amount" is in degrees.
	public static void RotateAdd(GameObject target, Vector3 amount, float time) { RotateAdd(target, Hash("amount", amount, "time", time)); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, "rotateadd", args); }

	public static void PunchScale(GameObject target, Vector3 amount, float time) { Launch(target, "punchscale", Hash("amount", amount, "time", time)); }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, "shakeposition", Hash("amount", amount, "time", time)); }
	public static void ShakeRotation(GameObject target, Vector3 amount, float time) { Launch(target, "shakerotation", Hash("amount", amount, "time", time)); }

	// Sends "onupdate" each frame with the value between "from" and "to" (float, Vector3 or Color).
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, "value", args); }

	// Changes the colour of the object's light or renderer to "color".
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, "color", args); }

	// Ends every tween on the object, without callbacks.
	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.End();
	}

	string kind;
	Hashtable args;
	float time, delay, elapsed, factor, direction = 1f;
	EaseType ease;
	LoopType loop;
	bool started, stopped;
	Action<float> apply;

	static void Launch(GameObject target, string kind, Hashtable args)
	{
		if (target == null) return;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = Clean(args);
		t.time = Float(t.args, "time", 1f);
		t.delay = Float(t.args, "delay", 0f);
		t.ease = Ease(t.args["easetype"]);
		t.loop = t.args["looptype"] is LoopType ? (LoopType)t.args["looptype"] : LoopType.none;
	}

	void End()
	{
		stopped = true;
		enabled = false;
		Destroy(this);
	}

	void Update()
	{
		if (stopped) return;
		if (!started)
		{
			elapsed += Time.deltaTime;
			if (elapsed < delay) return;
			started = true;
			foreach (iTween other in GetComponents<iTween>())
				if (other != this && other.started && !other.stopped && other.kind == kind && kind != "value") other.End();
			apply = Prepare();
			Send("onstart", "onstarttarget", args["onstartparams"]);
			if (stopped) return;
		}
		factor += direction * (time > 0f ? Time.deltaTime / time : 1f);
		bool atEnd = direction > 0f ? factor >= 1f : factor <= 0f;
		factor = Mathf.Clamp01(factor);
		bool shaped = kind == "punchscale" || kind.StartsWith("shake");
		apply(shaped ? factor : Eased(ease, factor));
		if (stopped) return;
		if (!atEnd) return;
		// Here a ping-pong tween turns round with no callback and never ends; iTween sends
		// oncomplete at each turn.
		if (loop == LoopType.pingPong) { direction = -direction; return; }
		End();
		Send("oncomplete", "oncompletetarget", args["oncompleteparams"]);
	}

	void Send(string key, string targetKey, object param)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject receiver = args[targetKey] as GameObject ?? gameObject;
		if (receiver == null) return;
		if (param == null) receiver.SendMessage(method, SendMessageOptions.DontRequireReceiver);
		else receiver.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
	}

	// Reads the start values now (after the delay) and returns what sets the value for a factor.
	Action<float> Prepare()
	{
		Transform tr = transform;
		bool local = Bool(args, "islocal");
		Vector3 amount = args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero;
		switch (kind)
		{
			case "move":
			{
				Vector3 from = local ? tr.localPosition : tr.position;
				Action<Vector3> set = p => { if (local) tr.localPosition = p; else tr.position = p; };
				Vector3[] path = args["path"] as Vector3[];
				if (path != null && path.Length > 0)
				{
					List<Vector3> pts = new List<Vector3>();
					if (!args.ContainsKey("movetopath") || Bool(args, "movetopath")) pts.Add(from);
					pts.AddRange(path);
					// Moves along straight segments at even speed here; iTween moves along a
					// smooth curve through the path points.
					return f => set(AlongPath(pts, f));
				}
				Vector3 to = TargetPosition(args, from);
				return f => set(Vector3.LerpUnclamped(from, to, f));
			}
			case "rotateto":
			case "rotateby":
			case "rotateadd":
			{
				Vector3 from = local ? tr.localEulerAngles : tr.eulerAngles;
				Vector3 to;
				bool byAngle = kind == "rotateto";
				if (kind == "rotateby") to = from + amount * 360f;
				else if (kind == "rotateadd") to = from + amount;
				else to = args["rotation"] is Transform ? ((Transform)args["rotation"]).eulerAngles : Vec(args["rotation"], from);
				return f =>
				{
					Vector3 e = byAngle
						? new Vector3(Mathf.LerpAngle(from.x, to.x, f), Mathf.LerpAngle(from.y, to.y, f), Mathf.LerpAngle(from.z, to.z, f))
						: Vector3.LerpUnclamped(from, to, f);
					if (local) tr.localRotation = Quaternion.Euler(e); else tr.rotation = Quaternion.Euler(e);
				};
			}
			case "punchscale":
			{
				Vector3 baseScale = tr.localScale;
				return f => tr.localScale = baseScale + amount * (Mathf.Sin(f * Mathf.PI * 4f) * (1f - f));
			}
			case "shakeposition":
			{
				Vector3 basePos = local ? tr.localPosition : tr.position;
				return f =>
				{
					Vector3 p = basePos + Scale(RandomUnit(), amount) * (1f - f);
					if (local) tr.localPosition = p; else tr.position = p;
				};
			}
			case "shakerotation":
			{
				Vector3 baseRot = tr.localEulerAngles;
				return f => tr.localRotation = Quaternion.Euler(baseRot + Scale(RandomUnit(), amount) * (1f - f));
			}
			case "value":
			{
				object a = args["from"], b = args["to"];
				Func<float, object> value;
				// Only Color, Vector3 and numbers are handled here; iTween's ValueTo also tweens
				// Vector2 and Rect values.
				if (a is Color) value = f => Color.LerpUnclamped((Color)a, (Color)b, f);
				else if (a is Vector3) value = f => Vector3.LerpUnclamped((Vector3)a, (Vector3)b, f);
				else
				{
					float fa = Convert.ToSingle(a), fb = Convert.ToSingle(b);
					value = f => fa + (fb - fa) * f;
				}
				return f => Send("onupdate", "onupdatetarget", value(f));
			}
			case "color":
			{
				// Only this object's first light, or else its first renderer, is coloured here;
				// iTween's ColorTo by default colours the children as well.
				Light[] lights = GetComponents<Light>();
				Renderer[] rends = GetComponents<Renderer>();
				Light light = lights.Length > 0 ? lights[0] : null;
				Renderer rend = light == null && rends.Length > 0 ? rends[0] : null;
				Color from = light != null ? light.color : rend != null ? rend.material.color : Color.white;
				Color to = args["color"] is Color ? (Color)args["color"] : from;
				return f =>
				{
					Color c = Color.LerpUnclamped(from, to, f);
					if (light != null) light.color = c;
					else if (rend != null) rend.material.color = c;
				};
			}
		}
		return f => { };
	}

	static Vector3 RandomUnit() { return new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)); }
	static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

	static Vector3 AlongPath(List<Vector3> pts, float f)
	{
		if (pts.Count == 1) return pts[0];
		float total = 0f;
		for (int i = 1; i < pts.Count; i++) total += Vector3.Distance(pts[i - 1], pts[i]);
		float d = Mathf.Clamp01(f) * total;
		for (int i = 1; i < pts.Count; i++)
		{
			float seg = Vector3.Distance(pts[i - 1], pts[i]);
			if (d <= seg && seg > 0f) return Vector3.Lerp(pts[i - 1], pts[i], d / seg);
			d -= seg;
		}
		return pts[pts.Count - 1];
	}

	// "position" (a Vector3 or Transform), else the current position with "x", "y", "z" replaced.
	static Vector3 TargetPosition(Hashtable a, Vector3 current)
	{
		object p = a["position"];
		if (p is Transform) return ((Transform)p).position;
		if (p is Vector3) return (Vector3)p;
		Vector3 v = current;
		if (a.ContainsKey("x")) v.x = Float(a, "x", v.x);
		if (a.ContainsKey("y")) v.y = Float(a, "y", v.y);
		if (a.ContainsKey("z")) v.z = Float(a, "z", v.z);
		return v;
	}

	static Hashtable Clean(Hashtable args)
	{
		Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		if (args != null) foreach (DictionaryEntry e in args) h[e.Key.ToString()] = e.Value;
		return h;
	}

	static float Float(Hashtable a, string key, float def) { return a[key] == null ? def : Convert.ToSingle(a[key]); }
	static bool Bool(Hashtable a, string key) { return a[key] is bool && (bool)a[key]; }
	static Vector3 Vec(object o, Vector3 def) { return o is Vector3 ? (Vector3)o : def; }

	static EaseType Ease(object o)
	{
		if (o is EaseType) return (EaseType)o;
		EaseType e;
		if (o is string && Enum.TryParse((string)o, true, out e)) return e;
		return EaseType.easeOutExpo;
	}

	static float Eased(EaseType e, float t)
	{
		if (t <= 0f) return 0f;
		if (t >= 1f) return 1f;
		switch (e)
		{
			case EaseType.linear: return t;
			case EaseType.spring: return 1f - Mathf.Cos(t * Mathf.PI * 4.5f) * Mathf.Exp(-6f * t);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeInBack: return t * t * (2.70158f * t - 1.70158f);
			case EaseType.easeOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.easeOutCubic: return 1f - Eased(EaseType.easeInCubic, 1f - t);
			case EaseType.easeOutQuart: return 1f - Eased(EaseType.easeInQuart, 1f - t);
			case EaseType.easeOutQuint: return 1f - Mathf.Pow(1f - t, 5f);
			case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutCirc: return 1f - Eased(EaseType.easeInCirc, 1f - t);
			case EaseType.easeOutBack: return 1f - Eased(EaseType.easeInBack, 1f - t);
			case EaseType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			case EaseType.easeOutElastic: return 1f + Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		}
		return t;
	}
}
