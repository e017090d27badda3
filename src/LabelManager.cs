/*
 * Fills the menu labels with English or Italian text chosen by the saved DEFAULT_LANG preference.
 * A static instance property returns the component registered in Awake, or creates one on a new
 * GameObject. Start stores ENG when the preference is empty, reads it into currentLang and fills
 * the labels. UpdateCurrentLang re-reads the preference after a caller has changed it.
 */
using UnityEngine;

public class LabelManager : MonoBehaviour {
	
	public string currentLang = "ENG";
	
	public UILabel introEditor;
	public UILabel title1;
	public UILabel gameType1;
	public UILabel gameType2;
	public UILabel gameDescription1;
	public UILabel gameDescription2;
	
	private static LabelManager _instance;
  /// <summary>
  /// Gets the instance (duh)
  /// </summary>
  /// <value>The instance.</value>
  public static LabelManager instance
  {
    get
    {
      // AddComponent runs Awake at once, which already sets _instance, so the GetComponent
      // assignment yields that same component.
      if ( _instance == null )
      {
        Debug.LogWarning( "No LabelManager component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details." );
        GameObject obj = new GameObject();
        obj.name = "LabelManager";
        obj.AddComponent<LabelManager>();
        _instance = obj.GetComponent<LabelManager>();
      }

      return _instance;
    }
  }
	// Use this for initialization
	void Awake () {
		_instance = this;
	}
	
	// Use this for initialization
	void Start () {
		// GetString returns an empty string for a missing key, so the first run saves ENG.
		if(PlayerPrefs.GetString("DEFAULT_LANG").Length == 0){
			PlayerPrefs.SetString("DEFAULT_LANG", "ENG");
		}
		
		currentLang = PlayerPrefs.GetString("DEFAULT_LANG");
		
		SetAllLabels();
	}
	
	public void SetAllLabels(){
		// Only ENG and ITA change the labels; any other code leaves their current text as it is.
		if(currentLang=="ENG"){
			introEditor.text = " This is for the english version.";
			title1.text = "Select Match Type";
			gameType1.text = " vs AI Match";
			gameType2.text = " vs Human Player Match";
			gameDescription1.text = "Description AI Match";
			gameDescription2.text = "Description Human Player Match";
		}
		else if(currentLang=="ITA"){
			introEditor.text = " Questo è per la versione italiana del gioco.";
			title1.text = "Seleziona Tipo Match";
			gameType1.text = " Match contro AI";
			gameType2.text = " Match contro Giocatore Umano";
			gameDescription1.text = "Descrizione AI Match";
			gameDescription2.text = "Descizione Human Player Match";
		}
	}
	
	public void UpdateCurrentLang(){
		currentLang = PlayerPrefs.GetString("DEFAULT_LANG");
		
		SetAllLabels();
	}
}
