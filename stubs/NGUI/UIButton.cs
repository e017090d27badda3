// Stand-in for NGUI's clickable controls: UIButtonColor (state and colours), UIButton (the
// onClick delegates, run when the object receives "OnClick") and UIToggle (checkbox / radio
// group: a click flips the value and runs onChange).
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.white;
	public State state = State.Normal;
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite = "";
	public string hoverSprite;
	public string pressedSprite;

	internal bool usable { get { return enabled && state != State.Disabled; } }

	// A button set to the Disabled state takes no clicks here. When a click sets current to this
	// button beforehand (NGUIDriver), current stays set for the rest of the click.
	void OnClick()
	{
		if (!usable || (current != null && current != this)) return;
		bool outer = current == null;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { if (outer) current = null; }
	}
}

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> all = new List<UIToggle>();

	public int group;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool state;

	public bool value
	{
		get { return state; }
		set
		{
			if (state == value) return;
			state = value;
			if (value && group != 0)
				foreach (UIToggle t in all.ToArray())
					if (t != this && t.group == group) t.value = false;
			EventDelegate.Execute(onChange);
		}
	}

	public static UIToggle GetActiveToggle(int group)
	{
		foreach (UIToggle t in all)
			if (t.group == group && t.state) return t;
		return null;
	}

	void OnEnable() { all.Add(this); }
	void OnDisable() { all.Remove(this); }

	void OnClick()
	{
		// In a group one toggle stays on: clicking the active one does nothing.
		if (!enabled || (state && group != 0 && !optionCanBeNone)) return;
		value = !value;
	}
}
