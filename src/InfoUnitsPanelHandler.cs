/*
 * Drives an info screen where tab buttons slide one list panel at a time into view, and tapping a
 * unit sprite shows that unit in a wiki window. Each tab handler highlights its button by swapping
 * "off" and "on" in sprite names. It then opens its panel, closes it if it is already shown, or
 * closes the current one and chains to OpenNewPanel through an iTween completion callback. The
 * busy flag blocks further tab presses until PanelIsOpen clears it, and infoBusy guards the
 * slide-out and slide-in of the info panel. Taps arrive through an InputEditor event that is
 * subscribed only while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfoUnitsPanelHandler : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; the instance getter fills it with a newly built component when it is still
	/// null.
	/// </summary>
	private static InfoUnitsPanelHandler _instance;

	public cInputEditor InputEditor;

	public GameObject unitListPanelGER;

	public GameObject unitListPanelUSA;

	public GameObject unitListPanelENG;

	public GameObject unitListPanelFRA;

	public GameObject unitListPanelBOOK;

	public GameObject Panel_Rules;

	public GameObject infoUnitPanel;

	public UIButton[] buttons;

	public UIAtlas[] atlases;

	public UIPanel Panel_WinInfo_Unit;

	/// <summary>
	/// Panel currently shown, or null when none is; each tab compares it with its own panel to
	/// choose between open, close and swap.
	/// </summary>
	private GameObject lastPanelOn;

	/// <summary>
	/// Incoming panel held while CloseLastPanel's tween runs, then consumed by OpenNewPanel.
	/// </summary>
	private GameObject newPanel;

	private bool unitListOpen;

	private bool infoPanelOpen;

	private RaycastHit hit;

	private Ray ray;

	/// <summary>
	/// True from a tab press until PanelIsOpen runs; while it is set, every tab handler returns
	/// without acting, so two panel tweens never start on top of each other.
	/// </summary>
	private bool busy;

	/// <summary>
	/// Set while the info panel is moving, and cleared by OpenPanelDone when the slide-in tween
	/// ends.
	/// </summary>
	private bool infoBusy;

	private ShowInfoHandler infoHandler;

	/// <summary>
	/// Holds OnOpenInfoPanel's arguments while the info panel slides out, so ReopenInfoPanel can
	/// apply them once that tween completes.
	/// </summary>
	private string tempAtlas;

	private string tempSprite;

	private string tempSpriteBack;

	private string tempName;

	private string tempInfo;

	private List<string[]> tempSkills;

	/// <summary>
	/// Button whose sprite name currently carries "on"; each tab handler turns it back to "off"
	/// before highlighting its own button.
	/// </summary>
	private UIButton actualButton;

	/// <summary>
	/// Last tapped unit, which loses its glow when another unit is tapped.
	/// </summary>
	private SelectableUnit unitSelected;

	/// <summary>
	/// Returns the instance registered in Awake; if there is none, it logs a warning and creates a
	/// GameObject carrying this component.
	/// </summary>
	public static InfoUnitsPanelHandler instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning((object)"No InfoUnitsPanelHandler component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details.");
				GameObject gameObject = new GameObject();
				gameObject.name = "InfoUnitsPanelHandler";
				gameObject.AddComponent<InfoUnitsPanelHandler>();
				_instance = gameObject.GetComponent<InfoUnitsPanelHandler>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Registers the singleton, hides the BOOK panel, opens the GER tab as the default view and
	/// schedules LaunchFirstUnit. Because busy starts false and lastPanelOn starts null,
	/// OnButtonGER takes its open branch here.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		infoHandler = infoUnitPanel.GetComponent<ShowInfoHandler>();
		unitListPanelBOOK.gameObject.SetActive(false);
		OnButtonGER();
		StartCoroutine(LaunchFirstUnit());
	}

	/// <summary>
	/// Branches on lastPanelOn. With no panel open, it slides GER in to x = -328. With another
	/// panel open, it closes that panel and lets OpenNewPanel bring GER in. With GER already open,
	/// it slides GER out to x = -820. Every branch sets busy and leaves clearing it to a later
	/// callback.
	/// </summary>
	public void OnButtonGER()
	{
		print("IN BUTTON GER");
		if (!busy)
		{
			if (actualButton != null)
			{
				// Replace changes every "on" substring, so "btn_on" becomes "btn_off".
				actualButton.normalSprite = actualButton.normalSprite.Replace("on", "off");
				print("CANGE BUTTON " + actualButton.normalSprite);
			}
			actualButton = buttons[0];
			buttons[0].normalSprite = buttons[0].normalSprite.Replace("off", "on");
			print("CANGE BUTTON 2 " + actualButton.normalSprite);
			if (lastPanelOn != null)
			{
				if (lastPanelOn != unitListPanelGER)
				{
					busy = true;
					newPanel = unitListPanelGER;
					CloseLastPanel();
				}
				else
				{
					busy = true;
					// Clearing lastPanelOn records that no panel is shown, so the next press on
					// any tab takes the open branch.
					lastPanelOn = null;
					iTween.MoveTo(unitListPanelGER, iTween.Hash("position", new Vector3(-820f, 84f, 0f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "onComplete", "PanelIsOpen"));
				}
			}
			else
			{
				busy = true;
				unitListPanelGER.SetActive(true);
				lastPanelOn = unitListPanelGER;
				iTween.MoveTo(unitListPanelGER, iTween.Hash("position", new Vector3(-328f, 84f, 0f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "onComplete", "PanelIsOpen"));
			}
		}
	}

	/// <summary>
	/// Same flow as OnButtonGER, using buttons[1] and the USA panel.
	/// </summary>
	public void OnButtonUSA()
	{
		if (!busy)
		{
			if (actualButton != null)
			{
				actualButton.normalSprite = actualButton.normalSprite.Replace("on", "off");
			}
			actualButton = buttons[1];
			buttons[1].normalSprite = buttons[1].normalSprite.Replace("off", "on");
			if (lastPanelOn != null)
			{
				if (lastPanelOn != unitListPanelUSA)
				{
					print("CLOSE OLD OPEN NEW");
					busy = true;
					newPanel = unitListPanelUSA;
					CloseLastPanel();
				}
				else
				{
					busy = true;
					lastPanelOn = null;
					iTween.MoveTo(unitListPanelUSA, iTween.Hash("position", new Vector3(-820f, 84f, 0f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "onComplete", "PanelIsOpen"));
				}
			}
			else
			{
				busy = true;
				unitListPanelUSA.SetActive(true);
				lastPanelOn = unitListPanelUSA;
				iTween.MoveTo(unitListPanelUSA, iTween.Hash("position", new Vector3(-328f, 84f, 0f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "onComplete", "PanelIsOpen"));
			}
		}
	}

	/// <summary>
	/// Same flow as OnButtonGER, using buttons[2] and the ENG panel.
	/// </summary>
	public void OnButtonENG()
	{
		if (!busy)
		{
			if (actualButton != null)
			{
				actualButton.normalSprite = actualButton.normalSprite.Replace("on", "off");
			}
			actualButton = buttons[2];
			buttons[2].normalSprite = buttons[2].normalSprite.Replace("off", "on");
			if (lastPanelOn != null)
			{
				if (lastPanelOn != unitListPanelENG)
				{
					print("CLOSE OLD OPEN NEW");
					busy = true;
					newPanel = unitListPanelENG;
					CloseLastPanel();
				}
				else
				{
					busy = true;
					lastPanelOn = null;
					iTween.MoveTo(unitListPanelENG, iTween.Hash("position", new Vector3(-820f, 84f, 0f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "onComplete", "PanelIsOpen"));
				}
			}
			else
			{
				busy = true;
				unitListPanelENG.SetActive(true);
				lastPanelOn = unitListPanelENG;
				iTween.MoveTo(unitListPanelENG, iTween.Hash("position", new Vector3(-328f, 84f, 0f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "onComplete", "PanelIsOpen"));
			}
		}
	}

	/// <summary>
	/// Closes the unit wiki window first. Unlike the other tabs, the BOOK panel is toggled with
	/// SetActive rather than tweened, so StopBusy stands in for the tween callback and clears busy
	/// after 0.5 s.
	/// </summary>
	public void OnButtonBOOK()
	{
		if (!busy)
		{
			vWinInfo_Unit_Wiki unitWiki = Panel_WinInfo_Unit.GetComponent<vWinInfo_Unit_Wiki>();
			unitWiki.Close();
			if (actualButton != null)
			{
				actualButton.normalSprite = actualButton.normalSprite.Replace("on", "off");
			}
			actualButton = buttons[3];
			buttons[3].normalSprite = buttons[3].normalSprite.Replace("off", "on");
			if (lastPanelOn != null)
			{
				if (lastPanelOn != unitListPanelBOOK)
				{
					print("CLOSE OLD OPEN NEW");
					busy = true;
					newPanel = unitListPanelBOOK;
					CloseLastPanel();
					// The BOOK panel is shown at once, while OpenNewPanel still runs for it once
					// the outgoing panel's close step finishes.
					unitListPanelBOOK.SetActive(true);
					StartCoroutine(StopBusy());
				}
				else
				{
					busy = true;
					lastPanelOn = null;
					Panel_Rules.GetComponent<vWinInfoRules>().Close();
					unitListPanelBOOK.SetActive(false);
					StartCoroutine(StopBusy());
				}
			}
			else
			{
				busy = true;
				unitListPanelBOOK.SetActive(true);
				lastPanelOn = unitListPanelBOOK;
				StartCoroutine(StopBusy());
			}
		}
	}

	/// <summary>
	/// The 0.5 s wait matches the tween time the other tabs use before busy is cleared.
	/// </summary>
	private IEnumerator StopBusy()
	{
		yield return new WaitForSeconds(0.5f);
		PanelIsOpen();
	}

	public void OnButtonFRA()
	{
	}

	public void OnButtonRUS()
	{
	}

	/// <summary>
	/// Leaves this screen for the MainMenu scene with a fade transition.
	/// </summary>
	public void OnBackButton()
	{
		SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
		sceneManager.LoadLevel("MainMenu", "Transitions/SMFadeTransitionNormal");
	}

	/// <summary>
	/// Needs lastPanelOn and newPanel to be set. A panel named "Panel_Topics" is not tweened: its
	/// rules window is closed, the panel is deactivated and OpenNewPanel runs immediately. Any
	/// other panel slides out to x = -820, and OpenNewPanel runs as that tween's oncomplete.
	/// </summary>
	private void CloseLastPanel()
	{
		if (lastPanelOn.name != "Panel_Topics")
		{
			iTween.MoveTo(lastPanelOn, iTween.Hash("position", new Vector3(-820f, 84f, 0f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "oncomplete", "OpenNewPanel"));
			return;
		}
		vWinInfoRules rules = Panel_Rules.GetComponent<vWinInfoRules>();
		rules.Close();
		lastPanelOn.gameObject.SetActive(false);
		OpenNewPanel();
	}

	/// <summary>
	/// Deactivates the outgoing panel, then activates and records the incoming one. It slides the
	/// new panel in to x = -328, unless the panel is "Panel_Topics", which is shown directly and
	/// clears busy at once.
	/// </summary>
	private void OpenNewPanel()
	{
		lastPanelOn.SetActive(false);
		newPanel.SetActive(true);
		lastPanelOn = newPanel;
		if (lastPanelOn.name != "Panel_Topics")
		{
			iTween.MoveTo(newPanel, iTween.Hash("position", new Vector3(-328f, 84f, 0f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "onComplete", "PanelIsOpen"));
			return;
		}
		lastPanelOn.gameObject.SetActive(true);
		PanelIsOpen();
	}

	/// <summary>
	/// Tween completion target that ends the busy period; iTween finds it by the method-name string
	/// passed in each hash, so renaming it stops busy from ever clearing after tweens.
	/// </summary>
	private void PanelIsOpen()
	{
		busy = false;
	}

	/// <summary>
	/// If the info panel is closed, it fills the panel and slides it to x = 348. If the panel is
	/// open with a different sprite, it stores the new data, slides the panel out to x = 1230, and
	/// ReopenInfoPanel refills it and slides it back. Calls made while infoBusy is set, or for the
	/// sprite already shown, are dropped.
	/// </summary>
	private void OnOpenInfoPanel(string spriteName, string spriteNameBack, string spriteAtlas, string unitName, string unitInfo, List<string[]> skills)
	{
		print("ATLAS IS " + spriteAtlas);
		if (!infoPanelOpen && !infoBusy)
		{
			infoPanelOpen = true;
			infoBusy = true;
			infoHandler.SetItemSprite(spriteName, spriteNameBack, spriteAtlas, unitName, unitInfo, skills);
			iTween.MoveTo(infoUnitPanel, iTween.Hash("position", new Vector3(348f, 290f, -360f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "oncomplete", "OpenPanelDone"));
		}
		else if (infoHandler.itemX.spriteName != spriteName && !infoBusy)
		{
			infoBusy = true;
			tempAtlas = spriteAtlas;
			tempSprite = spriteName;
			tempSpriteBack = spriteNameBack;
			tempName = unitName;
			tempInfo = unitInfo;
			tempSkills = skills;
			iTween.MoveTo(infoUnitPanel, iTween.Hash("position", new Vector3(1230f, 290f, -360f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "oncomplete", "ReopenInfoPanel"));
		}
	}

	/// <summary>
	/// Runs when the slide-out tween completes. Afterwards it empties the stored strings, while
	/// tempAtlas and tempSkills keep their values.
	/// </summary>
	private void ReopenInfoPanel()
	{
		infoHandler.SetItemSprite(tempSprite, tempSpriteBack, tempAtlas, tempName, tempInfo, tempSkills);
		tempSprite = string.Empty;
		tempSpriteBack = string.Empty;
		tempName = string.Empty;
		tempInfo = string.Empty;
		iTween.MoveTo(infoUnitPanel, iTween.Hash("position", new Vector3(348f, 290f, -360f), "time", 0.5f, "islocal", true, "oncompletetarget", base.gameObject, "oncomplete", "OpenPanelDone"));
	}

	private void OpenPanelDone()
	{
		infoBusy = false;
	}

	/// <summary>
	/// Maps each enum value to a fixed slot in atlases, and unlisted values return null. The array
	/// needs at least nine entries, because UnitGE2_BACK reads index 8.
	/// </summary>
	public UIAtlas GetAtlas(AtlasEnum atlasName)
	{
		print("GET ATLAS " + atlasName);
		switch (atlasName)
		{
		case AtlasEnum.UnitGER:
			return atlases[0];
		case AtlasEnum.UnitUSA:
			return atlases[1];
		case AtlasEnum.UnitGE2:
			return atlases[2];
		case AtlasEnum.UnitENG:
			return atlases[3];
		case AtlasEnum.UnitENG_BACK:
			return atlases[4];
		case AtlasEnum.UnitGER_BACK:
			return atlases[5];
		case AtlasEnum.UnitUSA_BACK:
			return atlases[6];
		case AtlasEnum.UnitGE2_BACK:
			return atlases[8];
		default:
			return null;
		}
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable means taps reach this handler only while it
	/// is enabled.
	/// </summary>
	protected void OnEnable()
	{
		InputEditor.Event_SimpleTap += MyInput2Base_Event_SimpleTap;
	}

	protected void OnDisable()
	{
		InputEditor.Event_SimpleTap -= MyInput2Base_Event_SimpleTap;
	}

	protected void OnDestroy()
	{
		InputEditor.Event_SimpleTap -= MyInput2Base_Event_SimpleTap;
	}

	/// <summary>
	/// Casts a ray from the first camera through the tap point and handles only hits tagged
	/// "UnitItem". The previous selection loses its glow and the new one glows. A Unit whose Src is
	/// the selectable's spriteName is then shown in the wiki window, using the same steps as
	/// LaunchFirstUnit.
	/// </summary>
	private void MyInput2Base_Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		print("TEST SIMPLE TAP");
		ray = Camera.allCameras[0].ScreenPointToRay(g.position);
		if (Physics.Raycast(ray, out hit))
		{
			print("COLLIDER LAYER " + hit.transform.name + "^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^");
			if (hit.collider.tag == "UnitItem")
			{
				print("COLLIDE UNI ");
				UISprite sprite = hit.collider.GetComponent<UISprite>();
				print("ATLAS NAME IS " + sprite.atlas.ToString());
				if (unitSelected != null)
				{
					unitSelected.OnUnGlow();
				}
				SelectableUnit selectable = hit.collider.GetComponent<SelectableUnit>();
				unitSelected = selectable;
				selectable.OnGlow();
				Unit unit = new Unit();
				unit.Src = selectable.spriteName;
				vWinInfo_Unit_Wiki unitWiki = Panel_WinInfo_Unit.GetComponent<vWinInfo_Unit_Wiki>();
				unitWiki.gameObject.SetActive(true);
				unitWiki.enabled = true;
				cGameUnit gameUnit = unitWiki.gameObject.GetComponent<cGameUnit>();
				gameUnit.Setup_FORINFOUNTIS(0, unit);
				unitWiki.gameObject.SetActive(true);
				unitWiki.ShowUnit_INFOUNITS(gameUnit);
			}
		}
	}

	/// <summary>
	/// Waits 0.25 s after Awake, then shows "GE_COMMAND_HANZ" as the initial wiki entry, before any
	/// tap.
	/// </summary>
	private IEnumerator LaunchFirstUnit()
	{
		yield return new WaitForSeconds(0.25f);
		Unit unit = new Unit();
		unit.Src = "GE_COMMAND_HANZ";
		vWinInfo_Unit_Wiki comTemp = Panel_WinInfo_Unit.GetComponent<vWinInfo_Unit_Wiki>();
		comTemp.gameObject.SetActive(true);
		comTemp.enabled = true;
		cGameUnit cScript = comTemp.gameObject.GetComponent<cGameUnit>();
		cScript.Setup_FORINFOUNTIS(0, unit);
		comTemp.gameObject.SetActive(true);
		comTemp.ShowUnit_INFOUNITS(cScript);
	}
}
