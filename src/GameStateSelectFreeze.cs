using UnityEngine;
using System.Collections;

/// <summary>
/// Editor state for choosing the units an "unfreeze units" consequence releases: the victory
/// panel is put aside, and a tap on a unit of the condition's side on the map adds it to (or
/// removes it from) the consequence panel's frozen unit list, lighting it while chosen. The extra
/// freeze button (MenuManager.OutSelectFreezeState) ends the choice.
/// </summary>
public class GameStateSelectFreeze : FSMStateEditor {

	[System.NonSerialized]
	public GameState_Manager Parent;

	public override void OnEnter()
	{
		Debug.Log(string.Format("{0}: Entering", this));
		MenuManager.instance.InSelectFreezeState();
		ConsequencesPanelHandler panel = MenuManager.instance.currentConsequencePanel;
		foreach (Transform t in Map3dManager.instance.unitsContainer)
		{
			PositionableUnit pu = t.GetComponent<PositionableUnit>();
			if (pu != null && panel.frozenUnitList.Contains(pu.unitReference) && !pu.unitSelected)
				pu.HighLightUnit();
		}
	}

	public override void OnExit()
	{
		Debug.Log(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
		foreach (Transform t in Map3dManager.instance.unitsContainer)
		{
			PositionableUnit pu = t.GetComponent<PositionableUnit>();
			if (pu != null && pu.unitSelected)
				pu.HighLightUnit();
		}
	}

	public override void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		RaycastHit hit;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(g.position), out hit))
			return;
		PositionableUnit pu = hit.collider.GetComponent<PositionableUnit>();
		ConsequencesPanelHandler panel = MenuManager.instance.currentConsequencePanel;
		if (pu == null || pu.unitReference.PlayerSide != panel.currentConditionSide)
			return;

		if (panel.frozenUnitList.Contains(pu.unitReference))
			panel.frozenUnitList.Remove(pu.unitReference);
		else
			panel.frozenUnitList.Add(pu.unitReference);
		pu.HighLightUnit();
	}
}
