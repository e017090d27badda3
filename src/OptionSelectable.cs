/*
 * Lights a recruitment option with a glow frame on click or on request and reports the choice to
 * the panel handler; HighlightOff removes the frame.
 */
using UnityEngine;

public class OptionSelectable : MonoBehaviour {
	
	public UISprite optionSprite;
	public GameObject glowWindow;
	public SelectOptionPanelHandler father;
	public RecruitmentOption optionReference;
	
	private GameObject tempGlow;
	
	void OnClick () {
		if (optionReference != null)
		{
			HighlightOption();
		}
	}
	
	public void HighlightOption()
	{
		print ("IN HIGHLIGHT");
		if (tempGlow == null)
		{
			print ("IN HIGHLIGHT AREA");
			// The glow becomes a sibling, not a child; its anchors put each edge 22 units outside
			// optionSprite.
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
			// The choice is reported only when a new glow is made, so clicks while the option is
			// lit do not repeat it.
			father.OnOptionSelected(this);
		}
	}
	
	public void HighlightOff()
	{
		if (tempGlow != null)
			Destroy (tempGlow);
	}
}
