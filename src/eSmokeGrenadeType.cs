/*
 * Two smoke grenade sizes: Big is 0 and the default, Small is 1.
 */
using UnityEngine;

public enum eSmokeGrenadeType {
	Big,Small
}
