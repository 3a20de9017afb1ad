/*
 * The example that does the engine's part: registers the two scenes as blank placeholders, loads
 * the start scene, runs frames at 50 a second of wall-clock time and reads typed commands, one a
 * line: down X Y, move X Y, up (a finger at viewport fractions, 0 0 bottom left), tap X Y or
 * tap NAME, back, wait SECONDS, status, debug STARS SECONDS (sets the debug component's fields, as
 * the editor's inspector does), quit. End of input quits.
 * Host.exe [--debug] [--prefs FILE]
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Host
{
	const int FramesPerSecond = 50;
	// Off for tests that drive the same loop in-process as fast as it runs.
	public static bool paced = true;
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static long frames;
	static Vector3 finger;

	public static int Main(string[] args)
	{
		for (int i = 0; i < args.Length; i++) {
			if (args[i] == "--debug") {
				Engine.DebugBuild = true;
			} else if (args[i] == "--prefs" && i + 1 < args.Length) {
				Engine.PrefsFile = args[++i];
			} else {
				Console.Error.WriteLine("usage: Host.exe [--debug] [--prefs FILE]");
				return 1;
			}
		}
		Scenes.Register();
		Engine.LoadScene(Scenes.Start);
		Run(Console.In);
		return 0;
	}

	// Reads commands on a thread of their own, so frames keep running while no command comes.
	static void Run(TextReader input)
	{
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() => {
			string line;
			while ((line = input.ReadLine()) != null) {
				lines.Add(line);
			}
			lines.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		while (true) {
			string line;
			if (lines.TryTake(out line)) {
				if (!Command(line.Trim())) {
					break;
				}
			} else if (lines.IsCompleted) {
				break;
			} else {
				Frames(1);
			}
		}
		Engine.Quit();
	}

	// Runs n frames, each at its own 1/50 s of wall-clock time.
	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) {
			Engine.Frame();
			frames++;
			long due = frames * 1000 / FramesPerSecond - clock.ElapsedMilliseconds;
			if (paced && due > 0) {
				Thread.Sleep((int)due);
			}
		}
	}

	public static bool Command(string line)
	{
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) {
			return true;
		}
		switch (w[0]) {
		case "down":
			Finger(true, At(w));
			break;
		case "move":
			Finger(Input.GetMouseButton(0), At(w));
			break;
		case "up":
			Finger(false, finger);
			break;
		case "tap":
			Vector3 p = w.Length == 2 ? Centre(w[1]) : At(w);
			Finger(true, p);
			Frames(2);
			Finger(false, p);
			break;
		case "back":
			Engine.PressEscape();
			Frames(1);
			break;
		case "wait":
			Frames((int)(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) * FramesPerSecond));
			break;
		case "status":
			Print("status: state=" + game.state + " score=" + (int)(game.score * 10) + " best=" + saveData.getBestScore()
				+ " stars=" + saveData.getStars() + " menu=" + (menu.activeMenu == null ? "none" : menu.activeMenu.GetType().Name));
			break;
		case "debug":
			debug d = GameObject.Find("__game").GetComponent<debug>();
			d.addStars = int.Parse(w[1]);
			d.addRocketTime = float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture);
			break;
		case "quit":
			return false;
		default:
			Print("unknown command: " + line);
			break;
		}
		return true;
	}

	static void Print(string line)
	{
		Engine.Out.WriteLine(line);
		Engine.Out.Flush();
	}

	static void Finger(bool held, Vector3 pixels)
	{
		finger = pixels;
		Engine.SetMouse(held, pixels);
		Frames(1);
	}

	static Vector3 At(string[] w)
	{
		var inv = System.Globalization.CultureInfo.InvariantCulture;
		return new Vector3(float.Parse(w[1], inv) * Screen.width, float.Parse(w[2], inv) * Screen.height, 0);
	}

	// The centre of a named object's screen rect, from its GUITexture or else its GUIText.
	static Vector3 Centre(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) {
			Print("no object " + name);
			return new Vector3(-1000, -1000, 0);
		}
		Rect r = go.guiTexture != null ? go.guiTexture.GetScreenRect() : go.guiText.GetScreenRect();
		return new Vector3(r.x + r.width / 2, r.y + r.height / 2, 0);
	}
}
