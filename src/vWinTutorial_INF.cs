/*
 * Runs a paged tutorial window that steps through six stat icons of an infantry unit, showing a
 * title and a typed-out message for each and animating an arrow that points at the current icon.
 * Start resolves the widgets once, Show makes them visible and opens on the first entry, and the
 * forward and backward buttons page through ShowInfo, which wraps around at both ends. The LV and
 * TANK buttons close this window and open the matching sibling tutorial through the windows
 * manager.
 */
using UnityEngine;

public class vWinTutorial_INF : vNguiWindow
{
	public static string Name = "vWinTutorial_INF";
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
		sprArrow = getSprites(6, 1, 6, "sprArrow");
		lblTitle = getLabel("lblTitle");
		sprBack = getSprite("sprBack");
		sprUnit = getSprite("sprUnit");
		lblMsg = getLabel("lblMsg");
		
		// messages and titles are sized from the arrow count, so each arrow index has its own
		// text. The six assignments below need at least six arrows.
		messages = new string[sprArrow.Length];
		titles = new string[sprArrow.Length];
		
		btnBackward = getSprite("btnBackward");
		btnForward = getSprite("btnForward");
		btnINF = getSprite("btnINF");
		btnLV = getSprite("btnLV");
		btnTANK = getSprite("btnTANK");
		btnClose = getSprite("btnClose");
		lblType = getLabel("lblType");
		
		// Verbatim strings keep \n as a literal backslash followed by n. ShowInfo turns these into
		// real line breaks before display.
		messages[0] = @"This icon shows the movement capability of the unit.\nThis unit can move up to 4 squares";
		messages[1] = @"The unit's weapon attack value against INFANTRY units (orange)\nThe unit's weapon has +2 against infantry";
		messages[2] = @"The unit's weapon attack value against LIGHT VEHICLES (dark red)\nThe unit's weapon has +1 against light vehicles";
		messages[3] = @"The unit's weapon attack value against TANKS (grey)\nThe unit's weapon CANNOT attack tanks";
		messages[4] = @"Defensive value of the unit\nThe higher the number, the better defense against enemy fire";
		messages[5] = @"This icon show the unit's steps. If the icon is GREEN the unit can sustain two hits.\nIf the icon is RED the unit can sustain one last hit";
		
		titles[0] = @"Movement";
		titles[1] = @"Attack VS Infantry";
		titles[2] = @"Attack VS Light Vehicles";
		titles[3] = @"Attack VS Tanks";
		titles[4] = @"Defense";
		titles[5] = @"Life";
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
		
		
		// Show always opens on entry 0, whatever entry was on screen when the window was last
		// closed.
		index = 0;
		ShowInfo(0);
	}
	
	private void ShowInfo(int mod)
	{
		// Paging wraps one step past either end. With six entries, index 0 plus mod -1 gives -1,
		// which becomes 5. Index 5 plus mod 1 gives 6, which becomes 0. The only callers pass -1,
		// 0 or 1.
		index += mod;
		
		if (index < 0)
			index = messages.Length-1;
		if (index > messages.Length-1)
			index = 0;
		
		lblMsg.text = messages[index].Replace( @"\n", "\n");
		lblTitle.text = titles[index];
		
		TypewriterEffect tpw = lblMsg.GetComponent<TypewriterEffect>();
		tpw.charsPerSecond = 30;
		// Turning the typewriter off and on and then resetting it restarts the typing at 30
		// characters per second from the first character of the new text.
		tpw.enabled = false;
		tpw.enabled = true;
		tpw.ResetToBeginning();
		
		// All arrows are hidden first, so only the arrow for the current entry stays active.
		foreach (UISprite arr in sprArrow)
			arr.gameObject.SetActive(false);
		
		sprArrow[index].gameObject.SetActive(true);
		TweenPosition tp = sprArrow[index].GetComponent<TweenPosition>();
		tp.ResetToBeginning();
		tp.duration = 0.55f;
		// The arrow starts 20 units below its end position and rises into place over 0.55 seconds.
		tp.from = new Vector3(tp.to.x, tp.to.y-20, tp.to.z);
		tp.PlayForward();
	}
	
	public override void Button_Click()
	{
		// Each check compares UIButton.current with the UIButton component on one of this window's
		// sprites.
		if (UIButton.current == btnForward.GetComponent<UIButton>())
			ShowInfo(1);
		
		if (UIButton.current == btnBackward.GetComponent<UIButton>())
			ShowInfo(-1);
		
		if (UIButton.current == btnClose.GetComponent<UIButton>())
			Close();
		
		if (UIButton.current == btnLV.GetComponent<UIButton>())
		{
			// This window is closed first. The LV window is then fetched by its static Name, cast,
			// and shown from its first entry.
			Close();
			vWinTutorial_LV win = (vWinTutorial_LV)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorial_LV.Name);
			win.Show();
		}
		
		if (UIButton.current == btnTANK.GetComponent<UIButton>())
		{
			Close();
			vWinTutorial_TANK win = (vWinTutorial_TANK)Settings.GAMEWORLD.CIM.NguiWindowsManager.GetWindow(vWinTutorial_TANK.Name);
			win.Show();
		}
	}
	
	public void Close()
	{
		HideAllButtons();
	}
	
	public override string GetType()
	{
		return "vWinTutorial_INF";
	}
}
