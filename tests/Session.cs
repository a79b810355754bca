// Test helper: one program run, in its own assembly load context so that every test starts with
// fresh static state (the scripts keep much of theirs in statics). It loads the scene through the
// program's start (ISARStart.LoadScene), as the player does, and drives it as the player does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Session
{
	sealed class Context : AssemblyLoadContext
	{
		protected override Assembly Load(AssemblyName name)
		{
			if (name.Name != "Stubs" && name.Name != "ISAR") return null;
			return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
		}
	}

	const float FrameTime = 1f / 30f;
	readonly Assembly unity, program;
	public readonly string DataPath;

	public Session()
	{
		var context = new Context();
		unity = context.LoadFromAssemblyName(new AssemblyName("Stubs"));
		program = context.LoadFromAssemblyName(new AssemblyName("ISAR"));
		DataPath = Path.Combine(Path.GetTempPath(), "isar-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		SetStatic("UnityEngine.Application", "persistentDataPath", DataPath);
		Call(program, "ISARStart", "LoadScene");
	}

	public static string TestData(string name) { return Path.Combine(AppContext.BaseDirectory, "data", name); }

	object Call(Assembly a, string type, string method, params object[] args)
	{
		return a.GetType(type).GetMethods().First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);
	}
	public object Static(string type, string member)
	{
		Type t = (unity.GetType(type) ?? program.GetType(type));
		const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		var f = t.GetField(member, all);
		return f != null ? f.GetValue(null) : t.GetProperty(member, all).GetValue(null);
	}
	public void SetStatic(string type, string member, object value)
	{
		Type t = (unity.GetType(type) ?? program.GetType(type));
		const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		var f = t.GetField(member, all);
		if (f != null) f.SetValue(null, value); else t.GetProperty(member, all).SetValue(null, value);
	}

	/// <summary>The app calls seen so far, as "method(args)".</summary>
	public List<string> Calls { get { return (List<string>)Static("UnityEngine.AndroidHost", "Calls"); } }
	public int Count(string call) { return Calls.Count(c => c == call); }
	/// <summary>Script exceptions the frame loop caught (Unity logs them and goes on).</summary>
	public List<Exception> Errors { get { return (List<Exception>)Static("UnityEngine.Player", "Errors"); } }

	public void Send(string obj, string method, string argument = null) { Call(unity, "UnityEngine.Player", "SendMessage", obj, method, argument); }
	public void Wait(float seconds) { for (float t = 0f; t < seconds - 1e-4f; t += FrameTime) Frame(); }
	public void Frame() { Call(unity, "UnityEngine.Player", "Frame", FrameTime); }
	public void Track(bool inView) { SetStatic("UnityEngine.AndroidHost", "TargetInView", inView); }
	public void Pause(bool paused) { Call(unity, "UnityEngine.Player", "ApplicationPause", paused); }
	public void Touch(string phase, float x, float y, int finger = 0)
	{
		Type phases = unity.GetType("UnityEngine.TouchPhase");
		object position = Activator.CreateInstance(unity.GetType("UnityEngine.Vector2"), x, y);
		Call(unity, "UnityEngine.Input", "SetTouch", finger, Enum.Parse(phases, phase, true), position);
		Frame();
	}
	public void Tap(float x, float y) { Touch("began", x, y); Touch("ended", x, y); }
	/// <summary>One finger up (dy &gt; 0) or down the middle of the screen, then a second of frames.</summary>
	public void Swipe(float dy)
	{
		Touch("began", 360f, 640f);
		Touch("moved", 360f, 640f + dy / 2);
		Touch("moved", 360f, 640f + dy);
		Touch("ended", 360f, 640f + dy);
		Wait(1f);
	}

	/// <summary>GameObject.Find, as a dynamic object (null when none).</summary>
	public dynamic Find(string name) { return Call(unity, "UnityEngine.GameObject", "Find", name); }
	public dynamic Load(string path) { return Call(unity, "UnityEngine.Resources", "Load", path); }
	public dynamic Component(dynamic go, string type)
	{
		Type t = unity.GetType(type) ?? program.GetType(type);
		return go == null ? null : go.GetComponent(t);
	}
	/// <summary>A new scene object with the named components (stand-in or program types).</summary>
	public dynamic New(string name, params string[] components)
	{
		dynamic go = Activator.CreateInstance(unity.GetType("UnityEngine.GameObject"), name);
		foreach (string c in components) go.AddComponent(unity.GetType(c) ?? program.GetType(c));
		return go;
	}
	public bool Alive(dynamic obj) { return obj != null && !(bool)obj.Equals(null); }
}
