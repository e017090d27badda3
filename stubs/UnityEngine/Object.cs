// Stand-in for UnityEngine.Object: names, Unity's "destroyed equals null", Destroy, Instantiate, Find of objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public partial class Object
	{
		static int s_nextId;
		int m_id = ++s_nextId;
		string m_name;
		internal bool m_destroyed;

		public virtual string name { get { return m_name ?? ""; } set { m_name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o)
		{
			if (o == null) return IsNull(this);
			return ReferenceEquals(this, o);
		}
		public override int GetHashCode() { return m_id; }
		internal Object CloneAsset()
		{
			var o = (Object)MemberwiseClone();
			o.m_id = ++s_nextId;
			o.m_name = name + "(Clone)";
			return o;
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored here. Unity refuses to destroy an asset unless it is
		/// true and logs an error.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			// This marks the root of whatever object is given. Unity only accepts a root
			// GameObject or a component on one, and warns otherwise.
			if (go != null) go.transform.root.gameObject.m_keepOnLoad = true;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position, rotation, null); }

		public static Object FindObjectOfType(Type type) { return Engine.FindObjects(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects(typeof(T)).Cast<T>().ToArray(); }
	}
}
