/*
 * Shows a skill entry: SetSkillItem writes the name to the label and the sprite name to the
 * sprite.
 */
using UnityEngine;

public class InfoItem : MonoBehaviour {
	
	public UILabel skillLabel;
	public UISprite skillSprite;

	// Use this for initialization
	void Start () {
	
	}
	
	public void SetSkillItem(string skillName, string skillSpr){
		skillLabel.text = skillName;
		skillSprite.spriteName = skillSpr;
	}
}
