using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The victory panel of the editor: the scenario's events (0 the primary, 1 the secondary, 2 to 9
/// the extra ones), each one condition or a pair of conditions sharing its Name (the event number).
/// A condition type picked in the pop-up list opens that type's panel for the next free event; an
/// event button (named with the event number at its end) opens its event again. The type panels
/// add their conditions to the scenario and hand them back through ApproveCondition, or give up
/// through OnBack.
/// </summary>
public class ConditionPanelManager : MonoBehaviour {

	private static ConditionPanelManager _instance;
	public static ConditionPanelManager instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning("No ConditionPanelManager component in scene. Creating one now.");
				GameObject go = new GameObject();
				go.name = "ConditionPanelManager";
				go.AddComponent<ConditionPanelManager>();
				_instance = go.GetComponent<ConditionPanelManager>();
			}
			return _instance;
		}
	}

	const int maxEvents = 10;

	public PointsHandler pointsPanel;
	public SurvivePanelHandler survivePanel;
	public EliminateUnitHandler eliminatePanel;
	public GameObject eventListPanel;
	public UILabel[] eventLabels;
	public UIPopupList conditionTypeList;
	/// <summary>
	/// First box: the new condition is the German side's; second box: the Allies'.
	/// </summary>
	public ToggleFix germanSide;

	private List<Condition>[] events = new List<Condition>[maxEvents];
	private int currentEvent;
	private GameObject openPanel;

	/// <summary>
	/// The panel is in the scene from the start, so the scenario builder finds it, and hides
	/// itself until the victory button drops it.
	/// </summary>
	void Awake()
	{
		_instance = this;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills the pop-up with the condition types the editor has panels for; points, which pit the
	/// two sides against each other, only in multiplayer scenarios.
	/// </summary>
	public void SetPopUpList()
	{
		conditionTypeList.items.Clear();
		conditionTypeList.items.Add(ConditionAction.ELIMINATE.ToString());
		conditionTypeList.items.Add(ConditionAction.SURVIVE.ToString());
		if (ScenarioCreator.instance.editorScenario.GameState.IsMultiplayer)
		{
			conditionTypeList.items.Add(ConditionAction.POINTS.ToString());
		}
	}

	/// <summary>
	/// The pop-up's change handler: a new condition of the picked type for the next free event.
	/// </summary>
	public void OnConditionTypeSelected()
	{
		int free = System.Array.FindIndex(events, e => e == null);
		if (free < 0 || string.IsNullOrEmpty(conditionTypeList.value))
			return;
		ConditionAction action = (ConditionAction)System.Enum.Parse(typeof(ConditionAction), conditionTypeList.value);
		PlayerSide side = germanSide.value ? PlayerSide.GERMAN : PlayerSide.ALLIES;
		OpenPanel(action, side, free, null);
	}

	/// <summary>
	/// An event button: opens its event's conditions in their type's panel.
	/// </summary>
	public void OnEventButton()
	{
		string buttonName = UIButton.current.name;
		int index = buttonName[buttonName.Length - 1] - '0';
		if (index < 0 || index >= maxEvents || events[index] == null)
			return;
		Condition first = events[index][0];
		OpenPanel(first.Action, first.PlayerSide, index, events[index]);
	}

	/// <summary>
	/// The type panel gets its side and event before it shows, as its OnEnable counts that side's units.
	/// </summary>
	private void OpenPanel(ConditionAction action, PlayerSide side, int eventIndex, List<Condition> conds)
	{
		currentEvent = eventIndex;
		if (action == ConditionAction.POINTS)
		{
			openPanel = pointsPanel.gameObject;
			pointsPanel.SetSide(side);
			pointsPanel.SetNumEvent(eventIndex);
			openPanel.SetActive(true);
			if (conds != null)
				pointsPanel.LoadCondition(conds);
		}
		else if (action == ConditionAction.SURVIVE)
		{
			openPanel = survivePanel.gameObject;
			survivePanel.SetSide(side);
			survivePanel.SetNumEvent(eventIndex);
			openPanel.SetActive(true);
			if (conds != null)
				survivePanel.LoadCondition(conds[0]);
		}
		else if (action == ConditionAction.ELIMINATE)
		{
			openPanel = eliminatePanel.gameObject;
			eliminatePanel.SetSide(side);
			eliminatePanel.SetNumEvent(eventIndex);
			openPanel.SetActive(true);
			if (conds != null)
				eliminatePanel.LoadCondition(conds[0]);
		}
		else
		{
			return;
		}
		eventListPanel.SetActive(false);
	}

	public void ApproveCondition(Condition cond)
	{
		cond.Name = currentEvent.ToString();
		events[currentEvent] = new List<Condition>() { cond };
		ShowEvent(currentEvent);
		OnBack();
	}

	public void ApproveCondition(List<Condition> conds)
	{
		List<Condition> pair = new List<Condition>();
		foreach (Condition c in conds)
		{
			c.Name = currentEvent.ToString();
			pair.Add(c);
		}
		events[currentEvent] = pair;
		ShowEvent(currentEvent);
		OnBack();
	}

	/// <summary>
	/// Closes the open type panel and shows the event list again.
	/// </summary>
	public void OnBack()
	{
		if (openPanel != null)
		{
			openPanel.SetActive(false);
			openPanel = null;
		}
		eventListPanel.SetActive(true);
	}

	public void DeleteAllCondition()
	{
		for (int i = 0; i < maxEvents; i++)
		{
			events[i] = null;
			ShowEvent(i);
		}
	}

	public void LoadConditionFromGameState(Condition cond, int id)
	{
		events[id] = new List<Condition>() { cond };
		ShowEvent(id);
	}

	/// <summary>
	/// A pair is kept German first, the order the points panel edits it in.
	/// </summary>
	public void LoadConditionFromGameState(Condition cond, Condition cond2, int id)
	{
		if (cond.PlayerSide == PlayerSide.GERMAN)
			events[id] = new List<Condition>() { cond, cond2 };
		else
			events[id] = new List<Condition>() { cond2, cond };
		ShowEvent(id);
	}

	/// <summary>
	/// Drops the events whose conditions are no longer in the scenario (for example after all
	/// conditions were deleted) and refreshes every event label.
	/// </summary>
	public void ConvalidateConditions()
	{
		List<Condition> inScenario = ScenarioCreator.instance.editorScenario.GameState.ConditionSet.Conditions;
		for (int i = 0; i < maxEvents; i++)
		{
			if (events[i] != null && !events[i].TrueForAll(c => inScenario.Contains(c)))
			{
				events[i] = null;
			}
			ShowEvent(i);
		}
	}

	private void ShowEvent(int i)
	{
		if (eventLabels == null || i >= eventLabels.Length)
			return;
		if (events[i] == null)
			eventLabels[i].text = string.Empty;
		else if (events[i].Count > 1)
			eventLabels[i].text = events[i][0].Action.ToString();
		else
			eventLabels[i].text = events[i][0].Action + " (" + events[i][0].PlayerSide + ")";
	}
}
