using UnityEngine;
using System.Collections;

/// <summary>
/// Decides when the editor's map takes input, and holds the recruitment pick: the recruit tile
/// selected in a side's box and the option counter picked up in the counter panel. A tap on one of
/// that tile's areas then puts the option there.
/// - SetActiveController: the map takes input once a scenario is open (new or loaded).
/// - ActiveClick: input is off while a scenario is being built.
/// - SetOnNGUI: a menu button was pressed; a tap of the touch that pressed it does not reach the
///   map. The next touch clears it.
/// </summary>
public class ControllerManager : MonoBehaviour {

	private static ControllerManager _instance;
	public static ControllerManager instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning("No ControllerManager component in scene. Creating one now.");
				GameObject go = new GameObject();
				go.name = "ControllerManager";
				go.AddComponent<ControllerManager>();
				_instance = go.GetComponent<ControllerManager>();
			}
			return _instance;
		}
	}

	private bool isActive;
	private bool clickActive = true;
	private bool onNGUI;

	private RecruitTileHandler currentRecruitTile;
	private DraggableOption selectedOption;
	private cInputEditor input;

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		input = cInputEditor.instance;
		input.Event_SimpleTap += OnSimpleTap;
	}

	void OnDestroy()
	{
		if (input != null)
			input.Event_SimpleTap -= OnSimpleTap;
	}

	public void SetActiveController(bool b)
	{
		isActive = b;
	}

	public void ActiveClick(bool b)
	{
		clickActive = b;
	}

	public void SetOnNGUI(bool b)
	{
		onNGUI = b;
	}

	/// <summary>
	/// Asked by the editor's state machine before it hands a gesture to its state.
	/// </summary>
	public bool AcceptsMapInput(bool isTap)
	{
		if (isTap && onNGUI)
			return false;
		return isActive && clickActive;
	}

	/// <summary>
	/// A new touch began, so it did not press a menu button (yet).
	/// </summary>
	public void OnNewTouch()
	{
		onNGUI = false;
	}

	public void TurnSelectionArea()
	{
		GameState_Manager.instance.GoToState(GameState_Manager.instance.S_GameStateAreaSelection);
	}

	public void SetCurrentRecruitTile(RecruitTileHandler tile)
	{
		UnSelectRecruitOption();
		currentRecruitTile = tile;
	}

	public void ClearRecruitTile()
	{
		UnSelectRecruitOption();
		currentRecruitTile = null;
	}

	/// <summary>
	/// Picks up an option counter and lights the selected tile's areas that can take it. Without a
	/// selected tile there is nowhere to put it, so nothing is picked.
	/// </summary>
	public void SelectRecruitOption(DraggableOption option)
	{
		UnSelectRecruitOption();
		if (currentRecruitTile == null)
			return;
		selectedOption = option;
		option.OnGlow();
		currentRecruitTile.HighLightAreas(option.GetOptionReference());
	}

	public void UnSelectRecruitOption()
	{
		if (selectedOption != null)
		{
			selectedOption.TurnOffGlow();
			selectedOption = null;
		}
		if (currentRecruitTile != null)
		{
			currentRecruitTile.HighLightOFF();
		}
	}

	/// <summary>
	/// With an option picked up, a tap on an area of the selected tile that fits the option and
	/// that the side can pay for puts the option there and takes its counter out of the panel.
	/// </summary>
	private void OnSimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (selectedOption == null || currentRecruitTile == null || !clickActive)
			return;

		Ray ray = Camera.allCameras[0].ScreenPointToRay(g.position);
		foreach (RaycastHit hit in Physics.RaycastAll(ray, 100000000f))
		{
			UnitRecruitArea area = hit.collider.GetComponent<UnitRecruitArea>();
			if (area == null)
				continue;
			int index = System.Array.IndexOf(currentRecruitTile.recruitAreas, area);
			if (index < 0)
				continue;

			RecruitmentOption option = selectedOption.GetOptionReference();
			RecruitmentTile tile = currentRecruitTile.GetTileReference();
			if (index >= tile.RecruitmentSlots.Count || !option.IsCompatibleWith(tile.RecruitmentSlots[index]))
				return;
			if (!MenuManager.instance.QueryOnArea(index, option.Cost))
				return;

			Transform counter = selectedOption.transform;
			GameObject listItem = counter.name == "sprite" ? counter.parent.gameObject : counter.gameObject;
			UnSelectRecruitOption();
			currentRecruitTile.AddOptionToArea(index, option);
			CounterPanelHandler.instance.DeleteItemFromUsedList(option, listItem);
			return;
		}
	}
}
