// Stand-in for UnityEngine.GameObject: name, tag, layer, active state, components, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed partial class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		internal bool m_activeSelf = true;
		internal bool m_isAsset;        // a loaded prefab: not in the scene, never updated
		internal bool m_keepOnLoad;     // DontDestroyOnLoad
		internal bool m_placeholder;    // made on demand for something a scene would have supplied

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_isAsset = asset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!asset) Engine.Register(this);
		}
		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_transform; } }
		/// <summary>
		/// Any string is accepted as a tag in this stub, whereas Unity throws when the tag is not
		/// defined in its tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || m_isAsset || !m_activeSelf) return false;
				Transform p = m_transform.m_parent;
				return p == null || p.m_gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (value == m_activeSelf) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now) { if (now) Engine.Activate(this); else Engine.Deactivate(this); }
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return m_transform;
			Component c = Engine.NewComponent(type);
			c.m_gameObject = this;
			m_components.Add(c);
			if (activeInHierarchy && !Engine.s_building) Engine.Awaken(c);
			return c;
		}
		public Component AddComponent(string className)
		{
			Type t = Engine.FindType(className);
			return t == null ? null : AddComponent(t);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			// On a placeholder, a concrete component type that is not found is added and returned,
			// so callers get a component rather than null; Unity's GetComponent returns null when
			// the object has no such component.
			if (m_placeholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface) return AddComponent(type);
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && c.GetType().Name == type) return c;
			Type t = m_placeholder ? Engine.FindType(type) : null;
			return t != null ? GetComponent(t) : null;
		}
		public Component[] GetComponents(Type type)
		{
			// A placeholder with no matching component first gets one added (for a concrete type),
			// so the array is not empty; Unity returns an empty array here.
			if (m_placeholder && !m_components.Any(c => !c.m_destroyed && type.IsInstanceOfType(c))) GetComponent(type);
			return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component c = FindInChildren(type, includeInactive);
			if (c == null && m_placeholder) c = GetComponent(type);
			return c;
		}
		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			foreach (Transform t in m_transform.m_children)
			{
				Component c = t.m_gameObject.FindInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy && !m_isAsset) return;
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform t in m_transform.m_children) t.m_gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public void SendMessage(string methodName) { Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Engine.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value, true, options); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = Broadcast(methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!activeInHierarchy) return false;
			bool any = Engine.Send(this, methodName, parameter, parameter != null, SendMessageOptions.DontRequireReceiver);
			foreach (Transform t in m_transform.m_children.ToList()) any |= t.m_gameObject.Broadcast(methodName, parameter);
			return any;
		}

		public static GameObject Find(string name) { return Engine.FindByName(name); }
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject go = Engine.Scene().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
			if (go == null)
			{
				// When no active object carries the tag, this stub makes and returns a placeholder
				// named after the tag; Unity returns null instead.
				go = new GameObject(tag) { m_placeholder = true, tag = tag };
			}
			return go;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
