/*
 * Drives the save and load panels for scenarios. Each slot's entry sits in a PlayerPrefsX string
 * array, with one key for multi games and one for single games. An entry holds a name padded to 15
 * characters followed by the save time, and that whole string is also the ES2 file name holding
 * the scenario XML. LoadFilesForSave and LoadFilesForLoad copy the array into the slot items and
 * then select slot 0 after a short delay. OnFileSelected tracks the current slot, and the save,
 * load and delete actions then act on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic; 

//Control file viewer inside save and load panels.
public class SaveLoadHandler : MonoBehaviour 
{
	
	public GameObject savePanel;
	public GameObject loadPanel;
	public GameObject saveFeedbackPanel;
	public GameObject loadFeedbackPanel;
	public GameObject glowFile;
	public GameObject fileItem;

	public UILabel loadLabel;
	public UIGrid loadList;

	public UILabel saveLabel;
	public UILabel slotLabel;
	public UILabel loadTitle;
	public UIInput saveInput;
	public UIGrid saveList;

	public UIScrollBar loadScrollBar;
	public UIScrollBar saveScrollBar;

	public FileItem[] saveSlots;
	public FileItem[] loadSlots;

	public bool isMultiGame;
	public bool playSaved;

	/// <summary>
	/// Last read copy of the stored slot array. Each entry is empty, a one-character placeholder,
	/// or a padded name plus the date text.
	/// </summary>
	private string[] filesToLoad;
	private GameObject tempGlow;

	/// <summary>
	/// Slot chosen through OnFileSelected. Save, load and delete act on it, and ClearPanel sets it
	/// back to null.
	/// </summary>
	private FileItem currentFile;
	private List<FileItem> files = new List<FileItem>();

	private bool onNewFile;
	private string previousSaveFile;

	private static SaveLoadHandler _instance;
	/// <summary>
	/// Returns the handler registered in Awake. If there is none yet, it builds a GameObject with a
	/// default SaveLoadHandler, whose public references start unassigned.
	/// </summary>
	public static SaveLoadHandler instance //you access any function from this script from any other using this 
	{
		get 
		{
			if(_instance == null)
			{
				Debug.LogWarning ("No SaveLoadHandler component in scene. Creating one now with default configuration." +
				                  " Add one manually if you wish to configure infill support. Please refer to the guide for more details.");
				GameObject ManagerObject = new GameObject();
				ManagerObject.name = "SaveLoadHandler";
				ManagerObject.AddComponent<SaveLoadHandler>();
				_instance = ManagerObject.GetComponent<SaveLoadHandler>();
			}
			return _instance;
		}
	}


	void Awake()
	{
		// The last handler to wake becomes the shared instance, replacing any one the getter
		// created.
		_instance = this;
	}
	void Start()
	{
	}
	/// <summary>
	/// Fills the save slots from the stored array. Entries of 15 or more characters are split at
	/// index 15: for "Bridge         " plus the date text, the first 15 characters become the name
	/// and the rest the date. Shorter non-empty entries, such as the " " or "0" placeholders, show
	/// as new files. Empty entries leave their slot untouched.
	/// </summary>
	public void LoadFilesForSave()
	{
		if(tempGlow!=null)
			Destroy(tempGlow);
		
		loadScrollBar.value = 0;
	
		if(isMultiGame)
		{
			filesToLoad = PlayerPrefsX.GetStringArray("MultiFilesToLoad");
		}
		else
		{
			filesToLoad = PlayerPrefsX.GetStringArray("SingleFilesToLoad");
		}

		if(filesToLoad.Length>0)
		{
			print("LENGTH = "+filesToLoad.Length);
			print("SAVE LENGTH = "+saveSlots.Length);
			
			// Slot i mirrors entry i, so saveSlots needs at least as many items as the stored
			// array.
			for(int i = 0; i <filesToLoad.Length; i ++)
			{
				print ("FILE IS "+filesToLoad[i]+" L "+filesToLoad[i].Length);
				if(filesToLoad[i].Length>0)
				{
					if(filesToLoad[i].Length>=15)
					{
						string newName;
						string newDate;
						
						newName = filesToLoad[i].Substring(0,15);
						print(newName);
						newDate = filesToLoad[i].Remove(0,15);
						
						saveSlots[i].SetFileName(newName,newDate);
					}
					else
					{
						print("SET NEW FILE");
						saveSlots[i].SetNewFile();
					}
				}
				
			}
		}
		else
		{
			// With nothing stored, writes one single-space placeholder per slot, so later calls
			// find a full-size array. The slots themselves are not filled in this call.
			string[] s = new string[saveSlots.Length];
			for(int i =0; i < s.Length; i++)
			{
				s[i] = " ";
			}

			if(isMultiGame)
			{
				PlayerPrefsX.SetStringArray("MultiFilesToLoad",s);
			}
			else
			{
				PlayerPrefsX.SetStringArray("SingleFilesToLoad",s);
			}
		}

		if(loadPanel.activeSelf)
		{
			loadList.Reposition();
		}
		else
		{
			saveList.Reposition();
		}

		foreach(FileItem f in saveSlots)
		{
			f.OnUnselected();
		}

		// Slot 0 is selected 0.1 seconds later through Invoke, after the reposition and unselect
		// steps above.
		Invoke("SelectFirstSaveFileDelay",0.1f);
	}
	public void SelectFirstSaveFileDelay()
	{		
		OnFileSelected(saveSlots[0],saveSlots[0].newSaveFile);
	}
	/// <summary>
	/// Same flow as LoadFilesForSave, but it fills loadSlots and selects the first load slot.
	/// </summary>
	public void LoadFilesForLoad()
	{
		if(tempGlow!=null)
			Destroy(tempGlow);

		loadScrollBar.value = 0;
		if(isMultiGame)
		{
			filesToLoad = PlayerPrefsX.GetStringArray("MultiFilesToLoad");
		}
		else
		{
			filesToLoad = PlayerPrefsX.GetStringArray("SingleFilesToLoad");
		}


		if(filesToLoad.Length>0)
		{

			print("LENGTH = "+filesToLoad.Length);
			print("SAVE LENGTH = "+loadSlots.Length);

			
			for(int i = 0; i <filesToLoad.Length; i ++)
			{
				print ("FILE IS "+filesToLoad[i]+" L "+filesToLoad[i].Length);
				if(filesToLoad[i].Length>0)
				{
					if(filesToLoad[i].Length>=15)
					{
						string newName;
						string newDate;
						
						newName = filesToLoad[i].Substring(0,15);
						print(newName);
						newDate = filesToLoad[i].Remove(0,15);
						
						loadSlots[i].SetFileName(newName,newDate);
					}
					else
					{
						print("SET NEW FILE");
						loadSlots[i].SetNewFile();
					}
				}
				
			}
		}
		else
		{
			string[] s = new string[loadSlots.Length];
			for(int i =0; i < s.Length; i++)
			{
				s[i] = " ";
			}

			if(isMultiGame)
			{
				PlayerPrefsX.SetStringArray("MultiFilesToLoad",s);
			}
			else
			{
				PlayerPrefsX.SetStringArray("SingleFilesToLoad",s);
			}
		}

		if(loadPanel.activeSelf)
		{
			loadList.Reposition();
		}
		else
		{
			saveList.Reposition();
		}

		foreach(FileItem f in loadSlots)
		{
			f.OnUnselected();
		}

		Invoke("SelectFirstLoadFileDelay",0.1f);
	}
	public void SelectFirstLoadFileDelay()
	{		
		OnFileSelected(loadSlots[0],loadSlots[0].newSaveFile);
	}
	public void DeleteFiles()
	{
		// Does nothing when no slot is selected.
		if(currentFile!=null)
		{
			if(isMultiGame)
			{
				filesToLoad = PlayerPrefsX.GetStringArray("MultiFilesToLoad");
			}
			else
			{
				filesToLoad = PlayerPrefsX.GetStringArray("SingleFilesToLoad");
			}
			
			// Deletes the ES2 file named by the slot's entry and stores "0" in its place. That
			// marker is one character long, so later loads show a new file there and
			// OnOkSaveButton does not try to delete it again.
			ES2.Delete(filesToLoad[currentFile.slotID]);
			filesToLoad[currentFile.slotID] = "0";
			
			if(isMultiGame)
			{
				PlayerPrefsX.SetStringArray("MultiFilesToLoad",filesToLoad);
			}
			else
			{
				PlayerPrefsX.SetStringArray("SingleFilesToLoad",filesToLoad);
			}
			currentFile.SetNewFile();
		}
	}

	public void OpenSavePanel()
	{
		savePanel.SetActive(true);
		loadPanel.SetActive(false);
	}
	public void OpenLoadPanel()
	{
		print ("PIRN IN LOAD PANEL");
		savePanel.SetActive(false);
		loadPanel.SetActive(true);
	}

	/// <summary>
	/// Before saving, clears every recruitment option lock and every unit freeze in both armies. It
	/// then locks the first actor of each OPTIONS_UNLOCK consequence and freezes every actor of
	/// each UNITS_UNFREEZE consequence, so only entities that a condition later releases are stored
	/// locked or frozen.
	/// </summary>
	public void OnOkSaveButton()
	{
		print ("OWN SIDE IS "+ScenarioCreator.instance.editorScenario.GameState.OwnSide.ToString());
		List<RecruitmentOption> opts = ScenarioCreator.instance.editorScenario.GameState.FindAll<RecruitmentOption>();
		foreach(RecruitmentOption opt in opts)
		{
			opt.IsLocked = false;
		}

		foreach(Unit u in ScenarioCreator.instance.editorScenario.GameState.Armies[0].FindAll<Unit>())
		{
			u.IsFrozen = false;
		}
		foreach(Unit u in ScenarioCreator.instance.editorScenario.GameState.Armies[1].FindAll<Unit>())
		{
			u.IsFrozen = false;
		}

		List<Condition> conditions = ScenarioCreator.instance.editorScenario.GameState.ConditionSet.Conditions;
		foreach(Condition cond in conditions)
		{
			foreach(Consequence sm in cond.Consequences)
			{
				Consequence cons = (Consequence)sm;
				if(cons.Action == ConsequenceAction.OPTIONS_UNLOCK)
				{
					if(cons.Actors.Length>0)
					{
						// Actors are cast directly, so an OPTIONS_UNLOCK actor must be a
						// RecruitmentOption and each UNITS_UNFREEZE actor must be a Unit.
						RecruitmentOption o = (RecruitmentOption) cons.Actors[0];
						o.IsLocked = true;
					}
				}
				if(cons.Action == ConsequenceAction.UNITS_UNFREEZE)
				{
					foreach(XmlGameEntity u in cons.Actors)
					{
						Unit un = (Unit)u;
						un.IsFrozen = true;
					}
				}
			}
		}

		string currentSaveFile = string.Empty;

		if(currentFile!=null)
		{
			currentFile.OnUnselected();
		}
		string fileToSave = saveInput.value;

		// Pads the typed name with spaces to 15 characters so loading can split name from date at
		// index 15. For example, "Ardennes" (8 characters) gets 7 spaces.
		if(fileToSave.Length<15)
		{
			for(int i = fileToSave.Length;i<15; i++)
			{
				fileToSave +=" ";
			}
		}
		
		
		string[] s2;

		if(isMultiGame)
		{
			s2 = PlayerPrefsX.GetStringArray("MultiFilesToLoad");
		}
		else
		{
			s2 = PlayerPrefsX.GetStringArray("SingleFilesToLoad");
		}

		print ("CURRENT PLAYERPREF SIZE "+s2.Length);

		// Resizes the stored array to the slot count: extra entries are dropped and missing ones
		// become "0". For example, 2 stored entries and 4 slots keep entries 0 and 1 and set
		// entries 2 and 3 to "0".
		if(s2.Length!=saveSlots.Length)
		{
			string[] newArray = new string[saveSlots.Length];
			for(int i = 0; i<newArray.Length; i++)
			{
				newArray[i] = "0";
			}

			if(s2.Length>newArray.Length)
			{
				for(int i = 0; i <newArray.Length; i ++)
				{
					newArray[i] = s2[i];
				}
			}
			else
			{
				for(int i = 0; i < s2.Length; i++)
				{
					newArray[i] = s2[i];
				}
			}
			s2 = newArray;
		}	
		
		// The padded name plus the current time text serves as both the ES2 file name and the slot
		// entry.
		currentSaveFile = fileToSave + DateTime.Now.ToString();
		
		print ("SAVE SCENARIO AT "+currentSaveFile);
		
		// An entry longer than one character names an earlier save in this slot, and that ES2 file
		// is deleted before being replaced.
		if(s2[currentFile.slotID].Length >1)
		{
			ES2.Delete(s2[currentFile.slotID]);
		}
		s2[currentFile.slotID] = currentSaveFile;
		
		if(isMultiGame)
		{
			PlayerPrefsX.SetStringArray("MultiFilesToLoad",s2);
		}
		else
		{
			PlayerPrefsX.SetStringArray("SingleFilesToLoad",s2);
		}

		print ("OWN SIDE IS 1"+ScenarioCreator.instance.editorScenario.GameState.OwnSide.ToString());

		string s = ScenarioCreator.instance.GetScenarioString();
		print ("OWN SIDE IS 2"+ScenarioCreator.instance.editorScenario.GameState.OwnSide.ToString());

		print("ENTER IN SAVE");
		ES2.Save(s,currentSaveFile);
		// Reads the file back and compares it with the written XML. The result is only logged.
		if(ES2.Load<string>(currentSaveFile) == s)
		{
			Debug.Log("SAVED CORRECTLY");
		}
		else
		{
			Debug.Log("SAVE FILE CORRUPTED");
		}
		print("ENTER IN SAVE");
		print ("XML IS "+s);

		// Passes the raw, unpadded input to the menu manager.
		MenuManager.instance.OnSaveScenario(saveInput.value);
		TurnOnSaveFeedback();
	
	}

	/// <summary>
	/// Rebuilds the ES2 key from the selected slot's name and date. Names of one character or less,
	/// as placeholders give, are ignored.
	/// </summary>
	public void OnOkLoadButton()
	{
		if(currentFile!=null && currentFile.fileName.Length>1)
		{
			string nameToLoad = currentFile.fileName + currentFile.date;

			if(nameToLoad.Length>5)
			{			
				print("FILE TO LOAD "+ES2.Load<string>(nameToLoad));
				// Without playSaved, the XML goes into the scenario editor. With it, a fresh
				// Scenario is parsed for PanelQuickMenu and the FieldMain level loads with the
				// fade transition.
				if(!playSaved)
				{
					ScenarioCreator.instance.LoadScenario(ES2.Load<string>(nameToLoad));
					MenuManager.instance.OnLoadScenario();
					print ("XML LOADED IS "+ScenarioCreator.instance.GetScenarioString());
				}
				else 
				{
					string s = ES2.Load<string>(nameToLoad);
					PanelQuickMenu.Scenario = new Scenario();
					PanelQuickMenu.Scenario.LoadFromXml(s);
					SMSceneManager manager = GameEnvironment.Instance.SceneManager;
					manager.LoadLevel("FieldMain", "Transitions/SMFadeTransition");
				}
			}
			
			
			// Feedback shows for any selected named slot, even when the length check above skipped
			// loading.
			TurnOnLoadFeedback();
		}
	}
	/// <summary>
	/// Unlike OnOkLoadButton, this replaces the editor's scenario object with one parsed from the
	/// selected file and closes the panel without feedback.
	/// </summary>
	public void OnLoadGameStateButton()
	{
		if(currentFile!=null && currentFile.fileName.Length>1)
		{
			string nameToLoad = currentFile.fileName + currentFile.date;
			
			if(nameToLoad.Length>5)
			{			
				print("FILE TO LOAD "+ES2.Load<string>(nameToLoad));
	
				ScenarioCreator.instance.editorScenario = new Scenario();
				ScenarioCreator.instance.editorScenario.LoadFromXml(ES2.Load<string>(nameToLoad));

				MenuManager.instance.OnCloseSaveLoad();
				print ("XML LOADED IS "+ScenarioCreator.instance.GetScenarioString());
			}
			
		}
	}
	
	public void OnClosePanel()
	{
		ClearPanel();
		MenuManager.instance.OnCloseSaveLoad();
	}
	
	/// <summary>
	/// Selecting the current slot again does nothing. On the load panel only the label updates. On
	/// the save panel the slot name fills the input, and for an existing file its name plus date is
	/// kept in previousSaveFile. Then the old glow is replaced by a new one under the visible list,
	/// placed 233 units to the right of the slot item.
	/// </summary>
	public void OnFileSelected(FileItem fl, bool newFile)
	{
		if(currentFile == null || currentFile != fl)
		{
			if(currentFile !=null)
			{
				currentFile.OnUnselected();
			}
			 currentFile = fl;
			
			if(loadPanel.activeSelf)
			{
				loadLabel.text = fl.fileName;
			}
			else 
			{
				onNewFile = newFile;
				if(!newFile)
				{
					// Only logs when the stored name and the slot's displayed label differ.
					if(fl.fileName != fl.fileLabel.text)
					{
						Debug.Log("SAVE NAME CORRUPTED");
					}
					saveInput.value = fl.fileName;
					previousSaveFile = fl.fileName+fl.date;
				}
				else
				{
					saveInput.value = fl.fileName;
					saveInput.isSelected = true;
				}
				slotLabel.text = fl.IDLabel.text;
			}
			if(tempGlow!=null)
				Destroy(tempGlow);

			tempGlow = (GameObject)Instantiate(glowFile, fl.transform.localPosition, Quaternion.identity);
			if(loadPanel.activeSelf)
			{
				tempGlow.transform.parent = loadList.transform;
			}
			else
			{
				tempGlow.transform.parent = saveList.transform;
			}
			tempGlow.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			tempGlow.transform.localPosition = fl.transform.localPosition + new Vector3(233.0f,0.0f,0.0f);
		}
	}
	
	#region UTILITYS
	/// <summary>
	/// Copies filesToLoad without the entry at index, shifting later entries down. newLength must
	/// be at most filesToLoad.Length minus 1.
	/// </summary>
	private string[] ShiftDelete(int index, int newLength)
	{
		string[] s = new string[newLength];
		for(int i = 0; i < index; i ++)
		{
			s[i] = filesToLoad[i];
			print ("INDEX "+i+"STRING "+s[i]);
		}
		for(int i = index; i < newLength; i++)
		{
			s[i] = filesToLoad[i+1];
			print ("INDEX "+i+"STRING "+s[i]);
		}
		return s;
	}
	/// <summary>
	/// Copies filesToLoad one place up, leaving index 0 null. newLength must be greater than
	/// filesToLoad.Length.
	/// </summary>
	private string[] ShiftSave(int newLength)
	{
		string[] s = new string[newLength];
		for(int i = 0; i < filesToLoad.Length; i ++)
		{
			s[i+1] = filesToLoad[i];
		}
		return s;
	}
	/// <summary>
	/// Destroys the glow and every FileItem tracked in files, and clears the selection.
	/// </summary>
	private void ClearPanel()
	{
		if(tempGlow!=null)
			Destroy(tempGlow);

		currentFile = null;
		foreach(FileItem f in files)
		{
			Destroy(f.gameObject);
		}
		files.Clear();
	}
	/// <summary>
	/// Repositions whichever list is visible and selects the first tracked file as an existing one.
	/// </summary>
	private void RepositionGrid()
	{
		if(loadPanel.activeSelf)
		{
			loadList.Reposition();
		}
		if(savePanel.activeSelf) 
		{
			saveList.Reposition();
		}
		if(files.Count>0)
		{
			OnFileSelected(files[0],false);
		}
	}
	/// <summary>
	/// Shows the save confirmation for two seconds, after which Invoke calls TurnOffSaveFeedback to
	/// hide it.
	/// </summary>
	public void TurnOnSaveFeedback()
	{
		saveFeedbackPanel.SetActive(true);
		Invoke("TurnOffSaveFeedback",2.0f);
	}
	public void TurnOffSaveFeedback()
	{
		saveFeedbackPanel.SetActive(false);
	}
	/// <summary>
	/// Shows the load confirmation for two seconds, after which Invoke calls TurnOffLoadFeedback to
	/// hide it.
	/// </summary>
	public void TurnOnLoadFeedback()
	{
		loadFeedbackPanel.SetActive(true);
		Invoke("TurnOffLoadFeedback",2.0f);
	}
	public void TurnOffLoadFeedback()
	{
		loadFeedbackPanel.SetActive(false);
	}
	#endregion
}
