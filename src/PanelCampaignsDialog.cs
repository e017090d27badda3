/*
 * Plays a scenario's opening dialog before its level. The translated dialog is split into lines,
 * each spoken from the left or right slot, and each sentence is typed out with a typewriter
 * effect. PlayNextLine shows one line at a time. When a line names a character not in its slot, it
 * starts a coroutine that slides the old portrait out or the new one in, steps readLines back and
 * calls PlayNextLine again for the same line. Clicks are ignored while a portrait moves, and
 * running out of lines loads the field scene.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

public class PanelCampaignsDialog : UISmartPanel {
	
	private TypewriterEffect txtDialog;
	private UILabel txtName;
	private UILabel lblClickToContinue;
	private List<DialogLine> dialogLines = new List<DialogLine>();
	
	private UITexture[] texCharacters;
	
	private string dialog;
	private Character[] currentCharacters = null;
	
	/// <summary>
	/// The index of the next line, which the portrait coroutines decrement to replay the line that
	/// started them.
	/// </summary>
	private int readLines = 0;
	
	private bool isAnimating = false;
	
	/// <summary>
	/// One parsed line, where Direction 0 is the left slot. "§l=Sgt:Hello" gives Direction 0,
	/// Character "Sgt" and Sentence "Hello". Without the =name part, group 3 is unmatched and
	/// Character is empty.
	/// </summary>
	private class DialogLine {

		public DialogLine(GroupCollection groups) {
			Direction = groups[1].ToString() == "l" ? 0 : 1;
			Character = groups[3] != null ? groups[3].ToString() : null;
			Sentence = groups[4] != null ? groups[4].ToString() : null;
		}
		
		public string Character { get; set; }
		
		public string Sentence { get; set; }
		
		public int Direction { get; set; }
	}
	
	#region Init Methods

	// Use this for initialization
	void Start () {

		texCharacters = new UITexture[] {
			FindChild<UITexture>("texLeftCharacter"),
			FindChild<UITexture>("texRightCharacter")
		};

		txtDialog = FindChild<TypewriterEffect>("txtDialog");
		txtName = FindChild<UILabel>("txtName");
		lblClickToContinue = FindChild<UILabel>("lblClickToContinue");
		
		// The click prompt appears only once the typewriter has finished the current sentence.
		EventDelegate.Set(txtDialog.onFinished,    
							delegate {
								lblClickToContinue.gameObject.SetActive(true);
						  });
		
		// Init already translates the whole dialog, so these labels skip their own translation.
		txtName.IgnoreTranslation = true;
        txtDialog.GetComponent<UILabel>().IgnoreTranslation = true;
		
		currentCharacters = new Character[2];
		foreach (UITexture texture in texCharacters) {
			texture.mainTexture = null;
		}
		
		Init();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public override void Init() {
		isAnimating = false;
		
		if (texCharacters == null)
			return;
			
		foreach (UIButton button in Root.barButtons) {
			button.gameObject.SetActive(button == Root.sprBtnBack || button == Root.sprBtnSkip);
		}
		
		dialog = LabelTranslator.Translate(CampaignManager.Instance.PlayingScenario.OpeningDialog);
		
		if (dialog == null) {
			return;
		}
		
		ParseLines();
		
		PlayNextLine();
	}
	
	private PanelCampaignsRoot Root { get { return transform.parent.gameObject.GetComponent<PanelCampaignsRoot>(); } }
		
	#endregion
		
	#region Methods
	
	public override void Button_Click() {
	
		if (IsOpening || isAnimating)	return;
		
		GameObject go = UIButton.current.gameObject;
	
		if (go.name == "sprBtnBack") {
			Root.ActivatePanel("PanelCampaignsDetail");
		}
		
		if (go.name == "sprBtnSkip") {
			GoToLevel();
		}			
		
		// A click while the text is typing completes the sentence at once, and a click after that
		// moves to the next line.
		if (go.name == "sprContainer") {
			if (lblClickToContinue.gameObject.activeSelf)
				PlayNextLine();
			else
				txtDialog.Finish();
		}
	}
	
	public void GoToLevel() {
		SMSceneManager SceneManager = GameEnvironment.Instance.SceneManager;
		SceneManager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
	}
	
	#endregion
	
	public void ParseLines() {
		
		dialogLines.Clear();
		readLines = 0;
		// Each match is a §l or §r marker, an optional =name before the colon and the sentence up
		// to the next §. Text that does not fit this shape is skipped.
		var soloNombresDeObjetosPuritos = new Regex("§([lr])\\s*(=\\s*([^:]+))?\\s*:\\s*([^§]+)");

		foreach (Match match in soloNombresDeObjetosPuritos.Matches(dialog.Trim())) {
			dialogLines.Add(new DialogLine(match.Groups));
		}
	}
	
	public void PlayNextLine() {
		
		if (readLines >= dialogLines.Count) {
			GoToLevel();
			return;
		}
		
		
		txtDialog.GetComponent<UILabel>().text = string.Empty;
		txtName.text = string.Empty;
		
		DialogLine
			line = dialogLines[readLines++];

		Character
			currentChar = currentCharacters[line.Direction];
		
		for (int i = 0; i < 2; i++) {
			texCharacters[i].color = line.Direction == i
				? Color.white
				: new Color(0.4f, 0.4f, 0.4f);
		}

		// A new name for this slot swaps the old portrait out or brings the new one in, then
		// returns. Swapping A for B runs RetractCharacter, then EnterCharacter, and only then
		// shows the text.
		if (!string.IsNullOrEmpty(line.Character) && (currentChar == null || line.Character != currentChar.Name)) {
			if (currentChar != null)
				StartCoroutine(RetractCharacter());
			else
				StartCoroutine(EnterCharacter());

			return;
		}
		
		// A line without a name uses the character already in that slot, if there is one.
		if (currentChar != null) {
			txtName.text = currentChar.FullName;
			txtName.color = new Color(currentChar.Color[0] / 255.0f, currentChar.Color[1] / 255.0f,  currentChar.Color[2] / 255.0f);
			txtName.effectColor = new Color(currentChar.BorderColor[0] / 255.0f, currentChar.BorderColor[1] / 255.0f,
														 currentChar.BorderColor[2] / 255.0f);
		}
		
		txtDialog.GetComponent<UILabel>().text = line.Sentence;
		
		// When the slot is empty, the name stays blank and the sentence keeps whatever colors
		// txtName already had.
		txtDialog.GetComponent<UILabel>().color = txtName.color;
		txtDialog.GetComponent<UILabel>().effectColor = txtName.effectColor;
		
		// Toggling the effect and resetting it restarts the typing on the new text.
		txtDialog.enabled = false;
		txtDialog.enabled = true;
		txtDialog.ResetToBeginning();
		
		lblClickToContinue.gameObject.SetActive(false);

	}
	
	public IEnumerator RetractCharacter() {

		isAnimating = true;
		
		// Steps back so the next PlayNextLine re-reads the line that needs this slot.
		DialogLine line = dialogLines[--readLines];
		
		currentCharacters[line.Direction] = null;
		
		TweenPosition tween = texCharacters[line.Direction].GetComponent<TweenPosition>();

		tween.PlayReverse();
		yield return new WaitForSeconds(tween.duration);
		
		// The texture is cleared only after the slide-out has finished.
		texCharacters[line.Direction].mainTexture = null;
		
		isAnimating = false;

		PlayNextLine();
	}
	
	public IEnumerator EnterCharacter() {
		
		isAnimating = true;
		
		DialogLine line = dialogLines[--readLines];

		currentCharacters[line.Direction] = new Character { Src = line.Character };
		texCharacters[line.Direction].mainTexture = Resources.Load<Texture>(currentCharacters[line.Direction].Name);
		
		TweenPosition tween = texCharacters[line.Direction].GetComponent<TweenPosition>();
		
		tween.PlayForward();
		yield return new WaitForSeconds(tween.duration);
		
		isAnimating = false;

		PlayNextLine();
	}
}
