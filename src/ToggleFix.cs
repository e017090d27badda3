using UnityEngine;

/// <summary>
/// A pair of check boxes that always hold opposite values (for example German / Allies, or
/// North / South). value reads the first box.
/// </summary>
public class ToggleFix : MonoBehaviour {

	public UIToggle firstBox;
	public UIToggle secondBox;

	public bool value
	{
		get { return firstBox.value; }
	}

	/// <summary>
	/// Sets the first box to b and the second to !b.
	/// </summary>
	public void SetBothBoxesValue(bool b)
	{
		firstBox.value = b;
		secondBox.value = !b;
	}
}
