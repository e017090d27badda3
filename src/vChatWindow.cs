using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battle's chat panel (one in the scene, reached through Window). It lists the chat messages
/// the game state carries (sender and text) and, unless shown read-only, the phrase buttons, each
/// of which sends its phrase code to the opponent. Close hides it.
/// </summary>
public class vChatWindow : MonoBehaviour
{
	public static vChatWindow Window;
	public static bool IsShown;

	private UILabel lblMessages;
	private GameObject goPhrases;

	void Awake()
	{
		Window = this;
		IsShown = false;
	}

	void Start()
	{
		Transform t = transform.Find("lblMessages");
		if (t != null)
			lblMessages = t.GetComponent<UILabel>();
		t = transform.Find("Phrases");
		if (t != null)
			goPhrases = t.gameObject;
		SetVisible(false);
	}

	void OnDestroy()
	{
		if (Window == this) {
			Window = null;
			IsShown = false;
		}
	}

	public void Show(bool readOnly)
	{
		SetVisible(true);
		IsShown = true;
		if (goPhrases != null)
			goPhrases.SetActive(!readOnly);

		if (lblMessages != null) {
			string text = string.Empty;
			GameState gs = Settings.GAMEWORLD.GAME_Model.gameState;
			foreach (ChatMessage m in gs.FindAll<ChatMessage>(null, null, true))
				text += (string.IsNullOrEmpty(m.Owner) ? string.Empty : m.Owner + ": ") + m.Message + "\n";
			lblMessages.text = text;
		}
	}

	public void Hide()
	{
		SetVisible(false);
		IsShown = false;
	}

	void SetVisible(bool visible)
	{
		foreach (Transform child in transform)
			child.gameObject.SetActive(visible);
	}

	/// <summary>
	/// NGUI click handler of the panel's buttons: btnClose, and btnPhrase_N sending phrase N.
	/// </summary>
	public void Button_Click()
	{
		GameObject go = UIButton.current.gameObject;
		if (go.name == "btnClose") {
			Hide();
		} else if (go.name.StartsWith("btnPhrase_")) {
			int code;
			if (int.TryParse(go.name.Substring("btnPhrase_".Length), out code))
				MultiplayerManager.Instance.SendChatMessage(this, code);
			Hide();
		}
	}
}
