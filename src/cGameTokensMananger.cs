/*
 * Indexes the cSceneSpriteManager components on this object by upper-cased TYPE name in Awake, and
 * Add throws if two share a TYPE. GetSpriteManager looks up the plain enum name and returns null
 * when no key matches.
 */
using UnityEngine;
using System.Collections;

public class cGameTokensMananger : MonoBehaviour {
	
	
	[HideInInspector] protected Hashtable sprManagers; 
	
	void Awake() {
        cSceneSpriteManager[] sprMngrs=transform.GetComponents<cSceneSpriteManager>();
        Settings.DebugLog("LOADED SPRITE MANAGERS: "+sprMngrs.Length);
        sprManagers=new Hashtable();
        foreach (cSceneSpriteManager _mngr in sprMngrs) {
            sprManagers.Add(_mngr.TYPE.ToString().ToUpper(),_mngr);
        }
	}
	void Start () {

	}

    
    public event EVENT_GenericAction Event_GenericAction ;
    
    
    
    public cSceneSpriteManager GetSpriteManager(eSpriteManagerTypes type) {
        return (cSceneSpriteManager)sprManagers[type.ToString()];
    }
}
