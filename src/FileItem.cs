using UnityEngine;

/// <summary>
/// One save slot of the scenario editor's save / load lists. slotID is the slot's index in the
/// stored file list; a slot holds either a saved file (its 15-character padded name and the date
/// after it) or nothing (newSaveFile). A click selects it in the SaveLoadHandler.
/// </summary>
public class FileItem : MonoBehaviour {

	public int slotID;
	public UILabel IDLabel;
	public UILabel fileLabel;
	public UILabel dateLabel;

	[System.NonSerialized]
	public string fileName = string.Empty;
	[System.NonSerialized]
	public string date = string.Empty;
	[System.NonSerialized]
	public bool newSaveFile = true;

	public void SetFileName(string n, string d)
	{
		fileName = n;
		date = d;
		newSaveFile = false;
		fileLabel.text = n;
		dateLabel.text = d;
	}

	/// <summary>
	/// An empty slot: no name, so the load buttons skip it and saving asks for a new name.
	/// </summary>
	public void SetNewFile()
	{
		fileName = string.Empty;
		date = string.Empty;
		newSaveFile = true;
		fileLabel.text = string.Empty;
		dateLabel.text = string.Empty;
	}

	void OnClick()
	{
		SaveLoadHandler.instance.OnFileSelected(this, newSaveFile);
	}

	/// <summary>
	/// The selection glow belongs to SaveLoadHandler, which destroys it itself; the slot keeps its
	/// labels.
	/// </summary>
	public void OnUnselected()
	{
	}
}
