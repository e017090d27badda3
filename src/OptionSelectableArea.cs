/*
 * Puts a glow frame around a numbered area of a tile when it is clicked or highlighted from code,
 * and reports the choice to the tile handler; clicks log areaID first, and HighlightOff removes
 * the glow.
 */
using UnityEngine;

public class OptionSelectableArea : MonoBehaviour {
	
	public UISprite optionSprite;
	public int areaID;
	public GameObject glowWindow;
	public SelectOptionInTileHandler father;
	public RecruitmentOption optionReference;
	
	private GameObject tempGlow;
	
	void OnClick () {
		print ("ON AREA " + areaID);
		if (optionReference != null)
		{
            HighlightArea();
		}
	}
	
	public void HighlightArea()
	{
		print ("IN HIGHLIGHT");
		// Once Destroy has taken effect, Unity's null check on tempGlow is true again, so a later
		// highlight can build a fresh glow.
		if (tempGlow == null)
		{
			print ("IN HIGHLIGHT AREA");
			tempGlow = (GameObject)Instantiate(glowWindow, transform.position, Quaternion.identity);	
			tempGlow.transform.parent = transform.parent;	
			UISprite tempGlowSprite = tempGlow.GetComponent<UISprite>();
			tempGlowSprite.SetAnchor(optionSprite.transform);				
			tempGlowSprite.transform.localScale = new Vector3(1, 1, 1);
			tempGlowSprite.color = new Color(0.85f, 0.85f, 0.01f);
			tempGlowSprite.leftAnchor.absolute = -22;
			tempGlowSprite.rightAnchor.absolute = 22;
			tempGlowSprite.topAnchor.absolute = 22;
			tempGlowSprite.bottomAnchor.absolute = -22;
			father.OnOptionSelected(this);
		}
	}
	
	public void HighlightOff()
	{
		if (tempGlow != null)
			Destroy (tempGlow);
	}
}
