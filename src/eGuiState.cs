/*
 * Two interface states; UnitSelection is 0 and the default value.
 */
using UnityEngine;

public enum eGuiState
{
	UnitSelection,
	UnitMoving
}
