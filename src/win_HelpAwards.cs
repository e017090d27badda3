/*
 * A help window that starts hidden, slides into place when shown and hides when its close button
 * is clicked.
 */
using UnityEngine;
using System.Collections;

public class win_HelpAwards : vNguiWindow {
	
    public static string Name="win_HelpAwards";    
    GameState gs;
    Camera camera3D;
    Camera camera2D;
    
    
    void Start() {
        htButtons = new Hashtable();
        Panel = transform.GetComponent<UIPanel>();
        SetupButtons();
        HideAllButtons();
        ShowPanel(false, Panel);
    }
    void SetupButtons() {
    }
    public void Show() {
    	ShowPanel(true, Panel);
        // Stopping running tweens first lets a repeated Show restart the slide from local x 1000
        // to the origin, over 0.5 s with an ease-out.
        iTween.Stop(gameObject);
        Vector3 to=Vector3.zero;
        Vector3 from=new Vector3(1000,0,0);
        Panel.gameObject.transform.localPosition=from;
        iTween.MoveTo(gameObject,iTween.Hash("position",to,"islocal",true,"time",0.5f,"looptype",iTween.LoopType.none,"easetype",iTween.EaseType.easeOutQuart));
    }
    public override void Button_Click() {
        // Only the button named btnClose is handled; any other click does nothing.
        if (UIButton.current.name == "btnClose") {
            Close();
        }
	}
    public void Close() {
        HideAllButtons();
        ShowPanel(false, Panel);
    }
    
    public override string GetType() {
    	return "win_HelpAwards";
    }
}
