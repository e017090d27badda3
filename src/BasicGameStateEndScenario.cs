using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// The scenario is over: the result is saved (campaign progress, skirmish score or the online
/// instance), the end-of-mission banners play and then the end-of-mission scene is loaded.
/// IsNewHighScore tells the end windows whether the saved score beat the previous best.
/// </summary>
[Serializable]
public class BasicGameStateEndScenario : FSMState {

	[HideInInspector] public bool IsNewHighScore;

	private bool levelRequested;

	public override void OnEnter() {
		Debug.Log(string.Format("{0}: Entering", this));
		CameraCanDrag = false;
		levelRequested = false;
		vNguiWindowsManager wm = Parent.CIM.NguiWindowsManager;
		wm.WinBoxRight.ShowMainButtons(false);
		wm.WinFireButtons.Close();
		Parent.CIM.EffectsManager.HIDE_MOVE_AREAS();
		Parent.CIM.EffectsManager.HIDE_SHOOT_AREAS();

		IsNewHighScore = SaveProgress();
		Parent.CIM.EndMissionAnimation(this);
	}

	public override void OnEnter(object userData) {
		OnEnter();
	}

	bool SaveProgress() {
		if (MultiplayerManager.Instance.PlayingScenario != null) {
			GameSwitcherManager.Manager.SwitcherWindow.UploadInstance(() => { });
			return false;
		}
		if (PanelQuickMenu.Scenario != null)
			return PanelQuickMenu.SaveProgress();
		if (CampaignManager.Instance.PlayingScenario != null)
			return CampaignManager.Instance.SaveProgress();
		return false;
	}

	/// <summary>
	/// Called by GAME_INTERFACE while the end banners fade.
	/// </summary>
	public void GoToLevel() {
		if (levelRequested)
			return;
		levelRequested = true;
		bool story = CampaignManager.Instance.PlayingScenario != null && CampaignManager.Instance.PlayingScenario.IsStoryMode;
		GameEnvironment.Instance.SceneManager.LoadLevel(story ? "EndMissionStory" : "EndMission", "Transitions/SMFadeTransitionNormal");
	}

	public override void OnExit() {
		Settings.DebugLog(string.Format("{0}: Exiting for {1}", this, Parent.NextState));
	}
}
