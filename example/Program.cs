using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: builds the scenes, runs frames at 1/60 s from scene "title", and passes
/// a person's touches and button presses in. Saved data stays in the folder given (save/).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Console.OutputEncoding = System.Text.Encoding.UTF8;
		Start(Path.GetFullPath(args.Length > 0 ? args[0] : "save"));
		Console.WriteLine("commands: wait S | touch X Y | release | drag X1 Y1 X2 Y2 | click NAME | show | load SCENE | quit");
		string line;
		while ((line = Console.ReadLine()) != null && Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries))) { }
		PlayerPrefs.Save();
	}

	/// <summary>Starts at "title" and returns once the stage select has started: no input reaches it before.</summary>
	public static void Start(string save)
	{
		Host.Init(save, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
		Scenes.Register();
		Host.Start("title");
		while (Application.loadedLevelName == "title") Host.Frame();
		Host.Frame();
	}

	static int errorsShown;

	/// <summary>Carries out one command; false on quit.</summary>
	public static bool Run(string[] cmd)
	{
		if (cmd.Length == 0) return true;
		float[] n = cmd.Skip(1).Select(s => float.TryParse(s, out float v) ? v : 0f).ToArray();
		switch (cmd[0]) {
			case "wait": Host.Run(n[0]); break;
			case "touch": Host.Touch(n[0], n[1]); Host.Frame(); break;
			case "release": Host.Release(); Host.Frame(); break;
			case "drag":
				for (int i = 0; i <= 10; i++) {
					Host.Touch(n[0] + (n[2] - n[0]) * i / 10f, n[1] + (n[3] - n[1]) * i / 10f);
					Host.Frame();
				}
				Host.Release();
				Host.Frame();
				break;
			case "click":
				Button button = Visible<Button>().FirstOrDefault(b => b.name == cmd[1] && b.interactable);
				if (button == null) Console.WriteLine("no button " + cmd[1] + " to press");
				else {
					// The engine logs a handler's exception and plays on.
					try { button.onClick.Invoke(); } catch (Exception e) { Debug.LogError(cmd[1] + ": " + e); }
				}
				Host.Frame();
				break;
			case "show": Show(); break;
			case "load": Application.LoadLevel(cmd[1]); Host.Frame(); break;
			case "quit": return false;
			default: Console.WriteLine("unknown command " + cmd[0]); break;
		}
		for (; errorsShown < Host.errors.Count; errorsShown++) Console.WriteLine("error: " + Host.errors[errorsShown]);
		return true;
	}

	// Active and enabled, under enabled canvases, and (for UI) on the screen.
	static bool Seen(Component c)
	{
		if (!c.gameObject.activeInHierarchy || (c is Behaviour && !((Behaviour)c).enabled)) return false;
		for (Transform t = c.transform; t != null; t = t.parent) {
			Canvas canvas = t.GetComponent<Canvas>();
			if (canvas != null && !canvas.enabled) return false;
		}
		Vector3 p = c.transform.position;
		return !(c.transform is RectTransform) || (p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height);
	}
	public static List<T> Visible<T>() where T : Component
	{
		List<T> list = new List<T>();
		foreach (GameObject g in Host.Objects) {
			foreach (T c in g.GetComponents<T>()) {
				if (Seen(c)) list.Add(c);
			}
		}
		return list;
	}

	/// <summary>What a person sees and hears now.</summary>
	public static void Show()
	{
		Console.WriteLine("scenes: " + string.Join(", ", Host.scenes));
		foreach (Text t in Visible<Text>()) Console.WriteLine(t.name + ": " + t.text.Replace("\n", " / "));
		Console.WriteLine("buttons: " + string.Join(", ", Visible<Button>().Select(b => b.name)));
		Console.WriteLine("shown: " + string.Join(", ", Visible<Image>().Where(i => i.GetComponent<Button>() == null).Select(i => i.name)
			.Concat(Visible<RawImage>().Where(r => r.texture != null).Select(r => r.name + " " + r.texture.width + "x" + r.texture.height))));
		Console.WriteLine("sound: " + string.Join(", ", Host.Objects.SelectMany(g => g.GetComponents<AudioSource>()).SelectMany(a => a.Playing())));
		GameObject car = GameObject.FindGameObjectWithTag("Player");
		if (car != null) {
			Vector3 v = car.GetComponent<Rigidbody>().velocity;
			Console.WriteLine(string.Format("car at {0} heading {1:F0} speed {2:F1}; police {3}; robots {4}", car.transform.position,
				car.transform.eulerAngles.y, new Vector3(v.x, 0, v.z).magnitude, GameObject.FindGameObjectsWithTag("Enemy").Length,
				GameObject.FindGameObjectsWithTag("Roomba").Length));
		}
	}
}
