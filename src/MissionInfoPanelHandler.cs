/*
 * Edits a scenario's mission details. OnEnable copies the side, direction, name and description
 * from the editor scenario into the form. OnSaveButton writes the form back and hands off to
 * MenuManager's save, or shows log message 10 when the title or description is empty.
 */
using UnityEngine;

public class MissionInfoPanelHandler : MonoBehaviour
{
	public UIInput titleInput;

	public UIInput numberInput;

	public UIInput infoInput;

	public ToggleFix germanCheckbox;

	public ToggleFix southCheckbox;

	private void OnEnable()
	{
		// OwnSide is nullable; a null value or any side other than GERMAN leaves the German box
		// unticked.
		if (ScenarioCreator.instance.editorScenario.GameState.OwnSide.GetValueOrDefault() == PlayerSide.GERMAN && ScenarioCreator.instance.editorScenario.GameState.OwnSide.HasValue)
		{
			germanCheckbox.SetBothBoxesValue(true);
			print("SET GERMAN BOX");
		}
		else
		{
			germanCheckbox.SetBothBoxesValue(false);
			print("SET ALLIES BOX");
		}
		if (ScenarioCreator.instance.editorScenario.GameState.IsDirectionSouth)
		{
			southCheckbox.SetBothBoxesValue(true);
		}
		else
		{
			southCheckbox.SetBothBoxesValue(false);
		}
		// A null or empty name leaves whatever the input already holds, and the description is
		// handled the same way.
		if (ScenarioCreator.instance.editorScenario.Name != null && ScenarioCreator.instance.editorScenario.Name.Length > 0)
		{
			titleInput.value = ScenarioCreator.instance.editorScenario.Name;
		}
		if (ScenarioCreator.instance.editorScenario.Descr != null && ScenarioCreator.instance.editorScenario.Descr.Length > 0)
		{
			infoInput.value = ScenarioCreator.instance.editorScenario.Descr;
		}
	}

	private void Start()
	{
	}

	/// <summary>
	/// Saves only when title and description are both non-empty. The side becomes GERMAN or ALLIES
	/// depending on the box, and the phase becomes DEPLOY when isMultyPoints is set, otherwise
	/// ORDER.
	/// </summary>
	public void OnSaveButton()
	{
		if (titleInput.value.Length > 0 && infoInput.value.Length > 0)
		{
			if (germanCheckbox.value)
			{
				print("SET GERMAN SIDE");
				ScenarioCreator.instance.editorScenario.GameState.OwnSide = PlayerSide.GERMAN;
				print("SIDE UPDATED " + ScenarioCreator.instance.editorScenario.GameState.OwnSide);
			}
			else
			{
				print("SET ALLIES SIDE");
				ScenarioCreator.instance.editorScenario.GameState.OwnSide = PlayerSide.ALLIES;
				print("SIDE UPDATED " + ScenarioCreator.instance.editorScenario.GameState.OwnSide);
			}
			if (southCheckbox.value)
			{
				ScenarioCreator.instance.editorScenario.GameState.IsDirectionSouth = true;
			}
			else
			{
				ScenarioCreator.instance.editorScenario.GameState.IsDirectionSouth = false;
			}
			if (MenuManager.instance.isMultyPoints)
			{
				ScenarioCreator.instance.editorScenario.GameState.Phase = Phase.DEPLOY;
			}
			else
			{
				ScenarioCreator.instance.editorScenario.GameState.Phase = Phase.ORDER;
			}
			ScenarioCreator.instance.editorScenario.Name = titleInput.value;
			ScenarioCreator.instance.editorScenario.Descr = infoInput.value;
			MenuManager.instance.OnSaveButton();
		}
		else
		{
			MenuManager.instance.infoLog.SetActive(true);
			InfoLogHandler.instance.PrintMessageLog(10);
		}
	}

	/// <summary>
	/// Returns to the ScenarioEditorFinalUser scene with a fade transition, without saving.
	/// </summary>
	public void OnMenuButton()
	{
		SMSceneManager sceneManager = GameEnvironment.Instance.SceneManager;
		sceneManager.LoadLevel("ScenarioEditorFinalUser", "Transitions/SMFadeTransitionNormal");
	}
}
