using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The deployment area panel of the editor. While it is open the editor is in its area selection
/// state: a tap on a map square gives it to the side chosen here (a red cell for GERMAN, a blue
/// one for ALLIES), or takes it back if that side has it already. Closing stores each side's
/// squares in its army's DeploymentAreas.
/// </summary>
public class AreaSelectHandler : MonoBehaviour {

	private static AreaSelectHandler _instance;
	public static AreaSelectHandler instance
	{
		get
		{
			if (_instance == null)
			{
				Debug.LogWarning("No AreaSelectHandler component in scene. Creating one now.");
				GameObject go = new GameObject();
				go.name = "AreaSelectHandler";
				go.AddComponent<AreaSelectHandler>();
				_instance = go.GetComponent<AreaSelectHandler>();
			}
			return _instance;
		}
	}

	private static readonly Color germanColor = new Color(1f, 0f, 0f);
	private static readonly Color alliesColor = new Color(0f, 0f, 1f);

	private PlayerSide currentSide = PlayerSide.GERMAN;
	private List<MapPoint> germanAreas = new List<MapPoint>();
	private List<MapPoint> alliesAreas = new List<MapPoint>();

	void Awake()
	{
		_instance = this;
	}

	public void OnGermanAreaButton()
	{
		currentSide = PlayerSide.GERMAN;
	}

	public void OnAlliesAreaButton()
	{
		currentSide = PlayerSide.ALLIES;
	}

	/// <summary>
	/// Leaves area selection (which stores the areas) and slides the panel away.
	/// </summary>
	public void OnCloseAreaButton()
	{
		GameState_Manager.instance.GoToState(GameState_Manager.instance.S_BasicGameStateActive);
		MenuManager.instance.CloseAreaSelectPanel();
	}

	/// <summary>
	/// Shows the deployment areas both armies have now.
	/// </summary>
	public void ShowAreas()
	{
		GameState gameState = ScenarioCreator.instance.editorScenario.GameState;
		germanAreas = new List<MapPoint>(gameState.Armies[0].DeploymentAreas ?? new MapPoint[0]);
		alliesAreas = new List<MapPoint>(gameState.Armies[1].DeploymentAreas ?? new MapPoint[0]);
		Map3dManager.instance.TurnOffCells();
		Map3dManager.instance.LoadCellList(germanAreas, germanColor);
		Map3dManager.instance.LoadCellList(alliesAreas, alliesColor);
	}

	public void SaveAreas()
	{
		GameState gameState = ScenarioCreator.instance.editorScenario.GameState;
		gameState.Armies[0].DeploymentAreas = germanAreas.ToArray();
		gameState.Armies[1].DeploymentAreas = alliesAreas.ToArray();
		Map3dManager.instance.TurnOffCells();
	}

	/// <summary>
	/// Gives the square to the chosen side. A square of the other side changes side; a square of
	/// the chosen side is taken back unless onlyAdd (a drag paints without erasing).
	/// </summary>
	public void SelectSquare(MapSquare sq, bool onlyAdd)
	{
		List<MapPoint> own = currentSide == PlayerSide.GERMAN ? germanAreas : alliesAreas;
		List<MapPoint> other = currentSide == PlayerSide.GERMAN ? alliesAreas : germanAreas;
		Color color = currentSide == PlayerSide.GERMAN ? germanColor : alliesColor;

		if (own.Contains(sq.Position))
		{
			if (!onlyAdd)
			{
				own.Remove(sq.Position);
				Map3dManager.instance.TurnOffCell(sq);
			}
		}
		else if (other.Contains(sq.Position))
		{
			other.Remove(sq.Position);
			own.Add(sq.Position);
			Map3dManager.instance.SwapCellColor(sq, color);
		}
		else
		{
			own.Add(sq.Position);
			Map3dManager.instance.TurnOnCell(sq.Position, color);
		}
	}
}
