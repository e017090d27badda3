/*
 * Registers its GameObject with the InputController on its parent while enabled, and maps arrow,
 * Return, Space and Tab keys from NGUI OnKey events to the controller's navigation calls.
 */
using UnityEngine;

/// <summary>
/// Attach this script to every input child that you want to have controlled by the input controller.
/// </summary>

public class InputChild : MonoBehaviour
{
	public int Col;
	public int Row;
	public int TabIndex;
	private InputController controller;
	
	public void Awake () {
		// The controller must be on the direct parent; OnEnable and OnDisable rely on it.
		controller = transform.parent.GetComponent<InputController>();
	}

	void OnEnable () { controller.Add(this); }
	void OnDisable ()
	{
		controller.Remove(this);
		// Drops the NGUI selection so a disabled child does not keep keyboard focus.
		if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
	}

	void OnClick () { if (enabled) UICamera.selectedObject = gameObject; }

	void OnKey (KeyCode key)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			switch (key)
			{
			case KeyCode.LeftArrow:		controller.GoLeft(this);	break;
			case KeyCode.RightArrow:	controller.GoRight(this);	break;
			case KeyCode.UpArrow:		controller.GoUp(this);		break;
			case KeyCode.DownArrow:		controller.GoDown(this);	break;
			case KeyCode.Return:
			case KeyCode.Space:			controller.GoInvoke(this);	break;
			case KeyCode.Tab:
				// Shift with Tab moves backwards.
				if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) controller.GoBack(this);
				else controller.GoNext(this);
				break;
			}
		}
	}
}
