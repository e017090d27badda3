/// <summary>
/// ActionPhase_Normal is 0, so a default state is the normal action phase.
/// </summary>
public enum eGameState {
	ActionPhase_Normal,//when doing GO, Fire, etc
	ActionPhase_2DDragging, //when over map in order to be able to drag inside map
	ActionPhase_3DDragging //when camera has 3D panel on top, in order to be able to drag on the 2D map underferenath
}
