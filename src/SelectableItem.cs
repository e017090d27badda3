/*
 * Base component with empty, overridable selection, deselection and turn hooks.
 */
using UnityEngine;

public class SelectableItem : MonoBehaviour {


	public virtual void OnSelected()
	{

	}


	public virtual void OnUnSelected()
	{

	}


	public virtual void OnTurn(bool b)
	{

	}
}
