/*
 * Runs the tank page of the unit tutorial. It has eight entries covering movement, cannon and
 * machine-gun attack values, and defense, each shown with a title, a typed-out message and an
 * animated arrow. Start resolves the widgets, Show activates them and begins at entry 0, and the
 * forward and backward buttons step through the entries with wrap-around in ShowInfo. The INF and
 * LV buttons close this window and show the matching sibling window, fetched by name from the
 * windows manager.
 */
using UnityEngine;

public class vWinTutorial_TANK : vNguiWindow
{
	public static string Name = "vWinTutorial_TANK";
	private GameState gs;
	private Camera camera3D;
	private Camera camera2D;
	private UISprite[] sprArrow;
	private UISprite sprBack;
	private UISprite sprUnit;
	private UILabel lblMsg;
	private UILabel lblTitle;
	private UISprite btnBackward;
	private UISprite btnForward;
	private UISprite btnINF;
	private UISprite btnLV;
	private UISprite btnTANK;
	private UISprite btnClose;
	private UILabel lblType;
	private string[] messages;
	private string[] titles;
	private int index;
	
	void Start()
	{
		htButtons = new System.Collections.Hashtable();
		Panel = transform.GetComponent<UIPanel>();
		
		SetupButtons();
		
		HideAllButtons();
	}
	
	private void SetupButtons()
	{
		// This window uses eight arrows, not six. The message and title arrays follow that count.
		sprArrow = getSprites(8, 1, 8, "sprArrow");
		lblTitle = getLabel("lblTitle");
		sprBack = getSprite("sprBack");
		sprUnit = getSprite("sprUnit");
		lblMsg = getLabel("lblMsg");
		
		// Each arrow index needs a message and a title. The assignments below fill indices 0 to 7,
		// so at least eight arrows are required.
		messages = new string[sprArrow.Length];
		titles = new string[sprArrow.Length];
		
		btnBackward = getSprite("btnBackward");
		btnForward = getSprite("btnForward");
		btnINF = getSprite("btnINF");
		btnLV = getSprite("btnLV");
		btnTANK = getSprite("btnTANK");
		btnClose = getSprite("btnClose");
		lblType = getLabel("lblType");
		
		// In these verbatim strings, \n is stored as a backslash and an n. ShowInfo converts it to
		// a line break when the text is shown.
		messages[0] = @"This icon shows the movement capability of the unit.\nThis unit can move up to 4 squares";
		messages[1] = @"Cannon attack value against INFANTRY units (orange)\nThe unit's weapon has +3 against infantry";
		messages[2] = @"Cannon attack value against LIGHT VEHICLES (dark red)\nThe unit's weapon has +5 against light vehicles";
		messages[3] = @"Cannon attack value against TANKS (grey)\nThe unit's weapon has +4 against tanks";
		messages[4] = @"Machinegun attack value against INFANTRY units (orange)\nThe unit's weapon has +3 against infantry";
		messages[5] = @"Machinegun attack value against LIGHT VEHICLES (dark red)\nThe unit's weapon has +3 against light vehicles";
		messages[6] = @"Machinegun attack value against TANKS (grey)\nThis weapon cannot attack tanks";
		messages[7] = @"Defenseive value of the unit. Notice there are 4 defensive values, one for each tank side";
		
		titles[0] = @"Movement";
		titles[1] = @"CANNON: Attack VS Infantry";
		titles[2] = @"CANNON: Attack VS Light Vehicles";
		titles[3] = @"CANNON: Attack VS Tanks";
		titles[4] = @"MG: Attack VS Infantry";
		titles[5] = @"MG: Attack VS Light Vehicles";
		titles[6] = @"MG: Attack VS Tanks";
		titles[7] = @"Defensive value of the unit";
	}
	
	public void Show()
	{
		sprBack.gameObject.SetActive(true);
		sprUnit.gameObject.SetActive(true);
		btnForward.gameObject.SetActive(true);
		btnBackward.gameObject.SetActive(true);
		lblMsg.gameObject.SetActive(true);
		lblTitle.gameObject.SetActive(true);
		btnINF.gameObject.SetActive(true);
		btnLV.gameObject.SetActive(true);
		btnTANK.gameObject.SetActive(true);
		btnClose.gameObject.SetActive(true);
		lblType.gameObject.SetActive(true);
		
		
		// Show always starts from entry 0.
		index = 0;
		ShowInfo(0);
	}
	
	private void ShowInfo(int mod)
	{
		// With eight entries the wrap works like this: index 0 with mod -1 gives -1 and becomes 7,
		// and index 7 with mod 1 gives 8 and becomes 0. Steps larger than one would not be caught,
		// but the callers only pass -1, 0 or 1.
		index += mod;
		
		if (index < 0)
			index = messages.Length-1;
		if (index > messages.Length-1)
			index = 0;
		
		lblMsg.text = messages[index].Replace( @"\n", "\n");
		lblTitle.text = titles[index];
		
		TypewriterEffect tpw = lblMsg.GetComponent<TypewriterEffect>();
		tpw.charsPerSecond = 30;
		// Disabling and re-enabling the typewriter, then resetting it, makes it type the newly set
		// message from the start at 30 characters per second.
		tpw.enabled = false;
		tpw.enabled = true;
		tpw.ResetToBeginning();
		
		// Every arrow is deactivated before the current one is switched on, so exactly the arrow
		// at index shows.
		foreach (UISprite arr in sprArrow)
			arr.gameObject.SetActive(false);
		
		sprArrow[index].gameObject.SetActive(true);
		TweenPosition tp = sprArrow[index].GetComponent<TweenPosition>();
		tp.duration = 0.55f;
		tp.ResetToBeginning();
		// The tween's from point sits 20 units under its to point. The arrow therefore rises into
		// position over 0.55 seconds.
		tp.from = new Vector3(tp.to.x, tp.to.y-20, tp.to.z);
		tp.PlayForward();
	}
	
	public override void Button_Click()
	{
		// Each if compares the button that fired the click with one of this window's buttons.
		if (UIButton.current == btnForward.GetComponent<UIButton>())
			ShowInfo(1);
		
		if (UIButton.current == btnBackward.GetComponent<UIButton>())
			ShowInfo(-1);
		
		if (UIButton.current == btnClose.GetComponent<UIButton>())
			Close();
		
		if (UIButton.current == btnINF.GetComponent<UIButton>())
		{
			Close();
			vWinTutorial_INF win = (vWinTutorial_INF)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorial_INF.Name);
			win.Show();
		}
		
		if (UIButton.current == btnLV.GetComponent<UIButton>())
		{
			// The tank window is hidden first. Then the light-vehicle window is fetched by its
			// static Name, cast, and shown from its first entry.
			Close();
			vWinTutorial_LV win = (vWinTutorial_LV)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorial_LV.Name);
			win.Show();
		}
	}
	
	public void Close()
	{
		HideAllButtons();
	}
	
	public override string GetType()
	{
		return "vWinTutorial_TANK";
	}
}
