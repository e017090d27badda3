using UnityEngine;

/// <summary>
/// A unit card in the editor's purchase list. A click buys a copy of the unit into the unit box
/// that is open (side 1's if it is active, otherwise side 2's).
/// </summary>
public class BuyableUnit : MonoBehaviour {

	[System.NonSerialized]
	public Unit unitReference;

	void OnClick()
	{
		GameObject box = MenuManager.instance.unitBoxPanelSide1.activeSelf ? MenuManager.instance.unitBoxPanelSide1 : MenuManager.instance.unitBoxPanelSide2;
		box.GetComponent<BuyUnitBoxHandler>().BuyUnit(unitReference);
	}
}
