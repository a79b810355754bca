// The example that plays Unity's part: loads the scene through the program's start, runs frames,
// reads commands from standard input (one a line) and prints what the Android app receives
// (each app call is printed by the Android stand-in as "android: <method>(<args>)").
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	const float FrameTime = 1f / 30f;

	static int Main(string[] args)
	{
		string data = Path.Combine(Path.GetTempPath(), "isar-player");
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--data") data = args[i + 1];
		Directory.CreateDirectory(data);
		Application.persistentDataPath = Path.GetFullPath(data);
		ISARStart.LoadScene();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			try { Run(line); }
			catch (Exception e) { Console.Error.WriteLine("player: " + line + ": " + e.Message); }
		}
		Wait(1f);
		return 0;
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void Wait(float seconds)
	{
		for (float t = 0f; t < seconds - 1e-4f; t += FrameTime) Player.Frame(FrameTime);
	}

	static void Touch(string phase, float x, float y, int finger)
	{
		var p = (TouchPhase)Enum.Parse(typeof(TouchPhase), phase, true);
		Input.SetTouch(finger, p, new Vector2(x, y));
		Player.Frame(FrameTime);
	}

	// Where a scene object is: on screen (pixels, and its distance), in the world, turned, scaled.
	static void Show(string name)
	{
		GameObject g = GameObject.Find(name);
		if (g == null) throw new ArgumentException("no object " + name);
		Transform t = g.transform;
		Console.WriteLine(g.name + ": screen " + Camera.main.WorldToScreenPoint(t.position) + " position " + t.position + " rotation " + t.eulerAngles + " scale " + t.lossyScale);
	}

	static void Run(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "wait": Wait(F(w[1])); return;
			case "touch": Touch(w[1], F(w[2]), F(w[3]), w.Length > 4 ? int.Parse(w[4]) : 0); return;
			case "tap": Touch("began", F(w[1]), F(w[2]), 0); Touch("ended", F(w[1]), F(w[2]), 0); return;
			case "track": AndroidHost.TargetInView = w[1] == "on"; return;
			case "fullscreen": AndroidHost.VideoFullScreen = w[1] == "on"; return;
			case "gyro": Input.gyro.attitude = new Quaternion(F(w[1]), F(w[2]), F(w[3]), F(w[4])); return;
			case "pause": Player.ApplicationPause(true); return;
			case "resume": Player.ApplicationPause(false); return;
			case "show": Show(line.Substring(5).Trim()); return;
		}
		if (w.Length < 2) throw new ArgumentException("expected: <object> <method> [argument]");
		int start = line.IndexOf(w[1], line.IndexOf(w[0]) + w[0].Length) + w[1].Length;
		string argument = w.Length > 2 ? line.Substring(start).Trim() : null;
		if (argument != null && argument.StartsWith("@")) argument = File.ReadAllText(argument.Substring(1));
		Player.SendMessage(w[0], w[1], argument);
	}
}
