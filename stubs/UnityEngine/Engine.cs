// Stand-in engine core (not Unity API): scene registry, script life cycle, player loop, coroutines, Invoke, Destroy, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Fixed, Coroutine }

		class InvokeEntry { public MonoBehaviour owner; public string name; public float due; public float rate; public bool done; }

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> s_destroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static bool s_building;
		internal static int s_frame;
		internal static string s_pendingLevel;
		internal static bool s_inFrame;

		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// ---------- registry ----------
		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static void MakeAsset(GameObject go)
		{
			go.m_isAsset = true;
			s_objects.Remove(go);
			foreach (Transform t in go.m_transform.m_children) MakeAsset(t.m_gameObject);
		}
		internal static List<GameObject> Scene() { return s_objects.Where(g => !g.m_destroyed).ToList(); }
		internal static List<Transform> Roots() { return s_objects.Where(g => !g.m_destroyed && g.m_transform.m_parent == null).Select(g => g.m_transform).ToList(); }

		internal static GameObject FindByName(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
				// With a path, a missing root becomes a new placeholder object instead of giving
				// null as in Unity; a leading "/" limits the root to objects without a parent.
				GameObject root = s_objects.FirstOrDefault(g => !g.m_destroyed && (g.m_transform.m_parent == null || !name.StartsWith("/")) && g.name == parts[0] && g.activeInHierarchy)
					?? new GameObject(parts[0]) { m_placeholder = true };
				return parts.Length > 1 ? root.m_transform.Find(parts[1]).gameObject : root;
			}
			foreach (GameObject g in s_objects) if (g.name == name && g.activeInHierarchy) return g;
			// A live component's own type name (or "_" and it) is a name its code gives its object at
			// run time, not a scene object: missing, it is missing, as in Unity. So is the name of a
			// class that makes its own object on first use (a static property of its own type, such as
			// ScoreManager.Window, which keeps what it makes across loads).
			Type own = FindType(name.TrimStart('_'));
			if (Live().Any(m => m.GetType().Name == name.TrimStart('_')) || own != null && own.GetProperties(BindingFlags.Static | BindingFlags.Public).Any(p => p.PropertyType == own)) return null;
			// Any other unknown name also gives a new placeholder object, where Unity's
			// GameObject.Find returns null.
			return new GameObject(name) { m_placeholder = true };
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool all = false)
		{
			foreach (GameObject g in Scene())
			{
				if (!all && !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) { yield return g; continue; }
				foreach (Component c in g.m_components.ToArray()) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static Dictionary<string, Type> s_types;
		internal static Type FindType(string name)
		{
			if (s_types == null)
			{
				s_types = new Dictionary<string, Type>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] ts;
					try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(t => t != null).ToArray(); }
					foreach (Type t in ts) if (typeof(Component).IsAssignableFrom(t) && !s_types.ContainsKey(t.Name)) s_types[t.Name] = t;
				}
			}
			Type r;
			return s_types.TryGetValue(name, out r) ? r : null;
		}

		internal static Component NewComponent(Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				throw new ArgumentException("AddComponent: '" + type + "' is not a concrete Component type");
			return (Component)Activator.CreateInstance(type, true);
		}

		// ---------- reflection calls ----------
		static MethodInfo[] Methods(Type type, string name)
		{
			var key = (type, name);
			MethodInfo[] r;
			if (s_methods.TryGetValue(key, out r)) return r;
			var list = new List<MethodInfo>();
			for (Type k = type; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(object); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(Members))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
			return s_methods[key] = list.ToArray();
		}

		internal static bool TryCall(object target, string name, object value, bool hasValue, out object result)
		{
			result = null;
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in Methods(target.GetType(), name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; continue; }
				Type pt = ps[0].ParameterType;
				bool fits = value == null ? !hasValue || !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value);
				if (one == null && fits) one = m;
			}
			MethodInfo best = hasValue ? one ?? zero : zero ?? one;
			if (best == null) return false;
			object[] args = null;
			if (best == one)
			{
				Type pt = one.GetParameters()[0].ParameterType;
				args = new[] { value == null && pt.IsValueType ? Activator.CreateInstance(pt) : value };
			}
			try { result = best.Invoke(target, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			return true;
		}

		internal static object CallMethod(object target, string name, object value, bool hasValue)
		{
			object r;
			TryCall(target, name, value, hasValue, out r);
			return r;
		}

		static void Call(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				if (m.GetParameters().Length != 0) continue;
				object r = null;
				try { r = m.Invoke(mb, null); }
				catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
				IEnumerator routine = r as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine, null);
				return;
			}
		}

		internal static void Report(Exception e)
		{
			// Besides logging it, as Unity does, each exception thrown from a script method or
			// coroutine step is also kept in EngineHost.Exceptions.
			EngineHost.Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static bool Send(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool found = false;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed || !(c is MonoBehaviour)) continue;
				object r;
				if (TryCall(c, methodName, value, hasValue, out r))
				{
					found = true;
					IEnumerator routine = r as IEnumerator;
					if (routine != null) StartCoroutine((MonoBehaviour)c, routine, methodName);
				}
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			return found;
		}

		// ---------- life cycle ----------
		internal static void Activate(GameObject go)
		{
			if (go.m_isAsset || s_building) return;
			foreach (Component c in go.m_components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (!c.m_destroyed) Awaken(c);
			}
			foreach (Transform t in go.m_transform.m_children.ToArray())
				if (t.m_gameObject.m_activeSelf && go.activeInHierarchy) Activate(t.m_gameObject);
		}

		internal static void Awaken(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null) return;
			MonoBehaviour mb = b as MonoBehaviour;
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				if (mb != null) Call(mb, "Awake");
			}
			if (b.m_enabled && !b.m_live && !b.m_destroyed && b.m_gameObject.activeInHierarchy) Enable(b);
		}

		internal static void Enable(Behaviour b)
		{
			b.m_live = true;
			if (b is MonoBehaviour) Call((MonoBehaviour)b, "OnEnable");
		}

		internal static void Disable(Behaviour b)
		{
			b.m_live = false;
			if (b is MonoBehaviour) Call((MonoBehaviour)b, "OnDisable");
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b == null || !b.m_live) continue;
				Disable(b);
				if (b is MonoBehaviour) StopCoroutines((MonoBehaviour)b, co => true);
			}
			foreach (Transform t in go.m_transform.m_children.ToArray())
				if (t.m_gameObject.m_activeSelf) Deactivate(t.m_gameObject);
		}

		// ---------- destroy ----------
		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroy.Add(new KeyValuePair<Object, float>(obj, t > 0 ? Time.time + t : float.NegativeInfinity));
		}

		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			if (o is GameObject)
			{
				GameObject go = (GameObject)o;
				if (go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				Transform p = go.m_transform.m_parent;
				if (p != null) p.m_children.Remove(go.m_transform);
			}
			else if (o is Transform) Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			else if (o is Component)
			{
				Component c = (Component)o;
				Behaviour b = c as Behaviour;
				if (b != null && b.m_live) Disable(b);
				DestroyComponent(c);
				if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
			}
			else o.m_destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) DestroyComponent(c);
			foreach (Transform t in go.m_transform.m_children.ToArray()) DestroyTree(t.m_gameObject);
			go.m_destroyed = true;
			s_objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, co => true);
				CancelInvoke(mb, null);
				if (mb.m_awoken) Call(mb, "OnDestroy");
			}
			c.m_destroyed = true;
		}

		// ---------- Instantiate ----------
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).m_gameObject : null);
			if (src == null) return original.CloneAsset();
			var map = new Dictionary<Object, Object>();
			GameObject clone;
			bool was = s_building;
			s_building = true;
			try
			{
				clone = CloneTree(src, parent, map);
				clone.name = src.name + "(Clone)";
				foreach (var pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				if (position.HasValue) clone.m_transform.position = position.Value;
				if (rotation.HasValue) clone.m_transform.rotation = rotation.Value;
			}
			finally { s_building = was; }
			if (clone.activeInHierarchy) Activate(clone);
			return original is Component ? map[original] : clone;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.m_activeSelf = src.m_activeSelf;
			go.m_placeholder = src.m_placeholder;
			go.tag = src.tag;
			go.layer = src.layer;
			go.isStatic = src.isStatic;
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			go.m_transform.localPosition = src.m_transform.localPosition;
			go.m_transform.localRotation = src.m_transform.localRotation;
			go.m_transform.localScale = src.m_transform.localScale;
			if (parent != null) { go.m_transform.m_parent = parent; parent.m_children.Add(go.m_transform); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component n = NewComponent(c.GetType());
				n.m_gameObject = go;
				go.m_components.Add(n);
				if (c is Behaviour) ((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
				map[c] = n;
			}
			foreach (Transform t in src.m_transform.m_children.ToArray()) CloneTree(t.m_gameObject, go.m_transform, map);
			return go;
		}

		// Copies what Unity serializes: public or [SerializeField] fields of the project's scripts, all fields of the stand-ins.
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			Assembly stubs = typeof(Engine).Assembly;
			for (Type k = from.GetType(); k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component); k = k.BaseType)
			{
				foreach (FieldInfo f in k.GetFields(Members))
				{
					if (f.IsLiteral) continue;
					bool copy = k.Assembly == stubs || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized);
					if (!copy) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			Object m;
			if (!ReferenceEquals(o, null)) return map.TryGetValue(o, out m) ? m : v;
			Array arr = v as Array;
			if (arr != null)
			{
				Array copy = (Array)arr.Clone();
				if (arr.Rank == 1 && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(v.GetType(), v);
				for (int i = 0; i < list.Count; i++) if (list[i] is Object || list[i] is EventDelegate) list[i] = Remap(list[i], map);
				return list;
			}
			// NGUI's delegates are serialized with the clone's own target, as Unity copies a prefab.
			if (v is EventDelegate) return ((EventDelegate)v).Remapped(o => (Object)Remap(o, map));
			return v;
		}

		// ---------- coroutines ----------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.m_destroyed || owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
			co.m_stack.Push(routine);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				if (co.m_stack.Count == 0)
				{
					co.m_done = true;
					foreach (Coroutine w in s_coroutines.ToArray())
						if (!w.m_done && w.m_wait == Wait.Coroutine && w.m_waitFor == co) Step(w);
					return;
				}
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { co.m_done = true; Report(e); return; }
				if (co.m_done) return;
				if (!more) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				co.m_frame = s_frame;
				co.m_wait = Wait.NextFrame;
				if (y is IEnumerator) { co.m_stack.Push((IEnumerator)y); continue; }
				if (y is Coroutine)
				{
					if (((Coroutine)y).m_done) continue;
					co.m_wait = Wait.Coroutine;
					co.m_waitFor = (Coroutine)y;
				}
				else if (y is WaitForSeconds)
				{
					co.m_wait = Wait.Seconds;
					co.m_until = Time.time + ((WaitForSeconds)y).m_seconds;
				}
				else if (y is WaitForEndOfFrame) co.m_wait = Wait.EndOfFrame;
				else if (y is WaitForFixedUpdate) co.m_wait = Wait.Fixed;
				return;
			}
		}

		static void RunCoroutines(Wait phase)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				MonoBehaviour o = co.m_owner;
				if (o.m_destroyed || o.m_gameObject == null || !o.m_gameObject.activeInHierarchy) { co.m_done = true; continue; }
				bool ready;
				switch (co.m_wait)
				{
					case Wait.NextFrame: ready = phase == Wait.NextFrame && co.m_frame < s_frame; break;
					case Wait.Seconds: ready = phase == Wait.NextFrame && co.m_frame < s_frame && Time.time >= co.m_until; break;
					case Wait.Coroutine: ready = phase == Wait.NextFrame && co.m_waitFor.m_done; break;
					case Wait.EndOfFrame: ready = phase == Wait.EndOfFrame; break;
					default: ready = phase == Wait.Fixed && co.m_frame < s_frame; break;
				}
				if (ready) Step(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in s_coroutines) if (co.m_owner == (object)owner && !co.m_done && which(co)) co.m_done = true;
		}

		// ---------- Invoke ----------
		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.time + Math.Max(0f, time), rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			foreach (InvokeEntry e in s_invokes) if (e.owner == (object)owner && (name == null || e.name == name)) e.done = true;
			s_invokes.RemoveAll(e => e.done);
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.done) continue;
				if (e.owner.m_destroyed) { e.done = true; continue; }
				if (Time.time < e.due) continue;
				if (e.rate > 0) e.due += e.rate; else e.done = true;
				object r;
				// Unlike Unity, which calls only a method without parameters, this call also finds
				// a one-parameter method and passes it null or its type's default.
				if (!TryCall(e.owner, e.name, null, false, out r))
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
			}
			s_invokes.RemoveAll(e => e.done);
		}

		// ---------- player loop ----------
		static List<MonoBehaviour> Live()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject g in s_objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.m_components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.m_live && !mb.m_destroyed) list.Add(mb);
				}
			}
			return list;
		}

		static void Each(string method, bool startedOnly)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.m_live && !mb.m_destroyed && (!startedOnly || mb.m_started)) Call(mb, method);
		}

		internal static void Frame()
		{
			s_inFrame = true;
			try
			{
				s_frame++;
				Time.Advance();
				Input.BeginFrame();
				if (s_pendingLevel != null) LoadPendingLevel();
				// Start runs in up to ten rounds, so scripts that appear during another script's
				// Start begin in the same frame; any still unstarted after ten rounds wait for the
				// next frame.
				for (int pass = 0; pass < 10; pass++)
				{
					var starting = Live().Where(m => !m.m_started).ToList();
					if (starting.Count == 0) break;
					foreach (MonoBehaviour mb in starting)
						if (!mb.m_started && mb.m_live && !mb.m_destroyed) { mb.m_started = true; Call(mb, "Start"); }
				}
				// FixedUpdate runs once a frame while time runs; Unity calls it zero or more times
				// a frame on its fixed timestep.
				if (Time.timeScale > 0)
				{
					Each("FixedUpdate", true);
					RunCoroutines(Wait.Fixed);
				}
				Each("Update", true);
				RunInvokes();
				RunCoroutines(Wait.NextFrame);
				Each("LateUpdate", true);
				GUI.Labels.Clear();
				// OnGUI gets one Repaint event a frame; Unity also calls it for Layout and for
				// each input event.
				Event.s_current = new Event { type = EventType.Repaint, mousePosition = new Vector2(Input.s_mouse.x, Screen.height - Input.s_mouse.y) };
				Each("OnGUI", true);
				Event.s_current = null;
				RunCoroutines(Wait.EndOfFrame);
				foreach (var d in s_destroy.ToArray())
					if (d.Value <= Time.time) { s_destroy.Remove(d); if (!d.Key.m_destroyed) DestroyNow(d.Key); }
				if (s_pendingLevel != null) LoadPendingLevel();
				Input.EndFrame();
			}
			finally { s_inFrame = false; }
		}

		static void LoadPendingLevel()
		{
			string name = s_pendingLevel;
			s_pendingLevel = null;
			foreach (GameObject g in Roots().Select(t => t.m_gameObject).ToList())
				if (!g.m_keepOnLoad && !g.m_destroyed) DestroyNow(g);
			s_destroy.RemoveAll(d => d.Key.m_destroyed);
			Application.s_loadedLevelName = name;
			// A name missing from EngineHost.SceneNames gives index -1, which OnLevelWasLoaded
			// then receives; Unity refuses to load a level that is not in the build.
			Application.s_loadedLevel = EngineHost.SceneNames.IndexOf(name);
			Time.s_levelLoadTime = Time.time;
			// A level with no builder leaves only the objects marked to be kept on load, with just
			// a warning.
			if (EngineHost.BuildScene != null) EngineHost.BuildScene(name);
			else Debug.LogWarning("No scene builder for level '" + name + "'");
			foreach (GameObject g in Scene().ToList())
				if (g.activeInHierarchy) Send(g, "OnLevelWasLoaded", Application.s_loadedLevel, true, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Reset()
		{
			foreach (GameObject g in Roots().Select(t => t.m_gameObject).ToList())
			{
				try { DestroyNow(g); } catch (Exception e) { Console.Out.WriteLine("Reset: " + e.Message); }
			}
			s_objects.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroy.Clear();
			s_pendingLevel = null;
			s_frame = 0;
		}
	}
}
