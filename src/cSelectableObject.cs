/*
 * Base for objects that can be picked and dragged. Each gets a fresh GUID on Awake and reports 2D
 * for 2D card and deck layout types, 3D otherwise. Selection and dragging are allowed unless a
 * subclass overrides them.
 */
using UnityEngine;

public abstract class cSelectableObject : MonoBehaviour {
	
	// *** PROPERTIES
	[HideInInspector] public string GUID;
	[HideInInspector] public eSelectableObjectType SelectableObjectType;
	[HideInInspector] public eSelectableObjectType2D3D SelectableObjectType2D3D {
		get{ return (SelectableObjectType==eSelectableObjectType.Card2D || SelectableObjectType==eSelectableObjectType.DeckLayout2D) ? eSelectableObjectType2D3D.obj2D : eSelectableObjectType2D3D.obj3D; }
	}
	[HideInInspector] public bool isDragging;
	
	// *** NETWORK
	public virtual void Awake() {
		GUID = System.Guid.NewGuid().ToString();
	}
	
	public virtual void Start () {
		useGUILayout = false;
	}
	
	// Logics for selection / dragging
	public virtual bool isSelectable() {
		return true;
	}
	
	public virtual bool isDraggable() {
		return true;
	}
	
}
