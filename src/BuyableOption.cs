using UnityEngine;

/// <summary>
/// A recruitment option card in the editor's purchase list. A click buys a fresh copy of the
/// option into the option box that is open (side 1's if it is active, otherwise side 2's).
/// </summary>
public class BuyableOption : MonoBehaviour {

	[System.NonSerialized]
	public RecruitmentOption optionReference;

	void OnClick()
	{
		GameObject box = MenuManager.instance.optionBoxPanelSide1.activeSelf ? MenuManager.instance.optionBoxPanelSide1 : MenuManager.instance.optionBoxPanelSide2;
		box.GetComponent<BuyOptionBoxHandler>().BuyOption(new RecruitmentOption() { Src = optionReference.Name });
	}
}
