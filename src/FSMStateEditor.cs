/*
 * Defines a base type whose lifecycle and touch-event hooks are all virtual with empty bodies, so
 * a subclass overrides only the ones it handles and calls to the rest do nothing.
 */
using UnityEngine;
using System.Collections;

public class FSMStateEditor {
	
	#region Event interface
	public FSMStateEditor() {
		// do only things that don't require other referenced object to be initialized
		// for those initialization use OnEnter
	}
	public virtual void OnEnter() { }
	/// <summary>
	/// This overload does not call the parameterless OnEnter, so a subclass that needs both must
	/// override each.
	/// </summary>
	public virtual void OnEnter(object userData) { }
	public virtual void Reason() { }
	public virtual void OnUpdate() { }
	public virtual void OnFixedUpdate() { }
	public virtual void OnLateUpdate() { }
	public virtual void OnExit() { }
	/// <summary>
	/// The base versions of these gesture handlers ignore both tables and the gesture.
	/// </summary>
	public virtual void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void OnEnterFromPop(FSMStateEditor state_pushed) { }
	#endregion
}
