/*
 * Holds one roster entry's stats as read from the army XML, and parses the three-character attack
 * strings into per-target values.
 */
using System;
using UnityEngine;

public class cArmyUnitInfo {
	
	public string NAME;
	public string ARMYPACK;
	public UnitType UNIT_TYPE;
    public eArmyUnitSubType UNIT_SUBTYPE;
	public int HITS;
	public int MOVE;
	public int MOVE_VERSO;
	public cUnitAttackInfo ATT;
	public cUnitAttackInfo ATT_VERSO;
	public string TEX_NAME;
    
	public Vector2 DIMENSIONS=Vector2.zero;
	
	public cArmyUnitInfo() {
		
	}
}

public class cUnitAttackInfo {
	public int VS_INF;
	public int VS_LVE;
	public int VS_HVE;
	
	/// <summary>
	/// Each of the first three characters is a digit or X, in either case, and X maps to -1; for
	/// example "3x1" gives VS_INF 3, VS_LVE -1 and VS_HVE 1.
	/// </summary>
	public cUnitAttackInfo(string val) {
		val=val.ToUpper();
		if (val.Substring(0,1)=="X")
		    VS_INF=-1;
		else
		    VS_INF=Convert.ToInt32(val.Substring(0,1));
		if (val.Substring(1,1)=="X")
		    VS_LVE=-1;
		else
		    VS_LVE=Convert.ToInt32(val.Substring(1,1));
		if (val.Substring(2,1)=="X")
		    VS_HVE=-1;
		else
	    	VS_HVE=Convert.ToInt32(val.Substring(2,1));
	}
}
