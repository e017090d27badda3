using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the battle states. Each state is a component next to fsmGameStateBasic_GameArea, which
/// sets Parent and forwards the input events to the current state; every hook is an empty virtual.
/// </summary>
public class FSMState : MonoBehaviour {

	[HideInInspector]
	public fsmGameStateBasic_GameArea Parent;

	// Edge strips for mouse scrolling, set by each state's MAP_SCROLL_SETUP.
	[HideInInspector] public Rect rLeft;
	[HideInInspector] public Rect rTop;
	[HideInInspector] public Rect rRight;
	[HideInInspector] public Rect rBottom;

	[HideInInspector] public bool ScrollActivated;
	[HideInInspector] public bool bMapStartedScrolling;
	[HideInInspector] public bool bMapJustEndedScrolling;
	[HideInInspector] public bool PressUpEventAlreadyManaged;
	[HideInInspector] public bool CameraCanDrag = true;

	#region state control
	public virtual void OnEnter() { }
	public virtual void OnEnter(object userData) { }
	public virtual void OnEnterFromPop(FSMState state_pushed) { }
	public virtual void OnUpdate() { }
	public virtual void OnExit() { }
	#endregion

	#region Events
	public virtual void Event_SimpleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_DoubleTap(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_TouchStart(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_TouchDown(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_TouchUp(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_DragStart(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_Drag(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_DragEnd(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_SwipeStart2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_Swipe2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_SwipeEnd2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_Cancel2Fingers(Hashtable obj3D, Hashtable obj2D, Gesture g) { }
	public virtual void Event_RMB(Hashtable obj3D, Hashtable obj2D) { }
	public virtual void Event_LMB(Hashtable obj3D, Hashtable obj2D) { }
	public virtual void Event_NGUI_OnPress(bool isPressed) { }
	public virtual void Event_Reroll(RecruitmentOption ro) { }
	public virtual void ButtonClicked(GameObject button) { }
	#endregion

	#region helpers
	/// <summary>
	/// The arrow keys scroll the map one step per frame while held. When no key is held after
	/// a scroll, bMapJustEndedScrolling is raised so the state can check the camera position.
	/// </summary>
	public void CheckScroll_KB() {
		bool scrolled = false;
		if (Input.GetKey(KeyCode.LeftArrow)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Left);
			scrolled = true;
		}
		if (Input.GetKey(KeyCode.RightArrow)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Right);
			scrolled = true;
		}
		if (Input.GetKey(KeyCode.UpArrow)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Top);
			scrolled = true;
		}
		if (Input.GetKey(KeyCode.DownArrow)) {
			Parent.CIM.DragCamera(eCameraDragDirections.Bottom);
			scrolled = true;
		}
		if (!scrolled && bMapStartedScrolling) {
			// A mouse-edge scroll later in the frame clears it again through DragCamera.
			bMapJustEndedScrolling = true;
		}
	}

	/// <summary>
	/// Opens the info window for what is under the pointer: a unit, else the building or the
	/// square of the map point hit.
	/// </summary>
	public void ShowContextInfo(fsmGameStateBasic_GameArea parent, Hashtable obj3D, Hashtable obj2D, Gesture g = null) {
		vNguiWindowsManager wm = parent.CIM.NguiWindowsManager;
		if (obj3D != null && obj3D.Contains(Settings.TAG_UNIT)) {
			GameObject go = (GameObject)obj3D[Settings.TAG_UNIT];
			cGameUnit unit = go.GetComponent<cGameUnit>();
			if (unit != null) {
				wm.WinInfo_Unit.ShowUnit(unit);
				return;
			}
		}

		Vector3 screenPos = g != null ? new Vector3(g.position.x, g.position.y, 0) : Input.mousePosition;
		Ray ray = parent.CIM.mainCamera3D.ScreenPointToRay(screenPos);
		RaycastHit hit;
		if (!Physics.Raycast(ray, out hit, 300f, Settings.lmGUI_MAP) || hit.transform == null)
			return;

		MapSquareContent content = parent.CIM.game_world.GAME_Scenario.MapManager.GetMapSquareContentByHitPoint(hit.point);
		if (content.Unit != null) {
			wm.WinInfo_Unit.ShowUnit(content.Unit);
		} else if (content.Square != null && content.Square.Building != null) {
			vWinInfo_Building win = (vWinInfo_Building)wm.GetWindow(vWinInfo_Building.Name);
			win.ShowBuilding(content.Square.Building);
		} else if (content.Square != null) {
			vWinInfo_Unit_Square win = (vWinInfo_Unit_Square)wm.GetWindow(vWinInfo_Unit_Square.Name);
			win.ShowSquare(content.Square);
		}
	}
	#endregion
}
