using UnityEngine;

/// <summary>
/// A recruitment tile in a side's tile list. A click adds the tile to the open recruit box and
/// takes it out of the list.
/// </summary>
public class DraggableRecruit : MonoBehaviour {

	private RecruitmentTile recruitReference;

	public void SetRecruitReference(RecruitmentTile tile)
	{
		recruitReference = tile;
	}

	/// <summary>
	/// The list item is this object, or its parent when this sits on the item's "sprite" child.
	/// </summary>
	void OnClick()
	{
		GameObject listItem = transform.name == "sprite" ? transform.parent.gameObject : gameObject;
		MenuManager.instance.SetUpRecruitOption(0, recruitReference.Name, listItem);
	}
}
