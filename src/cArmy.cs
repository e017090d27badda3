/*
 * Holds one side's game units and answers lookups over them: by underlying Unit, by map square, by
 * scenario ID and by distance from the map center. Every query walks the Units list in insertion
 * order and returns the first match, so when two entries qualify the one added earlier wins. A
 * unit counts as active only while isInPlay is true, and the center and leader queries skip
 * anything out of play.
 */
using System.Collections;
using UnityEngine;

public class cArmy {
	
	public PlayerSide NATION;
	public int INDEX;
	public int BaseDirection;
	
	public ArrayList Units=new ArrayList();
    private Hashtable htZOCAreas = new Hashtable();
	
    public cArmy EnemyArmy;
    
    public Vector3 V3_ORIENTATION=Vector3.zero;
    
    
	public cArmy(PlayerSide n, int idx, int dir) {
		NATION=n;
		INDEX=idx;
		
		BaseDirection=dir;
		
	}
    
    
    public int numberOfActiveUnits {
        get {
            int num=0;
        	foreach (cGameUnit gu in Units) {
        		if (gu.isInPlay)
                    num++;
        	}
            return num;
        }
    }
    public cGameUnit GetUnitNearestToMapCenter() {
        
        Vector3 mapCenter=Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWholeMapCenter();
        
        // This start value acts as a cap: a unit 9999 or more from the center is never chosen, and
        // with no qualifying unit the method returns null. The strict less-than keeps the first of
        // several equally distant units.
        float minDist=9999f;
        cGameUnit retUnit=null;
        
        foreach (cGameUnit gu in Units) {
        	if (gu.isInPlay && !gu.unit.CurrentSide.IsWreck) {
                float val=Vector3.Distance(gu.DraggableObject.transform.position,mapCenter);
                if (val<minDist) {
                	minDist=val;
                    retUnit=gu;
                }
                    
            }
        }
    
        return retUnit;
    }
    
    
    public cGameUnit GetFirstLeader() {
        
        // The first pass prefers an in-play unit flagged as AI leader. The second pass falls back
        // to the first in-play unit of any kind, so null comes back only when nothing is in play.
        foreach (cGameUnit gu in Units) {
            if (gu.unit.AIIsLeader && gu.isInPlay)
                return gu;
        }
        
        foreach (cGameUnit gu in Units) {
            if (gu.isInPlay)
                return gu;
        }
        
        return null;
    }
        
    public void DeactivateAllUnits() {
    	foreach (cGameUnit gu in Units) {
    		gu.DeactivateUnit();
    	}
    }
    public cGameUnit GetUnitByUnit(Unit _u) {
        foreach (cGameUnit gu in Units) {
        	if (gu.unit==_u)
        	    return gu;
        }
        return null;
    }    
    public cGameUnit GetUnitByArea(MapSquare ms) {
        foreach (cGameUnit gu in Units) {
        	// Squares are matched by the string form of their positions rather than by reference,
        	// so a different MapSquare instance at the same position still matches.
        	if (gu.CurrentArea!=null && gu.CurrentArea.Position.ToString()==ms.Position.ToString()) {
        		return gu;
        	}
        }
        
        Settings.DebugLog("-----> NOT FOUND UNIT IN AREA "+ms.Position.ToString());
        return null;
    }
    public cGameUnit GetUnitByArea_AlsoRearOfTanks(MapSquare ms) {
        foreach (cGameUnit gu in Units) {
            if (gu.CurrentArea!=null && gu.CurrentArea.Position.ToString()==ms.Position.ToString()) {
                return gu;
            }
            // A unit is also returned when its Rear square matches; each unit's own area is tested
            // before its rear.
            if (gu.unit.Rear!=null && gu.unit.Rear.Position.ToString()==ms.Position.ToString()) {
                return gu;
            }
        }
        Settings.DebugLog("-----> NOT FOUND UNIT IN AREA "+ms.Position.ToString());        
        return null;
    }
    
    public bool isAreaInZOCAreas(cMapArea area) {
        return htZOCAreas.ContainsKey(area.keyGlobal);
    }
    
    public cGameUnit GetUnitByID(int ID) {
    	foreach (cGameUnit u in Units) {
    		if (u.SCENARIO_ID==ID) {
    			return u;
    		}
    	}
    	return null;
    }
    
}
