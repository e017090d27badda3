// Stand-in for NGUI's TypewriterEffect: reveals its UILabel's text a few characters per second
// with the engine's frames, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	UILabel label;
	string fullText = "";
	float shown;
	bool restart = true;
	bool active;

	public bool isActive { get { return active; } }

	public void ResetToBeginning() { restart = true; }

	public void Finish()
	{
		if (!active) return;
		shown = fullText.Length;
		Update();
	}

	void OnEnable() { restart = true; }

	void Update()
	{
		if (label == null) label = GetComponent<UILabel>();
		if (restart)
		{
			restart = false;
			fullText = label.text ?? "";
			shown = 0f;
			active = true;
		}
		if (!active) return;
		shown += Mathf.Max(1, charsPerSecond) * Time.deltaTime;
		int n = Mathf.Min(fullText.Length, (int)shown);
		// This stub cuts the raw text at the character count, markup included, unlike NGUI's
		// effect, which steps over encoded symbols.
		label.text = fullText.Substring(0, n);
		if (n < fullText.Length) return;
		active = false;
		EventDelegate.Execute(onFinished);
	}
}
