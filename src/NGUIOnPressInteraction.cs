/*
 * Forwards every NGUI press and release to the interface's current game state.
 */
using UnityEngine;

public class NGUIOnPressInteraction : MonoBehaviour 
{
    void OnPress(bool isPressed)
    {
        Settings.GAMEWORLD.CIM.GameStateBasic.CurrentState.Event_NGUI_OnPress(isPressed);
    }
}
