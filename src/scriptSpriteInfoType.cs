using UnityEngine;

/// <summary>
/// On a sprite with an explanation (modifiers, traits): pressing or hovering it shows the
/// explanation in the tooltip of the messages window, releasing hides it. fm is the fire box entry
/// the sprite shows, when it shows one.
/// </summary>
public class scriptSpriteInfoType : MonoBehaviour
{
	public FireModInfo fm;

	private SpriteInfoTypeData data;
	private UISprite sprite;
	private string descr;

	public void Setup(SpriteInfoTypeData _data, FireModInfo _fm)
	{
		data = _data;
		sprite = null;
		descr = null;
		fm = _fm;
	}

	public void Setup(UISprite spr, string _descr, FireModInfo _fm)
	{
		data = null;
		sprite = spr;
		descr = _descr;
		fm = _fm;
	}

	vWinMessages Messages
	{
		get { return Settings.GAMEWORLD.CIM.NguiWindowsManager.WinMessages; }
	}

	void Show(bool show)
	{
		if (!show)
			Messages.HideTooltip();
		else if (data != null)
			Messages.DisplayTooltip(data);
		else if (sprite != null && descr != null)
			Messages.DisplayTooltip(sprite, descr);
	}

	void OnPress(bool isPressed)
	{
		Show(isPressed);
	}

	void OnHover(bool isOver)
	{
		Show(isOver);
	}
}
