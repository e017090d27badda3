using UnityEngine;

/// <summary>
/// EnemyNormal is 0 and is the default. Deactivate is 6.
/// </summary>
public enum eOrderAppearance {
	EnemyNormal,
	EnemyActivated, //aka Side effect
	FriendActive,
	FriendNormal,
	Activated,
	Supply,
	Deactivate
}
