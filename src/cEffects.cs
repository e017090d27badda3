/*
 * Keeps a pool of effect objects for each eEffectTypes value. Awake seeds each pool from the
 * same-named child of the GO_EFFECTS object, and the pool grows by cloning when more objects are
 * requested. Every request first hides the whole pool for that type, and callers get inactive
 * objects back that they must activate themselves.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class cEffects : MonoBehaviour {

	GameObject goEffects;
	
	Hashtable htEffects=new Hashtable();
	
	public cEffects() {
	}
	private void Awake() {
		
		
		goEffects=GameObject.Find("GO_EFFECTS");
		string[] names=Enum.GetNames(typeof(eEffectTypes));
        foreach (string _n in names) {
			Debug.Log("Added "+_n);
			// Each enum name needs a matching child. The disabled original becomes the pool's
			// first entry and the template for every clone.
			GameObject go_tmp=(GameObject)goEffects.transform.FindChild(_n).gameObject;
			go_tmp.SetActive(false);
			
			List<GameObject> lstTmp=new List<GameObject>();
			lstTmp.Add(go_tmp);
			htEffects.Add(_n,lstTmp);
		}
	  }
	
	public GameObject[] GetEffects(int num, eEffectTypes effectType) {
		HideAll(effectType);
		if (num>0) {
			int numActive=0;
			List<GameObject> lst=(List<GameObject>)htEffects[effectType.ToString()];
			foreach (GameObject go in lst) {
				if (go.activeSelf)
				    numActive++;
			}
			// A pool of 1 asked for 3 gains two clones, with the same parent and scale, and the
			// first 3 entries are then returned.
			if (lst.Count<num) {
				//Clone
				CreateNewEffects(num-lst.Count,effectType,lst);
			}
			GameObject[] tmp=new GameObject[num];
			int idx=0;
			foreach (GameObject go in lst) {
				if (idx<num) {
					go.SetActive(false);
				    tmp[idx]=go;
				    idx++;
				}
			}
			return tmp;
		}
		// A zero or negative count returns null after the pool has been hidden.
		return null;
	}
	protected void CreateNewEffects(int num, eEffectTypes effectType, List<GameObject> lst) {
		GameObject goOrigin=lst[0];
		for (int i=0;i<num;i++) {
			Debug.Log ("CREATING new EFFECT"+i);
			GameObject newEffect=(GameObject)GameObject.Instantiate(goOrigin);
			newEffect.transform.parent=goOrigin.transform.parent;
			newEffect.transform.localScale=goOrigin.transform.localScale;
			newEffect.SetActive(false);
			lst.Add(newEffect);
		}
	}
	
	public void HideAll(eEffectTypes effectType) {
		List<GameObject> lst=(List<GameObject>)htEffects[effectType.ToString()];
		foreach (GameObject go in lst) {
			go.SetActive(false);
		}
		
	}	

	
}
