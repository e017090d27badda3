/*
 * Presents a map building: its damage marker sprite, a shake animation, and the ruin, smoke and
 * unit updates when it is destroyed. Both health values are the building's defense values capped
 * at 4, and comparing them decides which marker sprite is shown.
 */
using System;
using UnityEngine;

public class cGameBuilding : cSelectableObject {
	
	public MapBuilding building;
	
	private SpriteRenderer sprDamage;
	
    public int HealthPointsActual {
        get {
            // Capped at 4, so a defense value of 6 reads the same as 4.
            return Math.Min(building.ActualDefenseValue,4);
        }
    }
    public int HealthPointsAtStart {
        get {
            return Math.Min(building.DefenseValue,4);
        }
    }
    public void Hide() {
        gameObject.SetActive(false);
    }
    public void Show() {
    	gameObject.SetActive(true);
    }
    
    public void RaiseUpAndShake() {
         StartCoroutine(routineShake());
    }
    /// <summary>
    /// Saves position and rotation, shakes about z for 0.5 s, restores the rotation after 0.6 s and
    /// the position 0.2 s later, so the building ends where it started.
    /// </summary>
    System.Collections.IEnumerator routineShake() {
        Vector3 pos=gameObject.transform.position;
        Vector3 rot=gameObject.transform.eulerAngles;
        iTween.ShakeRotation(gameObject,new Vector3(0,0,15),0.5f);
        yield return new WaitForSeconds(0.6f);
        transform.eulerAngles=rot;
        yield return new WaitForSeconds(0.2f);
        transform.position=pos;
    }
    
    public void SetupDamageMarker() {
        // On first use the child sprite is detached, so the building's scale and rotation stop
        // applying to it. It is then scaled to 6.5 and tilted 90 degrees about x.
        if (sprDamage==null) {
            sprDamage=GetComponentInChildren<SpriteRenderer>();
            sprDamage.gameObject.name="sprDAMAGE_"+gameObject.name;
            sprDamage.gameObject.transform.parent=null;
            sprDamage.transform.localScale=new Vector3(6.5f,6.5f,1f);
            sprDamage.transform.eulerAngles=new Vector3(90f,0,0);
        }
        sprDamage.gameObject.SetActive(true);
        
        string defValue=string.Empty;
        int hp=0;
        // An undamaged building shows BLD_n and a damaged one shows BLD_RED_n. Because of the cap,
        // DefenseValue 6 with an actual value of 5 reads 4 and 4 and still shows BLD_4, while an
        // actual value of 3 shows BLD_RED_3.
        if (HealthPointsAtStart==HealthPointsActual) {
            defValue="BLD_"+HealthPointsAtStart.ToString();
            hp=HealthPointsAtStart;
        }
        else {
            defValue="BLD_RED_"+HealthPointsActual.ToString();
            hp=HealthPointsActual;
        }
        sprDamage.sprite=Resources.Load<Sprite>("GAME_TEXTURES/BUILDINGS/"+defValue);
        // A value of 0 hides the marker even though its sprite was loaded.
        if (hp==0)
            sprDamage.gameObject.SetActive(false);
        
        Vector3 v3Scale=gameObject.transform.localScale;
        Vector3 position=gameObject.transform.position;
        Vector3 v3Position=position;
        v3Position.y=1.4f;
        sprDamage.gameObject.transform.position=v3Position;
        float xOffset=v3Scale.x/2f;
        float zOffset=v3Scale.z/2f;
        float realX=0;
        float realZ=0;
        float SQR_WORLD_SIZE=12f;
        
        if (building.Rotation==1 || building.Rotation==3) {
            realX=v3Position.x-(xOffset*SQR_WORLD_SIZE);
            realZ=v3Position.z+(zOffset*SQR_WORLD_SIZE);
        } else {
            realX=v3Position.x-(zOffset*SQR_WORLD_SIZE);
            realZ=v3Position.z+(xOffset*SQR_WORLD_SIZE);
        }
        
        string test=building.Name;
        float sizeX=(float)building.Width;
        float sizeZ=(float)building.Height;
        
        float SQR_WORLD_SIZE_B=6.5f;
        // The final position uses the building's Width and Height: a building at x 100, z 50 with
        // Width 2 and Height 1 puts the marker at x 87, z 56.5, height 1.4.
        realX=v3Position.x-(sizeX*SQR_WORLD_SIZE_B);
        realZ=v3Position.z+(sizeZ*SQR_WORLD_SIZE_B);
        
        sprDamage.gameObject.transform.position=new Vector3(realX,v3Position.y,realZ);
        
        
    }
    public void HideDamageMarker() {
        sprDamage.gameObject.SetActive(false);
    }
    
    public void DestroyBuilding(BuildingDestructionAction bda) {
        Settings.GAMEWORLD.CIM.EffectsManager.ActivateRuineForBuilding(this);
        Settings.GAMEWORLD.CIM.EffectsManager.ActivateSmokeOnBuilding(building);
        
        if(bda!=null) {
            Settings.GAMEWORLD.GAME_Scenario.RepositionItems();
        	// Units, Consequence_UnitsSuppressedCount and UnitsSuppressedCountBefore are read by
        	// the same index. Each unit is placed on its square again and gains only the new
        	// suppression, so 1 before and 3 after adds 2 markers.
        	for (int i=0;i<bda.Units.Length;i++) {
        		cGameUnit cgu=Settings.GAMEWORLD.GAME_Scenario.GetUnitByUnitInBothArmies(bda.Units[i], false);
                cgu.PlaceInSquare(true);
                cgu.scriptGameUnitMarkers.AddSuppressionMarkers(bda.Consequence_UnitsSuppressedCount[i]-bda.UnitsSuppressedCountBefore[i]);
        	}
        }
        
    }
}
