/*
 * Builds a cArmy for one nation from a scenario's game state, instantiating a prefab for each
 * placed unit and attaching a cGameUnit component to it. CreateArmy_NEW3 runs first.
 * ApplyPostLoadUnitUpdate then takes the finished army and reapplies the markers, wreck and damage
 * effects and orders recorded on each unit's underlying Unit.
 */
using UnityEngine;
using System.Xml;


public class cArmyLoader {

	public cArmyList ArmyList;
	
	public cArmyLoader(cArmyList AL) {
		ArmyList=AL;
	}
	
    public cUnitNumbersMain cUnitNumbersMain=new cUnitNumbersMain();
    
    public cArmy CreateArmy_NEW3(Scenario scenario, PlayerSide Nationality, int ArmyDirection, int idx, GAME_SCENARIO Scenario, GameObject go_prefab_inf, GameObject go_prefab_tank, GameObject go_prefab_jeep, GAME_WORLD gw) {
        
        
        cArmy tmpArmy=new cArmy(Nationality,idx,ArmyDirection);
        
        Settings.DebugLog("FOUND "+scenario.GameState.Units.Count+" units");
        // The counter advances only for units actually created, so the IDs passed to Setup run 0,
        // 1, 2 over this nation's placed units in game-state order. Unplaced units and units of
        // other nations take no number.
        int tmp_scenario_unit_id=0;
        // Loaded once and shared by every Setup call rather than read again for each unit.
        XmlDocument xmlDocUnit=XMLLoader.LoadXML("UNIT_DATA");
        
        foreach (Unit unit in scenario.GameState.Units) {
    
            if (unit.PlayerSide==Nationality)  {
                   
                // Units without a square are not on the map and get no game object.
                if (unit.Square!=null) {
                    GameObject go_unit=null;
                    cGameUnit gameUnit=null;
                    int hits=0;
                        
                
                    if (unit.UnitType==UnitType.INFANTRY) {
                        go_unit=(GameObject)GameObject.Instantiate(go_prefab_inf);
                        go_unit.AddComponent(typeof(cGameUnit));
                        gameUnit=(cGameUnit)go_unit.GetComponent(typeof(cGameUnit));
                    }
                    else if (unit.UnitType==UnitType.TANK) {

                        go_unit=(GameObject)GameObject.Instantiate(go_prefab_tank);
                        GameObject go_child1=go_unit.transform.GetChild(0).gameObject;
                        go_child1.AddComponent(typeof(cGameUnit));
                        gameUnit=(cGameUnit)go_child1.GetComponent(typeof(cGameUnit));
                    }
                    else if (unit.UnitType==UnitType.VEHICLE && unit.isJeep==false) {
                        
                        go_unit=(GameObject)GameObject.Instantiate(go_prefab_tank);
                        GameObject go_child1=go_unit.transform.GetChild(0).gameObject;
                        go_child1.AddComponent(typeof(cGameUnit));
                        gameUnit=(cGameUnit)go_child1.GetComponent(typeof(cGameUnit));
                    }
                    else if (unit.UnitType==UnitType.VEHICLE && unit.isJeep==true) {
                        
                        go_unit=(GameObject)GameObject.Instantiate(go_prefab_jeep);
                        GameObject go_child1=go_unit.transform.GetChild(0).gameObject;
                        go_child1.AddComponent(typeof(cGameUnit));
                        gameUnit=(cGameUnit)go_child1.GetComponent(typeof(cGameUnit));
                    }
                        
                    gameUnit.Setup(tmp_scenario_unit_id, unit, tmpArmy,gw,ArmyDirection, unit.Direction.DirectionValue,xmlDocUnit);
                    tmpArmy.Units.Add(gameUnit);
                    Settings.DebugLog("LOADED "+gameUnit.UNIT_NAME);
                    
                    tmp_scenario_unit_id++;	
                    
                    
            	}
            }
        }
        return tmpArmy;
    }
    
    public void ApplyPostLoadUnitUpdate(cArmy army) {
        foreach (cGameUnit gu in army.Units) {
            // Re-adds as many suppression markers as the saved SuppressedCount, so a count of 2
            // gives two markers.
            if (gu.unit.SuppressedCount>0) {
                gu.scriptGameUnitMarkers.AddSuppressionMarkers(gu.unit.SuppressedCount);
            }
            if (gu.unit.CurrentSide.IsWreck) {
                Settings.GAMEWORLD.CIM.EffectsManager.ActivateWreckForVehicle(gu);
            }
            // Damage smoke is shown only on units that are not wrecks, so a wreck gets the wreck
            // effect alone.
            if (!gu.unit.CurrentSide.IsWreck && gu.unit.DamageMarkers!=null) {
                Settings.GAMEWORLD.CIM.EffectsManager.ActivateVehicleDamageSmoke(gu);
            }
            // Only a set order is reassigned, passed as its int value.
            if( gu.unit.Order!=null) {
                gu.AssignOrder((int)gu.unit.Order,false);
            }
        }
        
    }
	
	
}
