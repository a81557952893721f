// The start: does Unity's part for the game's scripts. Registers a builder for every scene, runs the engine
// loop in real time and reads typed commands on standard input (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Arguments are read left to right: "--user" and "--password" each take the next one into
	/// login's statics, and any other argument becomes the scene name, so the last one wins and
	/// "cg" loads when none is given.
	/// </summary>
	public static int Main(string[] args)
	{
		string scene = "cg";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--user") login.user = args[++i];
			else if (args[i] == "--password") login.password = args[++i];
			else scene = args[i];
		}
		Engine.realtime = true;
		// Builders are registered before LoadLevel so that the first scene, and every scene a
		// script later loads by name, has one to run.
		scenes.register();
		Engine.LoadLevel(scene);

		BlockingCollection<string> input = new BlockingCollection<string>();
		// ReadLine blocks, so a background thread feeds the queue; CompleteAdding at end of input
		// tells the loop below that no more commands will come.
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null) input.Add(line);
			input.CompleteAdding();
		}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, resume = 0;
		while (!Application.quit)
		{
			string line;
			// Commands run back to back until one returns a wait: "wait 2" taken at 5 s sets
			// resume to 7 s, and the engine keeps stepping until then before the next line is
			// taken.
			while (clock.Elapsed.TotalSeconds >= resume && input.TryTake(out line))
			{
				float wait = command(line);
				if (wait < 0) return 0;
				resume = clock.Elapsed.TotalSeconds + wait;
			}
			// IsCompleted needs input ended and every line taken, so a script ending in "wait 3"
			// still plays those 3 seconds before exiting.
			if (input.IsCompleted && clock.Elapsed.TotalSeconds >= resume) return 0;
			Thread.Sleep(15);
			double now = clock.Elapsed.TotalSeconds;
			// Each step uses the real time since the previous one, capped at 0.1 s, so a 0.5 s
			// stall is stepped as 0.1 s.
			Engine.Step((float)Math.Min(now - last, 0.1));
			last = now;
		}
		return 0;
	}

	// runs one typed command; returns the seconds to wait before the next one (-1: quit)
	public static float command(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return 0;
		// The rest of the line is rejoined with single spaces, so "press mouse 0" passes the key
		// name "mouse 0".
		string arg = w.Length > 1 ? string.Join(" ", w.Skip(1)) : null;
		switch (w[0])
		{
			case "wait": return float.Parse(w[1], CultureInfo.InvariantCulture);
			case "quit": return -1;
			case "press": Input.press(arg); break;
			case "release": Input.release(arg); break;
			case "pause": Engine.Broadcast("OnApplicationPause", true); break;
			case "touch":
				Input.touch(new Vector2(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture)),
					(TouchPhase)Enum.Parse(typeof(TouchPhase), w[3], true));
				break;
			case "click":
				// Without a name the click lands wherever the mouse already is; the two 0.02 s
				// steps put the press and the release in separate frames.
				if (arg != null && !aim(arg)) { Console.WriteLine("no button " + arg); break; }
				Input.press("mouse 0");
				Engine.Step(0.02f);
				Input.release("mouse 0");
				Engine.Step(0.02f);
				break;
			case "show":
				foreach (GameObject g in Engine.scene.Where(g => g.activeInHierarchy && (arg == null || g.name.Contains(arg))))
				{
					TextMesh t = g.GetComponent<TextMesh>();
					Console.WriteLine(g.name + " " + g.transform.position + " " + g.transform.eulerAngles + (t ? " \"" + t.text + "\"" : ""));
				}
				break;
			default: Console.WriteLine("unknown command: " + w[0]); break;
		}
		return 0;
	}

	// puts the mouse on the named object, seen through a camera whose ray hits it
	static bool aim(string name)
	{
		// The first camera that has the target in front of it (z > 0) and whose 100-unit ray hits
		// a collider on the target itself wins; a collider on a child of the target does not
		// count.
		GameObject target = GameObject.Find(name);
		if (!target) return false;
		foreach (GameObject g in Engine.scene.Where(g => g.activeInHierarchy && g.GetComponent<Camera>()))
		{
			Camera c = g.GetComponent<Camera>();
			Vector3 p = c.WorldToScreenPoint(target.transform.position);
			RaycastHit hit;
			if (p.z > 0 && Physics.Raycast(c.ScreenPointToRay(p), out hit, 100) && hit.collider.gameObject == target)
			{
				Input.mousePosition = new Vector3(p.x, p.y, 0);
				return true;
			}
		}
		return false;
	}
}
