/*
 * Shows a map item as a scene object over its square, and hides it whenever the item has no
 * square. AssignUnit parents the item to a carrying unit so it follows that unit, or frees it when
 * passed null. It then places the item again and plays a lift-and-shake animation.
 */
using UnityEngine;

public class cGameItem : cSelectableObject {
	
	public Item item;
	
	public cGameUnit gameUnit;
    
    public bool isInPlay {
        get {
            if (item.Square!=null) {
                return true;
            }
            return false;
        }
    }
    public cGameUnit owner {
        get {
            if (item.Owner!=null) {
                return Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(item.Owner, false);
            }
            return null;
        }
    }
    
    public void AssignUnit(cGameUnit unit) {
        if (unit==null) {
            transform.parent=null;
            gameObject.SetActive(true);
        } else {
            transform.parent=unit.transform;
        }
    	PlaceInSquare();
        RaiseUpAndShake();
    }
	
    public void Destroy() {
        gameObject.SetActive(false);
    }
    public void PlaceInSquare() {
        if (item.Square!=null) {
            Vector3 pos=Settings.GAMEWORLD.GAME_Scenario.MapManager.GetWorldPosition_Units(item.Square.Position.Micro_y,item.Square.Position.Micro_x,UnitType.INFANTRY);
            // The height is fixed at 3, whatever y the computed position had.
            pos.y=3f;
        	transform.position=pos;
        } else {
            gameObject.SetActive(false);
        }
    }
    
    
    public void RaiseUpAndShake() {
        // Unity cannot start a coroutine on an inactive object, so hidden items skip the
        // animation.
        if (gameObject.activeSelf) {
            StartCoroutine(routineRaiseAndShake());
        }
    }
    System.Collections.IEnumerator routineRaiseAndShake() {
        Vector3 pos=gameObject.transform.position;
        iTween.MoveTo(gameObject,iTween.Hash(
            "position",new Vector3(pos.x,pos.y+5,pos.z),
            "time",0.25f,
            "easetype",iTween.EaseType.easeOutBack
            ));
        yield return new WaitForSeconds(0.4f);
        Vector3 rot=gameObject.transform.eulerAngles;
        iTween.ShakeRotation(gameObject,new Vector3(0,30,0),0.5f);
        yield return new WaitForSeconds(0.6f);
        transform.eulerAngles=rot;
        yield return new WaitForSeconds(0.2f);
        // After the saved position is restored, PlaceInSquare runs again, so the item ends on its
        // current square, or hidden, even if its square changed during the animation.
        transform.position=pos;
        PlaceInSquare();
    }
    
    
    
}
