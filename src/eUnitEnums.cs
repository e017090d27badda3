/*
 * Declares four unit enums; eUnitMovementStatus names int, which is already the default underlying
 * type.
 */
using UnityEngine;

public enum eUnitMovementStatus :int
{
	CanMove,
	Moved,
	InCombat
}

public enum eUnitSide {
	Front,
	Back
}

public enum eUnitStatus {
	Standing,Grounded,Tied,Espelled
}

public enum eUnitType {
	Forward,
	Back,
	Wing,
	Fullback,
}
