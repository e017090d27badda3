/*
 * Base for editor-placeable items: empty virtual hooks for selection, deletion, drag, drop,
 * rotation and sizing, plus a name stored through SetName.
 */
using UnityEngine;

public class PositionableItem : MonoBehaviour {
	
	[System.NonSerialized]
	public string itemName;
	
	// Use this for initialization
	void Start () {
	
	}
	
	public virtual void OnSelected(){
	}
	
	public virtual void OnDelete(){
	}
	
	public virtual void OnDrag(){
	}
	
	public virtual void OnDrop(){
	}
	
	public virtual void OnRotate(){
	}
	
	
	public virtual void SetName(string n)
	{
		itemName= n;
	}
	
	public virtual void SetSize(Vector2 s)
	{
	}
	
}
