using UnityEngine;
using System.Collections;

/// <summary>
/// The scenario editor's state machine. It holds one instance of each editor state, runs the
/// current one every frame and hands it the editor's touch gestures (through cInputEditor) while
/// the ControllerManager lets the map take input. GoToState leaves the current state (OnExit, with
/// NextState already set) and enters the next one (OnEnter).
/// </summary>
public class GameState_Manager : MonoBehaviour {

	private static GameState_Manager _instance;
	public static GameState_Manager instance
	{
		get
		{
			// A panel may ask before this component woke; the scene's one is still the one to use.
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameState_Manager>();
			}
			if (_instance == null)
			{
				Debug.LogWarning("No GameState_Manager component in scene. Creating one now.");
				GameObject go = new GameObject();
				go.name = "GameState_Manager";
				go.AddComponent<GameState_Manager>();
				_instance = go.GetComponent<GameState_Manager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Idle: a tap on a placed piece or a map tile opens its tool panel, and a unit card dragged
	/// out of a deploy list is placed on the map.
	/// </summary>
	[System.NonSerialized]
	public GameStateEditorActive S_BasicGameStateActive;
	/// <summary>
	/// Deployment areas are painted (AreaSelectHandler).
	/// </summary>
	[System.NonSerialized]
	public GameStateAreaSelection S_GameStateAreaSelection;
	/// <summary>
	/// Items are dragged from the item panel onto the map (UseItemHandler).
	/// </summary>
	[System.NonSerialized]
	public GameStatePositionItem S_GameStatePositionItem;
	/// <summary>
	/// One box item is placed on the map (UseBoxItemHandler).
	/// </summary>
	[System.NonSerialized]
	public GameStatePositionBox S_GameStatePositionBox;
	/// <summary>
	/// The tool panel of a placed piece is open.
	/// </summary>
	[System.NonSerialized]
	public GameStateSelectItem S_GameStateSelectItem;
	/// <summary>
	/// The tool panel of a map tile is open.
	/// </summary>
	[System.NonSerialized]
	public GameStateSelectMap S_GameStateSelectMap;
	/// <summary>
	/// Units are picked on the map for an unfreeze consequence.
	/// </summary>
	[System.NonSerialized]
	public GameStateSelectFreeze S_GameStateSelectFreeze;

	private FSMStateEditor currentState;
	private FSMStateEditor nextState;
	private bool stateEntered;
	private cInputEditor input;

	public FSMStateEditor CurrentState
	{
		get
		{
			CreateStates();
			return currentState;
		}
	}

	public FSMStateEditor NextState
	{
		get { return nextState; }
	}

	void Awake()
	{
		_instance = this;
		CreateStates();
	}

	/// <summary>
	/// The states are made on first use, so a panel that asks for a state before this component
	/// woke finds them.
	/// </summary>
	private void CreateStates()
	{
		if (currentState != null)
			return;
		S_BasicGameStateActive = new GameStateEditorActive() { Parent = this };
		S_GameStateAreaSelection = new GameStateAreaSelection() { Parent = this };
		S_GameStatePositionItem = new GameStatePositionItem() { Parent = this };
		S_GameStatePositionBox = new GameStatePositionBox() { Parent = this };
		S_GameStateSelectItem = new GameStateSelectItem() { Parent = this };
		S_GameStateSelectMap = new GameStateSelectMap() { Parent = this };
		S_GameStateSelectFreeze = new GameStateSelectFreeze() { Parent = this };
		currentState = S_BasicGameStateActive;
	}

	void Start()
	{
		input = cInputEditor.instance;
		input.Event_SimpleTap += OnSimpleTap;
		input.Event_TouchStart += OnTouchStart;
		input.Event_TouchDown += OnTouchDown;
		input.Event_TouchUp += OnTouchUp;
		input.Event_DragStart += OnDragStart;
		input.Event_Drag += OnDrag;
		input.Event_DragEnd += OnDragEnd;

		if (!stateEntered)
		{
			stateEntered = true;
			currentState.OnEnter();
		}

		S_GameStatePositionBox.atlasTexture = MenuManager.instance.GetAtlas(AtlasEnum.Item);
		S_GameStatePositionItem.atlasTexture = MenuManager.instance.GetAtlas(AtlasEnum.Item);
	}

	void OnDestroy()
	{
		if (input != null)
		{
			input.Event_SimpleTap -= OnSimpleTap;
			input.Event_TouchStart -= OnTouchStart;
			input.Event_TouchDown -= OnTouchDown;
			input.Event_TouchUp -= OnTouchUp;
			input.Event_DragStart -= OnDragStart;
			input.Event_Drag -= OnDrag;
			input.Event_DragEnd -= OnDragEnd;
		}
	}

	void Update()
	{
		currentState.Reason();
		currentState.OnUpdate();
	}

	void FixedUpdate()
	{
		currentState.OnFixedUpdate();
	}

	void LateUpdate()
	{
		currentState.OnLateUpdate();
	}

	/// <summary>
	/// Going to the state that is already current changes nothing.
	/// </summary>
	public void GoToState(FSMStateEditor state)
	{
		CreateStates();
		if (state == null || state == currentState)
			return;
		nextState = state;
		currentState.OnExit();
		currentState = state;
		nextState = null;
		stateEntered = true;
		currentState.OnEnter();
	}

	private void OnSimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (ControllerManager.instance.AcceptsMapInput(true))
			currentState.Event_SimpleTap(obj3D, obj2D, g);
	}

	private void OnTouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		ControllerManager.instance.OnNewTouch();
		if (ControllerManager.instance.AcceptsMapInput(false))
			currentState.Event_TouchStart(obj3D, obj2D, g);
	}

	private void OnTouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (ControllerManager.instance.AcceptsMapInput(false))
			currentState.Event_TouchDown(obj3D, obj2D, g);
	}

	private void OnTouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (ControllerManager.instance.AcceptsMapInput(false))
			currentState.Event_TouchUp(obj3D, obj2D, g);
	}

	private void OnDragStart(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (ControllerManager.instance.AcceptsMapInput(false))
			currentState.Event_DragStart(obj3D, obj2D, g);
	}

	private void OnDrag(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (ControllerManager.instance.AcceptsMapInput(false))
			currentState.Event_Drag(obj3D, obj2D, g);
	}

	private void OnDragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g)
	{
		if (ControllerManager.instance.AcceptsMapInput(false))
			currentState.Event_DragEnd(obj3D, obj2D, g);
	}

	/// <summary>
	/// Casts a ray from the main camera through a screen point onto the map tiles (layer 14,
	/// tag "Map3D") and gives the micro square hit.
	/// </summary>
	public static bool RaycastMap(Vector2 screenPos, out Vector2 micro)
	{
		micro = Vector2.zero;
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(screenPos);
		if (!Physics.Raycast(ray, out hit, 100f, 1 << 14) || hit.collider.tag != "Map3D")
			return false;
		GridManager grid = hit.collider.GetComponent<GridManager>();
		if (grid == null)
			return false;
		micro = grid.CalculateWorldCoordinates_Micro(hit.transform.InverseTransformPoint(hit.point));
		return true;
	}
}
