/*
 * Asks the player to confirm ending the supply phase. Show sets a translated message with the
 * number of units left, opens the panel and plays a scale tween. Button_Click tells the buttons
 * apart by GameObject name, hides the dialog, and reports OK or cancel to WinBoxRight. Start must
 * run before Show, because it caches the labels and sprites.
 */
using UnityEngine;

public class vWinEndSupplyCheck : vNguiWindow 
{
	public static string Name = "vWinEndSupplyCheck";
	
	Camera camera2D;
	Camera camera3D;
	UILabel lblTitle;
	UISprite sprBack1;
	
	UILabel lblMessage;
	UISprite btn_OK;
	UISprite btn_CANCEL;
	
	void Start()
	{
		Panel = transform.GetComponent<UIPanel>();
		camera2D = GameObject.FindGameObjectWithTag("CAMERA2D").GetComponent<Camera>();
		camera3D = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		
		lblTitle   = getLabel("lblTitle");
		lblMessage = getLabel("lblMessage");

		sprBack1 = getSprite("sprBack1");

		btn_OK     = getSprite("btn_OK");
		btn_CANCEL = getSprite("btn_CANCEL");
		HideAllButtons();
	}
	
	public void Show(int numOfUnitsLeft)
	{
		string s = LabelTranslator.Translate("SUPPLY_MSG_CONFIRM", numOfUnitsLeft.ToString(), null, null);
		lblMessage.text = s;
		ShowPanel(true, Panel);
		
		// Resizing the backdrop collider to the screen size lets it catch clicks anywhere on
		// screen while the dialog is open.
		sprBack1.GetComponent<BoxCollider>().size = new Vector2(Screen.width, Screen.height);
		TweenScale myTween = GetComponent<TweenScale>();
		myTween.enabled = true;
		
		myTween.ResetToBeginning();
		myTween.PlayForward();
	}
	
	public void Hide()
	{
		ShowPanel(false, Panel);
	}
	
	public override void Button_Click() 
	{ 	
		GameObject go = UIButton.current.gameObject;
		if(go.name == "btn_OK")
		{  
			Hide();
			Settings.GAMEWORLD.CIM.NguiWindowsManager.WinBoxRight.callback_ConfirmEndSupply(); 	
		}
		else if(go.name == "btn_CANCEL")
		{
			Hide();
			Settings.GAMEWORLD.CIM.NguiWindowsManager.WinBoxRight.callback_CancelEndSupply(); 	
		}
	} 
	
	public override string GetType() 
	{ 
		return "vWinEndSupplyCheck"; 
	} 
}
