using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles the opening menu panel. Sets the GUI in pre-start mode before the game starts.
/// </summary>
public class StartPanelHandler : MonoBehaviour {
    /// <summary>
    /// The object showing the slider to configure the player recruit point.
    /// </summary>
    public GameObject recruitPointsSlider;

    /// <summary>
    /// The first panel, in which you configure the game mode.
    /// </summary>
    public GameObject firstPanel;

    /// <summary>
    /// The second panel, in which you select the starting sides and navigate to the next pre-start panel (deployment options).
    /// </summary>
    public GameObject secondPanel;

    /// <summary>
    /// Whether the playable side is the human or the AI.
    /// </summary>
    public GameObject humanSide;

    /// <summary>
    /// Whether the match is online or not, toggled in the first panel.
    /// </summary>
    public UIToggle isMultiplayerBox;

    /// <summary>
    /// The list of starting sides for the player. Not available if the game is online.
    /// </summary>
    public UIPopupList side1;
    
    /// <summary>
    /// The list of starting sides for the CPU. Not available if the game is online.
    /// </summary>
    public UIPopupList side2;

    public String[] armies;

    /// <summary>
    /// Whether the recruit points are individually configured for each unit, toggled in the second panel.
    /// </summary>
    public UIToggle isMultiPoints;

    /// <summary>
    /// The multi-recruit point box.
    /// </summary>
    public GameObject multiPointBox;

    /// <summary>
    /// The German side toggle, in the german mode second panel.
    /// </summary>
    public ToggleFix germanBox;

    /// <summary>
    /// The singleton instance of the scenario editor start panel handler.
    /// </summary>
    private static StartPanelHandler _instance;
    
    /// <summary>
    /// The current starting side for the player.
    /// </summary>
    private String currentSide1;
    
    /// <summary>
    /// The current starting side for the CPU.
    /// </summary>
    private String currentSide2;

    /// <summary>
    /// The singleton instance of the scenario editor start panel handler.
    /// </summary>
    public static StartPanelHandler instance {
        // A lazy singleton. If no instance is registered, it builds a bare GameObject with this
        // component, whose inspector fields stay unassigned. Unity's bool conversion of _instance
        // also treats a destroyed instance as missing.
        get {
            if (!_instance) {
                Debug.LogWarning("No StartPanelHandler component in scene. Creating one now with default configuration. Add one manually if you wish to configure infill support. Please refer to the guide for more details.");
                GameObject container = new GameObject();
                container.name = "StartPanelHandler";
                container.AddComponent<StartPanelHandler>();
                _instance = container.GetComponent<StartPanelHandler>(); 
            }
            return _instance;
        }
    }

    void Awake() {
        // If several instances exist, the last one to wake becomes the singleton.
        _instance = this;
    }

    void Start() {
        // Start exits early when the side lists are unassigned, as on an auto-created instance,
        // and leaves the panels untouched.
        if (side1 == null || side2 == null) {
            return;
        }
        // The initial choices are stored so the first change can return the previous side to the
        // other list.
        currentSide1 = side1.value;
        currentSide2 = side2.value;
        firstPanel.SetActive(true);
        secondPanel.SetActive(false);
    }

    /// <summary>
    /// Activates the recruit point per-unit boxes in the second panel.
    /// </summary>
    public void OnRecruitPoint() {
        print("IN REC POINT");
        recruitPointsSlider.SetActive(true);
        multiPointBox.SetActive(true);
        MenuManager.instance.SetOnRecruitPoints(true);
    }

    /// <summary>
    /// Activates the recruit point all-units box in the second panel.
    /// </summary>
    public void OnAllUnit() {
        print("IN ALL UNIT!");
        recruitPointsSlider.SetActive(false);
        multiPointBox.SetActive(false);
        MenuManager.instance.SetOnRecruitPoints(false);
    }

    /// <summary>
    /// Starts the game and ends the first panel pre-start process.
    /// </summary>
    public void OnOkButton() {
        print("IN OK BUTTON");
        MenuManager.instance.OnSetIsMultiplayer(isMultiplayerBox.value);
        // Online matches show the recruit-point slider and the per-unit toggle and hide the
        // human-side choice. Offline matches do the reverse.
        if(isMultiplayerBox.value==true) {
            recruitPointsSlider.SetActive(true);
            isMultiPoints.transform.parent.gameObject.SetActive(true);
            humanSide.SetActive(false);
        } else {
            recruitPointsSlider.SetActive(false);
            isMultiPoints.transform.parent.gameObject.SetActive(false);
            humanSide.SetActive(true);
        }
        firstPanel.SetActive(false);
        secondPanel.SetActive(true);
    }

    /// <summary>
    /// Navigates back to the first pre-start panel configuration.
    /// </summary>
    public void OnBackButton() {
        firstPanel.SetActive(true);
        secondPanel.SetActive(false);
    }

    /// <summary>
    /// Resets the list items for the other side according to the player's selection.
    /// </summary>
    public void OnSide1Selected() {
        // Keeps the two lists mutually exclusive: the new choice leaves the other list and the
        // previous choice returns to it. The Contains check stops duplicates. For example, side 1
        // going from A to B removes B from side 2 and adds A.
        if(currentSide1 != side1.value) {
            side2.items.Remove(side1.value);
            if(!side2.items.Contains(currentSide1)) {
                side2.items.Add(currentSide1);
            }
            currentSide1 = side1.value;
        }
    }
    
    /// <summary>
    /// Resets the list items for the other side according to the CPU's selection.
    /// </summary>
    public void OnSide2Selected() {
        if(currentSide2 != side2.value) {
            side1.items.Remove(side2.value);
            if(!side1.items.Contains(currentSide2)) {
                side1.items.Add(currentSide2);
            }
            currentSide2 = side2.value;
        }
    }
}
