/*
 * Fourteen weapon kinds; the //place comment does not affect numbering, so SmokeGrenade is 13.
 */
using UnityEngine;

public enum eWeaponType {
	Rifles,
	
	MachineGunInf,
	MachineGunLV,
	Cannon,
	Howitzer,
	Bazooka,
	Panzerschreck,
	Mortar,
	
	Grenade,
	Panzerfaust,
	RifleGrenade,
	StickyBomb,
	
	SniperRifle,
	
	//place
	SmokeGrenade,
}
