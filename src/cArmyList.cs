/*
 * Reads the army roster from an XML resource into per-nation tables of unit templates, then serves
 * lookups by nation, army pack and unit name. LoadArmyList must run before GetUnitInfo. Each
 * PlayerSide value gets one table, stored under its enum name, and each table keys its
 * cArmyUnitInfo entries by ARMYPACK followed by NAME.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;
using System;

public class cArmyList {
	
	private Hashtable htArmies=new Hashtable();
	
	
	public cArmyList() {
	}
	public void LoadArmyList() {
		TextAsset txt=(TextAsset)Resources.Load("XML/ARMIES/ARMYLIST");
		XmlDocument xmlDoc=new XmlDocument();
		// With no resolver, the parser does not fetch external entities or DTDs while loading.
		xmlDoc.XmlResolver=null;
		StringReader reader=new StringReader(txt.text);
        xmlDoc.LoadXml(reader.ReadToEnd());
	    Array values = System.Enum.GetValues(typeof(PlayerSide)); 
        foreach (PlayerSide _enum in values) {
        	
        	XmlNode nation=xmlDoc.SelectSingleNode("//ARMYLIST[@NAT='"+_enum+"']");
        	// Parsing the enum's own name back gives the same value, so enumItem equals _enum.
        	PlayerSide enumItem = (PlayerSide)(int)System.Enum.Parse(typeof(PlayerSide),_enum.ToString()); 
        	
        	LoadArmy(enumItem,nation);
        	
        	
        }
	}
	
	private void LoadArmy(PlayerSide nation, XmlNode nArmy) {
        Hashtable hashArmy=new Hashtable();
        XmlNodeList UNITS=nArmy.SelectNodes("UNIT");
        foreach (XmlNode nUnit in UNITS) {
            cArmyUnitInfo aui=new cArmyUnitInfo();
            aui.NAME=nUnit.Attributes["NAME"].Value.ToString();
            aui.ARMYPACK=nUnit.Attributes["ARMYPACK"].Value.ToString();
            aui.UNIT_TYPE=(UnitType)System.Enum.Parse(typeof(UnitType),nUnit.Attributes["TYPE"].Value.ToString());
            aui.UNIT_SUBTYPE=(eArmyUnitSubType)System.Enum.Parse(typeof(eArmyUnitSubType),nUnit.Attributes["SUBTYPE"].Value.ToString());
            aui.HITS=Convert.ToInt32(nUnit.Attributes["HIT"].Value.ToString());
            string tmpDim=nUnit.Attributes["DIM"].Value.ToString();
            string[] tmpDim2=tmpDim.Split('x');
            // DIM holds two integers separated by 'x', so "2x1" becomes Vector2(2,1).
            aui.DIMENSIONS=new Vector2(Convert.ToInt32(tmpDim2[0]),Convert.ToInt32(tmpDim2[1]));
            aui.MOVE=Convert.ToInt32(nUnit.Attributes["MOV"].Value.ToString());
            aui.MOVE_VERSO=Convert.ToInt32(nUnit.Attributes["MOV_VERSO"].Value.ToString());
            string tmpAtt=nUnit.Attributes["ATT"].Value.ToString();
            aui.ATT=new cUnitAttackInfo(tmpAtt);
            tmpAtt=nUnit.Attributes["ATT_VERSO"].Value.ToString();
            aui.ATT_VERSO=new cUnitAttackInfo(tmpAtt);
            aui.TEX_NAME=nUnit.Attributes["TEX"].Value.ToString();
            Settings.DebugLog("SAVE UNITY INFO "+aui.ARMYPACK+"|"+aui.NAME);
            // Hashtable.Add throws on a repeated key, so two UNIT entries with the same pack and
            // name in one nation stop loading.
            hashArmy.Add(aui.ARMYPACK+aui.NAME,aui);
        }
        htArmies.Add(nation.ToString(),hashArmy);
	}
	
	public cArmyUnitInfo GetUnitInfo(PlayerSide nat, string armypack, string unitname) {
		Debug.Log("GET UNITY INFO "+nat+" "+armypack+" "+unitname);
	    // The lookup uses the upper-cased enum name while LoadArmy stored the plain enum name, so
	    // the two keys agree when the PlayerSide names are already upper case.
	    Hashtable hashArmy=(Hashtable)htArmies[nat.ToString().ToUpper()];
	    cArmyUnitInfo retAui=(cArmyUnitInfo)hashArmy[armypack+unitname];
	    return retAui;
	}
}
