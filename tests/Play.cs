using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using PlayData;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game through the example's scenes, as a person would: a fresh save each boot unless
/// kept, then presses, touches and frames.
/// </summary>
public static class Play
{
	static string save;
	static Dictionary<FieldInfo, object> statics;

	public static void Boot(Dictionary<string, string> prefs = null, bool keepSave = false, float settle = 1f)
	{
		if (!keepSave) {
			save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(save);
			if (prefs != null) File.WriteAllLines(Path.Combine(save, "PlayerPrefs.txt"), prefs.Select(p => p.Key + "\t" + Uri.EscapeDataString(p.Value)));
		}
		// The game's statics start over, as in a new process.
		if (statics == null) {
			statics = new Dictionary<FieldInfo, object>();
			foreach (Type t in typeof(GameManager).Assembly.GetTypes()) {
				if (t.ContainsGenericParameters) continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
					if (!f.IsLiteral && !f.IsInitOnly) statics[f] = f.GetValue(null);
				}
			}
		}
		foreach (var s in statics) s.Key.SetValue(null, s.Value is System.Collections.IList && !(s.Value is Array) ? Activator.CreateInstance(s.Value.GetType()) : s.Value);
		Program.Start(save);
		Host.Run(settle);
	}
	public static Dictionary<string, string> Coins(int coins, string unlocked = "", string passed = "")
	{
		return new Dictionary<string, string> { { "cheese", "i" + (coins ^ LocalData.MaskCode) }, { "stage", "s" + unlocked }, { "passed", "s" + passed } };
	}

	public static GameObject Obj(string name) { return Host.Objects.First(g => g.name == name); }
	public static T Get<T>(string name) { return Obj(name).GetComponent<T>(); }
	public static string Text(string name) { return Get<Text>(name).text; }
	public static bool Active(string name) { return Host.Objects.Any(g => g.name == name && g.activeInHierarchy); }
	public static bool Seen(string name) { return Program.Visible<Component>().Any(c => c.name == name); }
	/// <summary>Presses the active button of that name as the scene wires it, then runs a frame.</summary>
	public static void Press(string name)
	{
		Host.Objects.First(g => g.name == name && g.activeInHierarchy && g.GetComponent<Button>() != null).GetComponent<Button>().onClick.Invoke();
		Host.Frame();
	}
	public static bool Sounding(string clip)
	{
		return Host.Objects.SelectMany(g => g.GetComponents<AudioSource>()).SelectMany(a => a.Playing()).Contains(clip);
	}
	public static void Wait(float seconds) { Host.Run(seconds); }
	/// <summary>Runs frames until done holds, or the seconds are up.</summary>
	public static void Until(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += Host.FrameTime) Host.Frame();
	}
	public static void Tap(float x = 900, float y = 400, float hold = 0.1f)
	{
		Host.Touch(x, y);
		Wait(hold);
		Host.Release();
		Host.Frame();
	}
	public static void Drag(float x1, float x2, float y = 400) { Program.Run(new[] { "drag", "" + x1, "" + y, "" + x2, "" + y }); }

	/// <summary>From the stage select: stage, level, Yes, the start button, a touch; the run is on.</summary>
	public static void Enter(int stage, string level = "Easy", bool start = true)
	{
		Press("Stage" + stage);
		Wait(0.5f);
		Press(level);
		Wait(0.2f);
		Press("Yes");
		Wait(2f);
		if (!start) return;
		Press("Start");
		Wait(1.5f);
		Tap();
		Wait(0.5f);
	}
	public static GameManager Gm { get { return ControllerCenter.gameManager; } }
	public static GameObject Car { get { return GameObject.FindGameObjectWithTag("Player"); } }
	public static int Saved(string key) { return PlayerPrefs.GetInt(key); }
	public static int Unmasked { get { return UserData.maskedCoin ^ LocalData.MaskCode; } }
	/// <summary>Puts the car at x, z as if it had driven there, heading as given.</summary>
	public static void Place(GameObject g, float x, float z, float y = 0.1f)
	{
		g.transform.position = new Vector3(x, y, z);
		Wait(0.1f);
	}
	public static string Printed(Action act)
	{
		TextWriter old = Console.Out;
		StringWriter capture = new StringWriter();
		Console.SetOut(capture);
		try { act(); } finally { Console.SetOut(old); }
		return capture.ToString();
	}
}
