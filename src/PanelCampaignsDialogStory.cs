/*
 * Plays the story scenario's opening dialog before its level, using the story root panel's bar
 * buttons. The translated dialog is split into lines, each spoken from the left or right slot and
 * typed out with a typewriter effect. Every click on the container advances to the next line. When
 * a line names a character not in its slot, a coroutine slides the portrait out or in, steps
 * readLines back and replays that line. Running out of lines, or Skip, loads the recruitment scene
 * while the scenario is in PURCHASE and the field scene otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;

public class PanelCampaignsDialogStory : UISmartPanel {
	
	private TypewriterEffect txtDialog;
	private UILabel txtName;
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
	/// Direction 0 is the left slot. "§r=Cpl:Go" gives Direction 1, Character "Cpl" and Sentence
	/// "Go". With no =name part, Character is empty.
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
	
	private PanelCampaignsRootStory Root { get { return transform.parent.gameObject.GetComponent<PanelCampaignsRootStory>(); } }
		
	#endregion
		
	#region Methods
	
	public override void Button_Click() {
	
		// Clicks are dropped while a portrait is sliding.
		if (IsOpening || isAnimating)	return;
		
		GameObject go = UIButton.current.gameObject;
	
		if (go.name == "sprBtnBack") {
			Root.ActivatePanel("PanelCampaignsDetail");
		}
		
		if (go.name == "sprBtnSkip") {
			GoToLevel();
		}			
		
		if (go.name == "sprContainer") {
			// Advances even if the current sentence is still being typed.
			PlayNextLine();
		}
	}
	
	public void GoToLevel() {
		SMSceneManager SceneManager = GameEnvironment.Instance.SceneManager;
		SceneManager.LoadLevel(CampaignManager.Instance.PlayingScenario.GameState.Phase == Phase.PURCHASE ? "RecruitmentTileStory" : "FieldMain", "Transitions/SMFadeTransition");
	}
	
	#endregion
	
	public void ParseLines() {
		
		dialogLines.Clear();
		readLines = 0;
		// Each match is a §l or §r marker, an optional =name before the colon and the sentence up
		// to the next §.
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
		
		// The speaker's side is drawn at full brightness and the other side dimmed to grey.
		for (int i = 0; i < 2; i++) {
			texCharacters[i].color = line.Direction == i
				? Color.white
				: new Color(0.4f, 0.4f, 0.4f);
		}

		// A new name for this slot runs a coroutine and returns. Swapping A for B runs
		// RetractCharacter, then EnterCharacter, then shows the text.
		if (!string.IsNullOrEmpty(line.Character) && (currentChar == null || line.Character != currentChar.Name)) {
			if (currentChar != null)
				StartCoroutine(RetractCharacter());
			else
				StartCoroutine(EnterCharacter());

			return;
		}
		
		// A line without a name uses the character already in that slot, if any.
		if (currentChar != null) {
		txtName.text = currentChar.FullName;
		txtName.color = new Color(currentChar.Color[0] / 255.0f, currentChar.Color[1] / 255.0f,  currentChar.Color[2] / 255.0f);
		txtName.effectColor = new Color(currentChar.BorderColor[0] / 255.0f, currentChar.BorderColor[1] / 255.0f,
													 currentChar.BorderColor[2] / 255.0f);
		
		}
		
		txtDialog.GetComponent<UILabel>().text = line.Sentence;
		
		// When the slot is empty, the sentence reuses whatever colors txtName last had.
		txtDialog.GetComponent<UILabel>().color = txtName.color;
		txtDialog.GetComponent<UILabel>().effectColor = txtName.effectColor;
		
		// Toggling the effect and resetting it restarts the typing on the new text.
		txtDialog.enabled = false;
		txtDialog.enabled = true;
		txtDialog.ResetToBeginning();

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
