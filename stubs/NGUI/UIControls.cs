// Stand-in for NGUI's value controls: UIProgressBar, UISlider, UIScrollBar (a 0..1 value,
// snapped to numberOfSteps), UIInput (a text field with onChange/onSubmit) and UIPopupList
// (a choice among items).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls keep a value and run onChange only when a set changes it; bar values clamp to 0..1 and,
/// above one step, snap to steps (5 steps: 0.3 gives 0.25).
/// </summary>
public class UIProgressBar : MonoBehaviour
{
	public int numberOfSteps;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float current;

	public float value
	{
		get { return current; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
			if (v == current) return;
			current = v;
			EventDelegate.Execute(onChange);
		}
	}
}

public class UISlider : UIProgressBar
{
	public float sliderValue { get { return value; } set { this.value = value; } }
}

public class UIScrollBar : UIProgressBar
{
}

public class UIInput : MonoBehaviour
{
	public string defaultText = "";
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public bool isSelected;
	string current = "";

	public string value
	{
		get { return current; }
		set
		{
			string v = value ?? "";
			if (v == current) return;
			current = v;
			EventDelegate.Execute(onChange);
		}
	}

	public void RemoveFocus() { isSelected = false; }

	public void Submit() { EventDelegate.Execute(onSubmit); }
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();
	string current;

	public string value
	{
		get { return current; }
		set
		{
			if (value == current) return;
			current = value;
			EventDelegate.Execute(onChange);
		}
	}
}
