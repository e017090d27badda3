// Stand-in for NGUI's EventDelegate: a callback stored either as a delegate or as a target
// component plus the name of a method, run by Execute; the method's arguments, if any, are the
// parameters' values (a field or property of an object, as the scene file binds them).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	public class Parameter
	{
		public UnityEngine.Object obj;
		public string field;

		public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }

		public object value
		{
			get
			{
				FieldInfo f = obj.GetType().GetField(this.field);
				return f != null ? f.GetValue(obj) : obj.GetType().GetProperty(this.field).GetValue(obj, null);
			}
		}
	}

	public Parameter[] parameters = new Parameter[0];

	readonly MonoBehaviour target;
	readonly string methodName;
	readonly Callback callback;

	public EventDelegate(Callback call) { callback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	// Not NGUI API: the copy a cloned prefab gets, its target and parameter objects mapped to the clone's.
	internal EventDelegate Remapped(Func<UnityEngine.Object, UnityEngine.Object> map)
	{
		if (callback != null) return this;
		return new EventDelegate((MonoBehaviour)map(target), methodName) { parameters = Array.ConvertAll(parameters, p => new Parameter(map(p.obj), p.field)) };
	}

	public bool Execute()
	{
		if (callback != null) { callback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == methodName && x.GetParameters().Length == parameters.Length);
			if (m == null) continue;
			try { m.Invoke(target, Array.ConvertAll(parameters, p => p.value)); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			return true;
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
		return false;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null) del.Execute();
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback call)
	{
		EventDelegate del = new EventDelegate(call);
		list.Clear();
		list.Add(del);
		return del;
	}
}
