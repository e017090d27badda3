// Stand-in for NGUI's EventDelegate: a callback stored either as a delegate or as a target
// component plus the name of a parameterless method, run by Execute.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	readonly MonoBehaviour target;
	readonly string methodName;
	readonly Callback callback;

	public EventDelegate(Callback call) { callback = call; }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool Execute()
	{
		if (callback != null) { callback(); return true; }
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m == null) continue;
			try { m.Invoke(target, null); }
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
