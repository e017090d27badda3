/*
 * Fills a grid of topic items with one entry per eRulesTopic value, showing each topic's sprite
 * and name and storing the topic on the item's scriptTopicItem. Clicking an item sends its topic
 * to the vWinInfoRules on Panel_Rules and highlights that item green while the others turn white.
 */
using UnityEngine;

using System.Collections.Generic;


public class vWinPanelTopics : vNguiWindow {

	Camera camera2D, camera3D;
	public UIGrid Grid;

	public GameObject Panel_Rules;
	UISprite Background;
	UITexture ScreenShot;
	UIWidget[] widInfo;

	Topic topic;

	List<Transform> items = null;

	static public string Name = "vWinPanelTopics";

	void Start () {
		Panel = transform.GetComponent<UIPanel>();
		camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
		LoadItems();
		HideAllButtons();
	}
	/// <summary>
	/// All grid children are hidden first so only the filled ones show. Topics are filled in order
	/// of enum value, and the grid needs at least as many children as eRulesTopic has names, or
	/// indexing items fails.
	/// </summary>
	public void LoadItems()
	{
		items = Grid.GetChildList();
		if (items != null && items.Count > 0)
		{
			foreach (Transform w in items)
				w.gameObject.SetActive(false);
			string[] l = System.Enum.GetNames(typeof(eRulesTopic));
			int i = 0;
			foreach (var topic in l) {
                eRulesTopic rulesTopic = (eRulesTopic)(int)System.Enum.Parse(typeof(eRulesTopic), topic);
				Topic t = new Topic(rulesTopic);

				Transform w = items[i];

				UISprite spriteTopic = w.FindChild("sprTopic").GetComponent<UISprite>();
				UILabel label = w.FindChild("Label").GetComponent<UILabel>();
				spriteTopic.spriteName = t.spriteName;
				label.text = t.Name;

				w.gameObject.SetActive(true);

				scriptTopicItem st = w.GetComponent<scriptTopicItem>();
				st.Topic = rulesTopic;

				i++;
			}
		}
		Grid.Reposition();
	}

	/// <summary>
	/// Depends on LoadItems having filled items; every item is reset to white before the clicked
	/// one turns green.
	/// </summary>
	public void HighlightItem(GameObject activebutton)
	{
		foreach (Transform w in items)
		{
			UISprite spritelabel = w.FindChild("sprBack").GetComponent<UISprite>();
			spritelabel.color = Color.white;
		}

		UISprite spritelabel1 = activebutton.transform.FindChild("sprBack").GetComponent<UISprite>();
		spritelabel1.color = Color.green;
	}

	public override void Button_Click()
	{
		GameObject currentButton = UIButton.current.gameObject;
		if (currentButton.name.StartsWith("TopicItem"))
		{
			scriptTopicItem st = currentButton.gameObject.GetComponent<scriptTopicItem>();

			vWinInfoRules v = Panel_Rules.GetComponent<vWinInfoRules>();

			v.ShowTopic(st.Topic);
			HighlightItem(currentButton);

		}

	}

	public void Close()
	{
        HideAllButtons();
    }

	public override string GetType() {
		return "vWinPanelTopics";
	}
}
