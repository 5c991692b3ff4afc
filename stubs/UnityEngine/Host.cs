// Engine stand-in (not the real engine): the player loop. The example (and the tests) register
// scenes, assets and resources here, start a scene, pass touches in and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 60f;
		public const string KeptScene = "DontDestroyOnLoad";
		public static readonly List<string> errors = new List<string>();
		public static readonly List<string> scenes = new List<string>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		public static int frame;

		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Timer> invokes = new List<Timer>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<string> additive = new List<string>();
		static bool assetMode;
		static int loading;
		static string buildingScene, activeScene, pendingLoad;
		static double now, fixedNow;

		class Routine { public MonoBehaviour owner; public IEnumerator it; public string name; public Coroutine handle; public object wait; public double until; public int frame; }
		class Timer { public MonoBehaviour owner; public string name; public double due; public float rate; }

		// ---- set-up, used by the example and the tests ----
		public static void Init(string persistentDataPath, string streamingAssetsPath)
		{
			foreach (GameObject g in objects.ToArray()) {
				if (g.transform.parentLink == null) DestroyNow(g);
			}
			objects.Clear(); toStart.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear();
			builders.Clear(); scenes.Clear(); additive.Clear(); errors.Clear();
			Resources.assets.Clear();
			Physics.Clear();
			Input.Clear();
			pendingLoad = activeScene = null;
			frame = 0; now = fixedNow = 0;
			Time.time = 0f;
			// Random restarts from seed 0 on each Init, so runs repeat, unlike Unity, which starts
			// each launch from a different seed.
			Random.seed = 0;
			Application.persistentDataPath = persistentDataPath;
			Application.streamingAssetsPath = streamingAssetsPath;
			Application.loadedLevelName = string.Empty;
			PlayerPrefs.Load();
		}
		public static void RegisterScene(string name, Action build) { builders[name] = build; }
		public static void RegisterResource(string path, Object asset) { Resources.assets[path] = asset; }
		/// <summary>Objects made inside build are assets (prefabs): no messages, found by nobody.</summary>
		public static void BuildAssets(Action build)
		{
			assetMode = true;
			try { build(); } finally { assetMode = false; }
		}
		public static void Start(string scene) { LoadNow(scene, false); }
		public static void Touch(float x, float y) { Input.Press(new Vector2(x, y)); }
		public static void Release() { Input.Lift(); }
		public static void Run(float seconds)
		{
			// Frames here last exactly FrameTime, unlike Unity, where frame length follows the
			// clock; Run(0.02f) is 1.2 frames, rounded to one.
			int n = Mathf.RoundToInt(seconds / FrameTime);
			for (int i = 0; i < n; i++) Frame();
		}
		public static IEnumerable<GameObject> Objects { get { return objects.FindAll(g => !g.destroyed); } }

		// ---- the frame ----
		public static void Frame()
		{
			frame++;
			now += FrameTime;
			Time.time = (float)now;
			Time.deltaTime = FrameTime;
			Input.NextFrame();
			RunStarts();
			// Fixed steps catch up without Unity's Time.maximumDeltaTime cap.
			while (fixedNow + Time.fixedDeltaTime <= now + 1e-6) {
				fixedNow += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = FrameTime;
			RunStarts();
			Broadcast("Update");
			RunInvokes();
			RunRoutines(false);
			Broadcast("LateUpdate");
			RunRoutines(true);
			foreach (var d in doomed.ToArray()) {
				if (d.Value <= now + 1e-6) {
					doomed.Remove(d);
					DestroyNow(d.Key);
				}
			}
			if (pendingLoad != null) {
				string s = pendingLoad;
				pendingLoad = null;
				LoadNow(s, false);
			}
			foreach (string s in additive.ToArray()) {
				additive.Remove(s);
				LoadNow(s, true);
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in toStart.ToArray()) {
				if (b.destroyed) {
					toStart.Remove(b);
				} else if (b.isActiveAndEnabled) {
					toStart.Remove(b);
					b.started = true;
					Message(b, "Start", null);
				}
			}
		}

		static void Broadcast(string message)
		{
			foreach (GameObject g in objects.ToArray()) {
				if (g.destroyed || !g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray()) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.started && b.enabled && !b.destroyed) Message(b, message, null);
				}
			}
		}

		// ---- messages ----
		static MethodInfo Method(Type type, string name, int args)
		{
			string key = type.FullName + "/" + name + "/" + args;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
				}
			}
			methods[key] = found;
			return found;
		}

		internal static object Call(MonoBehaviour b, string name, object arg)
		{
			MethodInfo m = Method(b.GetType(), name, 1);
			if (m == null || arg == null) m = Method(b.GetType(), name, 0) ?? m;
			if (m == null) return null;
			try {
				return m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			} catch (TargetInvocationException e) {
				Debug.LogError(b.GetType().Name + "." + name + ": " + e.InnerException);
				return null;
			}
		}
		static void Message(MonoBehaviour b, string name, object arg)
		{
			if (Method(b.GetType(), name, arg == null ? 0 : 1) != null) Call(b, name, arg);
		}
		internal static void Message(GameObject g, string name, object arg)
		{
			if (g.destroyed) return;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken && !b.destroyed) Message(b, name, arg);
			}
		}
		internal static void Send(GameObject g, string name, object arg)
		{
			bool received = false;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && (Method(b.GetType(), name, 1) ?? Method(b.GetType(), name, 0)) != null) {
					received = true;
					Call(b, name, arg);
				}
			}
			if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ---- lifecycle ----
		internal static void Register(GameObject g)
		{
			if (assetMode) {
				g.isAsset = true;
				return;
			}
			g.scene = buildingScene ?? activeScene;
			objects.Add(g);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken) {
				b.awoken = true;
				toStart.Add(b);
				Message(b, "Awake", null);
			}
			if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Message(b, "OnEnable", null);
		}
		static void WakeTree(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray()) {
				if (c is MonoBehaviour) Wake((MonoBehaviour)c);
			}
			foreach (Transform t in g.transform.children.ToArray()) WakeTree(t.go);
		}
		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && loading == 0 && c.go.Live && c.go.activeInHierarchy) Wake(b);
		}
		internal static void Enabled(Behaviour c, bool on)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || loading > 0 || !b.go.Live || !b.go.activeInHierarchy) return;
			if (on) Wake(b);
			else Message(b, "OnDisable", null);
		}
		internal static void SetActive(GameObject g, bool value)
		{
			if (g.activeSelfFlag == value) return;
			bool before = g.activeInHierarchy;
			g.activeSelfFlag = value;
			if (before == g.activeInHierarchy || loading > 0 || !g.Live) return;
			if (value) {
				WakeTree(g);
			} else {
				Quiet(g, true);
			}
		}
		// The objects below g that were active get OnDisable, and their coroutines stop.
		static void Quiet(GameObject g, bool top)
		{
			if (!top && !g.activeSelfFlag) return;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || !b.awoken) continue;
				if (b.enabled) Message(b, "OnDisable", null);
				StopRoutines(b, null);
			}
			foreach (Transform t in g.transform.children.ToArray()) Quiet(t.go, false);
		}

		internal static void Destroy(Object o, float t)
		{
			if (!ReferenceEquals(o, null)) doomed.Add(new KeyValuePair<Object, double>(o, now + t));
		}
		static void Tree(GameObject g, List<GameObject> list)
		{
			list.Add(g);
			foreach (Transform t in g.transform.children) Tree(t.go, list);
		}
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g == null) {
				Component c = (Component)o;
				// Destroying a Transform is skipped silently here, whereas Unity refuses it with
				// an error.
				if (c is Transform) return;
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken) {
					if (b.enabled && c.go.activeInHierarchy) Message(b, "OnDisable", null);
					Message(b, "OnDestroy", null);
				}
				c.go.components.Remove(c);
				c.destroyed = true;
				return;
			}
			if (g.activeInHierarchy && g.Live) Quiet(g, true);
			List<GameObject> tree = new List<GameObject>();
			Tree(g, tree);
			foreach (GameObject x in tree) {
				foreach (Component c in x.components.ToArray()) {
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.awoken) Message(b, "OnDestroy", null);
				}
			}
			if (g.transform.parentLink != null) g.transform.parentLink.children.Remove(g.transform);
			foreach (GameObject x in tree) {
				x.destroyed = true;
				foreach (Component c in x.components) c.destroyed = true;
				objects.Remove(x);
			}
		}
		internal static void KeepOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? ((Component)o).go;
			List<GameObject> tree = new List<GameObject>();
			Tree(g.transform.Root.go, tree);
			foreach (GameObject x in tree) x.scene = KeptScene;
			if (!scenes.Contains(KeptScene)) scenes.Insert(0, KeptScene);
		}

		// ---- scenes ----
		internal static void LoadLevel(string name, bool add)
		{
			if (!builders.ContainsKey(name)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded");
				return;
			}
			if (add) additive.Add(name);
			else pendingLoad = name;
		}
		static void LoadNow(string name, bool add)
		{
			if (!add) {
				foreach (GameObject g in objects.ToArray()) {
					if (g.scene != KeptScene && g.transform.parentLink == null) DestroyNow(g);
				}
				scenes.RemoveAll(s => s != KeptScene);
				activeScene = name;
				Application.loadedLevelName = name;
			}
			int first = objects.Count;
			loading++;
			buildingScene = name;
			try {
				builders[name]();
			} finally {
				buildingScene = null;
				loading--;
			}
			scenes.Add(name);
			foreach (GameObject g in objects.GetRange(first, objects.Count - first)) {
				if (g.transform.parentLink == null) WakeTree(g);
			}
		}
		internal static bool Unload(string name)
		{
			if (!scenes.Remove(name)) return false;
			foreach (GameObject g in objects.ToArray()) {
				if (g.scene == name && g.transform.parentLink == null) DestroyNow(g);
			}
			return true;
		}
		internal static GameObject Find(Predicate<GameObject> match)
		{
			foreach (GameObject g in objects) {
				if (!g.destroyed && g.activeInHierarchy && match(g)) return g;
			}
			return null;
		}
		internal static GameObject[] FindAll(Predicate<GameObject> match)
		{
			return objects.FindAll(g => !g.destroyed && g.activeInHierarchy && match(g)).ToArray();
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Action<Transform> place)
		{
			GameObject source = original as GameObject;
			if (source == null && original is Component) source = ((Component)original).go;
			if (source == null) return original.CloneShallow();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(source, null, map);
			root.name = source.name + "(Clone)";
			place(root.transform);
			foreach (Object o in map.Values) {
				if (o is MonoBehaviour) Remap(o, map);
			}
			if (loading == 0) WakeTree(root);
			return map[original];
		}
		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = source.transform is RectTransform ? new GameObject(source.name, typeof(RectTransform)) : new GameObject(source.name);
			g.tag = source.tag;
			g.layer = source.layer;
			g.activeSelfFlag = source.activeSelfFlag;
			g.transform.CopyLocal(source.transform);
			if (parent != null) {
				g.transform.parentLink = parent;
				parent.children.Add(g.transform);
			}
			map[source] = g;
			map[source.transform] = g.transform;
			for (int i = 1; i < source.components.Count; i++) {
				Component copy = (Component)source.components[i].CloneShallow();
				copy.go = g;
				MonoBehaviour b = copy as MonoBehaviour;
				if (b != null) b.awoken = b.started = false;
				g.components.Add(copy);
				map[source.components[i]] = copy;
			}
			foreach (Transform t in source.transform.children) CloneTree(t.go, g.transform, map);
			return g;
		}
		// References into the copied hierarchy point into the copy; lists and arrays are copied.
		static void Remap(Object copy, Dictionary<Object, Object> map)
		{
			for (Type t = copy.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(copy);
					if (v is Object) {
						Object target;
						if (map.TryGetValue((Object)v, out target)) f.SetValue(copy, target);
					} else if (v is Array && !v.GetType().GetElementType().IsValueType) {
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++) a.SetValue(Mapped(a.GetValue(i), map), i);
						f.SetValue(copy, a);
					} else if (v is IList && v.GetType().IsGenericType) {
						IList list = (IList)Activator.CreateInstance(v.GetType());
						foreach (object item in (IList)v) list.Add(Mapped(item, map));
						f.SetValue(copy, list);
					}
				}
			}
		}
		static object Mapped(object v, Dictionary<Object, Object> map)
		{
			Object target;
			return v is Object && map.TryGetValue((Object)v, out target) ? target : v;
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour b, string name, float time, float rate)
		{
			invokes.Add(new Timer { owner = b, name = name, due = now + time, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour b, string name)
		{
			invokes.RemoveAll(t => t.owner == (object)b && t.name == name);
		}
		static void RunInvokes()
		{
			foreach (Timer t in invokes.ToArray()) {
				if (t.owner.destroyed) {
					invokes.Remove(t);
				} else if (t.due <= now + 1e-6 && invokes.Contains(t)) {
					if (t.rate > 0) t.due += t.rate;
					else invokes.Remove(t);
					Call(t.owner, t.name, null);
				}
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator it, string name)
		{
			if (it == null) return null;
			if (!b.go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			Routine r = new Routine { owner = b, it = it, name = name, handle = new Coroutine() };
			Step(r);
			return r.handle;
		}
		internal static void StopRoutines(MonoBehaviour b, string name)
		{
			foreach (Routine r in routines.FindAll(r => r.owner == (object)b && (name == null || r.name == name))) {
				routines.Remove(r);
				r.handle.done = true;
			}
		}
		static void Step(Routine r)
		{
			routines.Remove(r);
			bool more;
			try {
				more = r.it.MoveNext();
			} catch (Exception e) {
				Debug.LogError(r.owner.GetType().Name + " coroutine: " + e);
				more = false;
			}
			if (!more) {
				r.handle.done = true;
				return;
			}
			r.wait = r.it.Current;
			r.frame = frame;
			WaitForSeconds w = r.wait as WaitForSeconds;
			if (w != null) r.until = now + w.seconds;
			routines.Add(r);
		}
		static void RunRoutines(bool endOfFrame)
		{
			foreach (Routine r in routines.ToArray()) {
				if (!routines.Contains(r)) continue;
				if (r.owner.destroyed || !r.owner.go.activeInHierarchy) {
					routines.Remove(r);
					continue;
				}
				object w = r.wait;
				bool ready;
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is WaitForSeconds) ready = now + 1e-6 >= r.until;
				else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else ready = r.frame < frame;
				if (ready) Step(r);
			}
		}
	}
}
