// Engine stand-in (not the real engine): time, input, application, saved preferences, resources,
// and the components that only keep state here (camera, light, particles, audio, renderer).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	/// <summary>Logs go nowhere; errors are kept in Host.errors (the example prints them).</summary>
	public static class Debug
	{
		public static void Log(object message) { }
		public static void LogError(object message) { Host.errors.Add(message + string.Empty); }
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		/// <summary>
		/// This stub always reports LinuxPlayer, unlike Unity, which reports the platform the
		/// player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string streamingAssetsPath { get; internal set; }
		public static string persistentDataPath { get; internal set; }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string loadedLevelName { get; internal set; }
		public static void LoadLevel(string name) { Host.LoadLevel(name, false); }
		public static void LoadLevelAdditive(string name) { Host.LoadLevel(name, true); }
		public static bool UnloadLevel(string name) { return Host.Unload(name); }
		/// <summary>
		/// This stub writes no file. Unity saves a PNG screenshot under the given name.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1136 by 640 in this stub, whereas Unity reports the real screen or
		/// window size.
		/// </summary>
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
	}

	public struct Touch
	{
		public Vector2 position;
	}

	/// <summary>One finger, set by Host; a finger also holds mouse button 0, as on a phone.</summary>
	public static class Input
	{
		static bool want, held, down, up;
		static Vector2 wantAt, at;
		internal static void Clear() { want = held = down = up = false; }
		internal static void Press(Vector2 p) { want = true; wantAt = p; }
		internal static void Lift() { want = false; }
		internal static void NextFrame()
		{
			down = want && !held;
			up = !want && held;
			held = want;
			if (want) at = wantAt;
		}
		public static int touchCount { get { return held || up ? 1 : 0; } }
		/// <summary>
		/// The index is ignored in this stub, so any index gives the one finger. Unity throws for
		/// an index at or beyond touchCount.
		/// </summary>
		public static Touch GetTouch(int index) { return new Touch { position = at }; }
		public static Vector3 mousePosition { get { return at; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
	}

	/// <summary>Kept in a file in persistentDataPath, read when the host starts.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath)) {
				int tab = line.IndexOf('\t');
				if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
			}
		}
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (var kv in values) lines.Add(Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static int GetInt(string key, int defaultValue = 0)
		{
			string s;
			int v;
			return values.TryGetValue(key, out s) && s.StartsWith("i") && int.TryParse(s.Substring(1), out v) ? v : defaultValue;
		}
		public static void SetInt(string key, int value) { values[key] = "i" + value; }
		public static string GetString(string key, string defaultValue = "")
		{
			string s;
			return values.TryGetValue(key, out s) && s.StartsWith("s") ? s.Substring(1) : defaultValue;
		}
		public static void SetString(string key, string value) { values[key] = "s" + value; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int readyFrame = Host.frame + 1;
		public bool isDone { get { return Host.frame >= readyFrame; } }
	}
	public class ResourceRequest : AsyncOperation
	{
		readonly Object loaded;
		internal ResourceRequest(Object asset) { loaded = asset; }
		public Object asset { get { return loaded; } }
	}
	/// <summary>Reads a local file (a path or a file:// address).</summary>
	public class WWW : AsyncOperation
	{
		public readonly byte[] bytes = new byte[0];
		public readonly string error;
		public WWW(string url)
		{
			try {
				bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
			} catch (Exception e) {
				error = e.Message;
			}
		}
	}

	/// <summary>Serves what the host registers (the asset database).</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path)
		{
			Object o;
			return assets.TryGetValue(path, out o) ? o : null;
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest(Load<T>(path)); }
		/// <summary>The object goes; a later Load reads the asset again as a new object.</summary>
		public static void UnloadAsset(Object asset)
		{
			if (ReferenceEquals(asset, null) || asset.destroyed) return;
			foreach (var kv in new List<KeyValuePair<string, Object>>(assets)) {
				if (ReferenceEquals(kv.Value, asset)) assets[kv.Key] = asset.CloneShallow();
			}
			asset.destroyed = true;
		}
	}

	public class Texture : Object { public int width, height; }
	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>Takes the size of a PNG image; there is nothing to draw.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only PNG data is accepted in this stub. Unity's LoadImage also accepts JPG and
			// decodes the pixels.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class AudioClip : Object
	{
		public float length;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = (float)lengthSamples / frequency };
		}
	}

	/// <summary>Keeps what plays and for how long; there is no sound output.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		float started = float.NegativeInfinity;
		List<KeyValuePair<AudioClip, float>> shots = new List<KeyValuePair<AudioClip, float>>();
		public bool isPlaying { get { return clip != null && (loop || Time.time < started + clip.length); } }
		public void Play() { started = Time.time; }
		public void Stop() { started = float.NegativeInfinity; }
		public void PlayOneShot(AudioClip c)
		{
			shots.RemoveAll(s => s.Value <= Time.time);
			if (c != null) shots.Add(new KeyValuePair<AudioClip, float>(c, Time.time + c.length));
		}
		/// <summary>Names of the clips sounding now.</summary>
		public List<string> Playing()
		{
			List<string> list = new List<string>();
			if (isPlaying && started > float.NegativeInfinity) list.Add(clip.name);
			foreach (var s in shots) {
				if (s.Value > Time.time) list.Add(s.Key.name);
			}
			return list;
		}
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;
		public float orthographicSize = 5f;
		public static Camera main {
			get {
				GameObject g = Host.Find(o => o.tag == "MainCamera" && o.GetComponent<Camera>() != null);
				return g == null ? null : g.GetComponent<Camera>();
			}
		}
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		/// <summary>
		/// This stub always maps as an orthographic camera, using orthographicSize. Unity uses the
		/// camera's own projection, which is perspective unless set otherwise.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 l = new Vector3((p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, (p.y / Screen.height - 0.5f) * 2f * orthographicSize, p.z);
			return transform.position + transform.rotation * l;
		}
	}

	public class Light : Behaviour { public Color color = Color.white; }

	public class ParticleSystem : Component
	{
		public bool loop;
		public float duration = 1f;
		float started = float.NegativeInfinity;
		public bool isPlaying { get { return loop ? started > float.NegativeInfinity : Time.time < started + duration; } }
		public void Play() { started = Time.time; }
		public void Stop() { started = float.NegativeInfinity; }
	}

	public class Renderer : Component { public bool enabled = true; }

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }
	public static class Handheld
	{
		/// <summary>
		/// These three methods do nothing in this stub. On a phone, Unity shows and hides the
		/// system activity indicator.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
}
