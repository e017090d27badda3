/*
 * Starts the game from the command line and then runs one typed command per line from standard
 * input. The arguments pick a start scene, a data folder and a scenario name. Program then hands
 * the scene table to EngineHost, sets MultiplayerManager's BaseHref from PbemServer.Start and
 * loads the start scene. Each command drives EngineHost, NGUIDriver or TouchDriver, and most of
 * them end with EngineHost.Frame. Errors print as "error:" lines on standard output and the loop
 * keeps going, so a script can run past a bad command.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

// Starts the game on the stand-in engine: loads a scene, then runs typed commands from standard input.
// Usage: dotnet run --project host -- [SCENE] [--data DIR] [--scenario NAME]
static class Program
{
	static int Main(string[] args)
	{
		// The start scene when no positional argument is given; when there are several positional
		// arguments, the last one wins.
		string scene = "LevelZero";
		// "--data" and "--scenario" take the next argument through ++i. If either comes last with
		// no value, it falls through to the "--" branch and the process exits with code 2, like
		// any unknown option.
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) EngineHost.DataFolder = args[++i];
			else if (args[i] == "--scenario" && i + 1 < args.Length) Settings.SCENARIO_CURRENT_NAME = args[++i];
			else if (args[i].StartsWith("--")) { Console.Error.WriteLine("usage: Host [SCENE] [--data DIR] [--scenario NAME]"); return 2; }
			else scene = args[i];
		}
		// All three hooks have to be in place before SceneTable.Start, because Start builds
		// LevelZero and loads a scene. SceneNames gets SceneTable.Order, so a numeric level index
		// counts in that order.
		EngineHost.SceneNames.AddRange(SceneTable.Order);
		EngineHost.BuildScene = SceneTable.Build;
		EngineHost.BuildPrefab = SceneTable.BuildPrefab;
		// This is set before any scene is built or loaded, so the scenes' code sees BaseHref
		// already assigned.
		MultiplayerManager.Instance.BaseHref = PbemServer.Start();
		SceneTable.Start(scene);
		// One frame runs after the start scene is loaded and before the first command is read.
		EngineHost.Frame();

		string line;
		// The loop ends at end of input, when EngineHost.QuitRequested turns true, or on "quit".
		// All three return 0.
		while (!EngineHost.QuitRequested && (line = Console.In.ReadLine()) != null)
		{
			// A null separator array splits on any whitespace, and RemoveEmptyEntries drops the
			// gaps. For example, "  click  Play   Game " gives { "click", "Play", "Game" }, so
			// rest becomes "Play Game" with single spaces.
			string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines whose first word starts with "#" are skipped, which lets a
			// command script carry comments.
			if (w.Length == 0 || w[0].StartsWith("#")) continue;
			string rest = string.Join(" ", w.Skip(1));
			float seconds;
			KeyCode key;
			switch (w[0])
			{
				case "wait":
					// Only a single argument is accepted. The invariant culture means "0.5" parses
					// the same whatever the machine's locale is.
					if (w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) EngineHost.RunSeconds(seconds);
					else Console.Out.WriteLine("error: wait SECONDS");
					break;
				case "key":
					// Every name is checked before any key is pressed, so one bad name presses
					// nothing. Names match case-insensitively ("key leftcontrol r"). All keys are
					// pressed before the single Frame call, so they count as held in the same
					// frame.
					if (w.Length >= 2 && w.Skip(1).All(k => Enum.TryParse(k, true, out key))) { foreach (string k in w.Skip(1)) EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), k, true)); EngineHost.Frame(); }
					else Console.Out.WriteLine("error: key KEYCODE ... (held in the same frame, e.g. key Escape, key LeftControl R)");
					break;
				case "wheel":
					// One notch is ±0.1 of wheel movement, followed by one frame.
					if (w.Length == 2 && (w[1] == "up" || w[1] == "down")) { EngineHost.TurnWheel(w[1] == "up" ? 0.1f : -0.1f); EngineHost.Frame(); }
					else Console.Out.WriteLine("error: wheel up|down (one notch of the mouse wheel)");
					break;
				case "scene":
					// The level is loaded by name, followed by one frame so the new scene's
					// objects can run before the next command.
					if (w.Length == 2) { Application.LoadLevel(w[1]); EngineHost.Frame(); }
					else Console.Out.WriteLine("error: scene NAME");
					break;
				case "show":
					Show();
					break;
				case "click":
					// The button name is every word after "click" joined with single spaces, so a
					// name with runs of spaces cannot match. The frame runs even when the click
					// fails.
					if (w.Length < 2 || !NGUIDriver.Click(rest)) Console.Out.WriteLine("error: no active button '" + rest + "'");
					EngineHost.Frame();
					break;
				case "type":
					// The first word is the field name, so it cannot hold a space, and the
					// remaining words become the text.
					if (w.Length < 3 || !NGUIDriver.Type(w[1], string.Join(" ", w.Skip(2)))) Console.Out.WriteLine("error: type NAME TEXT (an active input field)");
					EngineHost.Frame();
					break;
				case "tap":
					float x, y;
					// Exactly two numbers make a screen point. Anything else with arguments is
					// taken as one name, so "tap 10 abc" looks for an object named "10 abc".
					// Unlike click, tap runs no frame here.
					if (w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) TouchDriver.Tap(x, y);
					else if (w.Length >= 2) TouchDriver.Tap(rest);
					else Console.Out.WriteLine("error: tap NAME | tap X Y");
					break;
				case "drag":
					// A word that does not parse becomes NaN, so the check that follows rejects it
					// along with any count other than four.
					float[] p = w.Skip(1).Select(v => { float f; return float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : float.NaN; }).ToArray();
					if (p.Length == 4 && !p.Any(float.IsNaN)) TouchDriver.Drag(p[0], p[1], p[2], p[3]);
					else Console.Out.WriteLine("error: drag X1 Y1 X2 Y2");
					break;
				case "quit":
					// This returns at once, without the trailing frame or any further input.
					return 0;
				default:
					Console.Out.WriteLine("error: unknown command '" + w[0] + "' (wait, click, tap, drag, key, wheel, type, show, scene, quit)");
					break;
			}
		}
		return 0;
	}

	static void Show()
	{
		// Time.time is printed with two decimals in the invariant culture, for example "t=3.50".
		Console.Out.WriteLine("scene " + Application.loadedLevelName + ", t=" + Time.time.ToString("F2", CultureInfo.InvariantCulture));
		Console.Out.Write(NGUIDriver.Show());
		foreach (string label in GUI.Labels) Console.Out.WriteLine("gui label: " + label);
		// What the main camera sees: each object with a collider that a tap at its screen point picks, by the name of
		// its top object (for "tap NAME"), with that point and the screen span of its collider (for "tap X Y", "drag").
		Camera cam = UnityEngine.Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		// With no enabled camera tagged MainCamera, the board lines are left out and the report
		// stops after the GUI labels.
		if (cam == null) return;
		foreach (Collider col in UnityEngine.Object.FindObjectsOfType<Collider>())
		{
			// A z at or below zero puts the object behind the camera. The other tests drop points
			// outside the screen rectangle.
			Vector3 p = cam.WorldToScreenPoint(col.transform.position);
			RaycastHit hit;
			if (!col.enabled || p.z <= 0 || p.x < 0 || p.y < 0 || p.x > Screen.width || p.y > Screen.height) continue;
			// A ray through that screen point has to hit this very collider first. A collider
			// covered by another one is therefore not listed, since a tap there would pick the
			// other one.
			if (!Physics.Raycast(cam.ScreenPointToRay(p), out hit) || hit.collider != col) continue;
			// The two bounds corners are projected separately, and their screen order depends on
			// the camera's orientation. The Min and Max calls below therefore rebuild the span
			// whichever corner lands left or lower.
			Vector3 a = cam.WorldToScreenPoint(col.bounds.min), b = cam.WorldToScreenPoint(col.bounds.max);
			// The root's name is the one "tap NAME" takes, so children of one unit report under
			// the unit's top object.
			Console.Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "board {0} at {1:F0} {2:F0} (x {3:F0}..{4:F0}, y {5:F0}..{6:F0})", col.transform.root.name, p.x, p.y,
				Math.Min(a.x, b.x), Math.Max(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.y, b.y)));
		}
	}
}
