// Stand-in for the Unity engine (UnityEngine): the player loop and the stand-in-only host API (Engine) that the start
// and the tests use to play the host's part: run frames, register scenes and Resources, build prefabs, feed input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public static partial class Engine {
		internal static readonly List<SceneData> scenes = new List<SceneData>();     // loaded scenes, in load order
		internal static SceneData activeScene, buildingScene, dontDestroyScene;
		internal static SceneData SceneForNewObjects => buildingScene ?? activeScene;
		internal static readonly List<Component> live = new List<Component>();      // awoken components, in awake order
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		/// <summary>Layer names by number (Unity's built-in ones plus those named by the host); read by LayerMask.</summary>
		internal static readonly string[] LayerNames = new string[32];
		internal static int fixedSteps;
		static double fixedAccumulator;
		static Component[] buffer = new Component[64];

		/// <summary>After each FixedUpdate pass, with the fixed step (physics).</summary>
		internal static event Action<float> FixedStepped;
		/// <summary>Each frame after Update and coroutines, before LateUpdate (animators, audio clocks).</summary>
		internal static event Action FrameTicked;
		/// <summary>During Reset: clear static state.</summary>
		internal static event Action Resetting;

		static Engine() { Clear(); }

		// ---------------- host API ----------------
		public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;
		public static void RegisterResource(string name, Object asset) => resources[name] = asset;
		/// <summary>A root GameObject in no scene: it and what is parented under it get no messages and are not found.</summary>
		public static GameObject CreatePrefab(string name) => new GameObject(name, (SceneData)null);
		public static void NameLayer(int layer, string name) => LayerNames[layer] = name;
		public static void SetDataPath(string folder) {
			Directory.CreateDirectory(folder);
			Application.persistentDataPath = Path.GetFullPath(folder);
			PlayerPrefs.Unload();
		}
		public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
		public static void SetPointer(Vector2 position, bool down) => Input.SetPointer(position, down);
		/// <summary>Types text into the immediate-mode text field that has the keyboard: its text in the next OnGUI pass.</summary>
		public static void Type(string text) => UnityEngine.GUI.s_Typed = text;
		/// <summary>The immediate-mode controls drawn in the last OnGUI pass, in drawing order ("button at X Y: text").</summary>
		public static IReadOnlyList<string> GuiControls => UnityEngine.GUI.s_Drawn;
		public static bool HasQuit { get; private set; }
		public static List<string> LogLines { get; } = new List<string>();

		public static void Log(string source, string message) {
			string line = $"[{source}] {message}";
			Console.WriteLine(line);
			LogLines.Add(line);
		}

		/// <summary>Runs frames of 1/60 s of unscaled time.</summary>
		public static void Step(int frames = 1) {
			for (int i = 0; i < frames; i++) Frame(1f / 60f);
		}

		public static void Pause(bool paused) => SendToLive(m => m.OnApplicationPause, paused);

		public static void Quit() {
			if (HasQuit) return;
			HasQuit = true;
			SendToLive(m => m.OnApplicationQuit, null);
			// as the player unloads everything on quit: OnDisable and OnDestroy to every live object
			foreach (GameObject go in LiveObjects()) if (go.transform.m_Parent == null) DestroyNow(go);
			live.RemoveAll(c => c.m_Destroyed);
			PlayerPrefs.Save();
		}

		/// <summary>Sends one message to every live component on an active object.</summary>
		static void SendToLive(Func<Messages, MethodInfo> pick, object arg) {
			foreach (Component c in live.ToArray())
				if (!c.m_Destroyed && c.m_GameObject.IsLive && c.m_GameObject.activeInHierarchy) Call(c, pick(c.m_Messages), arg);
		}

		/// <summary>Every live GameObject (loaded scenes, then DontDestroyOnLoad), active or not.</summary>
		public static IEnumerable<GameObject> LiveObjects() {
			var l = new List<GameObject>();
			foreach (SceneData s in scenes) if (s.loaded) foreach (GameObject r in s.roots) AddTree(r, l);
			foreach (GameObject r in dontDestroyScene.roots) AddTree(r, l);
			return l;
		}
		static void AddTree(GameObject go, List<GameObject> l) {
			if (go.m_Destroyed) return;
			l.Add(go);
			foreach (Transform c in go.transform.m_Children) AddTree(c.m_GameObject, l);
		}

		/// <summary>Clears the whole world between tests.</summary>
		public static void Reset() {
			foreach (GameObject go in LiveObjects()) { go.m_Destroyed = true; foreach (Component c in go.components) c.m_Destroyed = true; }
			Clear();
			Resetting?.Invoke();
		}
		static void Clear() {
			scenes.Clear(); live.Clear(); coroutines.Clear(); pendingDestroy.Clear(); pendingLoads.Clear();
			sceneBuilders.Clear(); resources.Clear();
			dontDestroyScene = new SceneData("DontDestroyOnLoad") { loaded = true };
			activeScene = new SceneData("Untitled") { loaded = true };
			scenes.Add(activeScene);
			buildingScene = null;
			inFrame = false;
			Array.Clear(LayerNames);
			LayerNames[0] = "Default"; LayerNames[1] = "TransparentFX"; LayerNames[2] = "Ignore Raycast"; LayerNames[4] = "Water"; LayerNames[5] = "UI";
			fixedSteps = 0; fixedAccumulator = 0;
			PlayerPrefs.Unload(); Time.Reset(); Input.Reset();
			LogLines.Clear();
			HasQuit = false;
		}

		// ---------------- the frame ----------------
		static bool inFrame;
		static void Frame(float dt) {
			inFrame = true;
			Time.BeginFrame(dt);
			Input.BeginFrame();
			RunPendingLoads();
			Broadcast(null, true);
			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-7 && Time.fixedDeltaTime > 0f) {
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.BeginFixedStep();
				Broadcast(m => m.FixedUpdate, true);
				FixedStepped?.Invoke(Time.fixedDeltaTime);
				fixedSteps++;
				ResumeCoroutines(true);
				Time.EndFixedStep();
			}
			Broadcast(m => m.Update, true);
			ResumeCoroutines(false);
			FrameTicked?.Invoke();
			Broadcast(m => m.LateUpdate, true);
			UnityEngine.GUI.BeginPass();
			Broadcast(m => m.OnGUI, false);
			UnityEngine.GUI.s_Typed = null;
			FlushDestroys();
			Input.EndFrame();
			inFrame = false;
		}

		/// <summary>Sends one message to every enabled live component (Start first where due); pick null: Start only.</summary>
		static void Broadcast(Func<Messages, MethodInfo> pick, bool start) {
			int n = live.Count;
			if (buffer.Length < n) buffer = new Component[n * 2];
			live.CopyTo(buffer);
			for (int i = 0; i < n; i++) {
				Component c = buffer[i];
				buffer[i] = null;
				if (c.m_Destroyed || !c.m_Enabled || Dying(c)) continue;
				if (start && !c.m_Started) { c.m_Started = true; Call(c, c.m_Messages.Start); if (c.m_Destroyed || !c.m_Enabled) continue; }
				if (pick != null) { MethodInfo m = pick(c.m_Messages); if (m != null) Call(c, m); }
			}
		}

		/// <summary>Destroy was called on it or an object above it: it gets no more frame messages.</summary>
		static bool Dying(Component c) {
			if (pendingDestroy.Count == 0) return false;
			if (c.m_Dying) return true;
			for (Transform t = c.m_GameObject.transform; t != null; t = t.m_Parent) if (t.m_GameObject.m_Dying) return true;
			return false;
		}

		static void ResumeCoroutines(bool fixedStep) {
			if (coroutines.Count == 0) return;
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (co.owner.m_Destroyed) { co.Stop(); continue; }
				if (fixedStep ? co.ReadyAfterFixedStep : co.ReadyInFrame) co.Advance();
			}
			coroutines.RemoveAll(co => co.done);
		}

		// ---------------- messages ----------------
		internal sealed class Messages {
			public MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;
		}
		static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		internal static Messages MessagesOf(Type t) {
			if (messageCache.TryGetValue(t, out Messages m)) return m;
			m = new Messages();
			foreach (FieldInfo f in typeof(Messages).GetFields()) f.SetValue(m, FindMethod(t, f.Name));
			return messageCache[t] = m;
		}

		/// <summary>The instance method of that name (private ones too, base types too) with at most one parameter.</summary>
		internal static MethodInfo FindMethod(Type type, string name) {
			if (methodCache.TryGetValue((type, name), out MethodInfo found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(flags))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.ContainsGenericParameters) { found = mi; break; }
			return methodCache[(type, name)] = found;
		}

		internal static void Call(Object target, MethodInfo m, object arg = null) {
			if (m == null) return;
			if (!paramCounts.TryGetValue(m, out int n)) paramCounts[m] = n = m.GetParameters().Length;
			try {
				object r = m.Invoke(target, n == 1 ? new[] { arg } : null);
				if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
			} catch (TargetInvocationException ex) { LogException(ex.InnerException); }
			catch (ArgumentException ex) { LogException(ex); }
		}
		static readonly Dictionary<MethodInfo, int> paramCounts = new Dictionary<MethodInfo, int>();

		/// <summary>SendMessage on one component; true when it has such a method.</summary>
		internal static bool Invoke(Component c, string methodName, object value) {
			MethodInfo m = FindMethod(c.GetType(), methodName);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			if (ps.Length == 1 && value == null && ps[0].ParameterType.IsValueType) value = Activator.CreateInstance(ps[0].ParameterType);
			Call(c, m, value);
			return true;
		}

		internal static void LogException(Exception e) {
			Console.Error.WriteLine(e);
			Log("Exception", $"{e.GetType().Name}: {e.Message} (in {e.TargetSite?.DeclaringType?.Name}.{e.TargetSite?.Name})");
		}

		internal static void SendCreated(ScriptableObject so) {
			Messages m = MessagesOf(so.GetType());
			Call(so, m.Awake);
			Call(so, m.OnEnable);
		}

		/// <summary>Brings the messages of the object and its children in line with their state (Awake, OnEnable, OnDisable).</summary>
		internal static void Refresh(GameObject go) {
			foreach (Component c in go.components.ToArray()) RefreshComponent(c);
			foreach (Transform t in go.transform.m_Children.ToArray()) Refresh(t.m_GameObject);
		}

		internal static void RefreshComponent(Component c) {
			if (c.m_Destroyed) return;
			GameObject go = c.m_GameObject;
			bool active = go.IsLive && go.activeInHierarchy;
			if (active && !c.m_Awoken) {
				c.m_Awoken = true;
				c.m_Messages = MessagesOf(c.GetType());
				live.Add(c);
				Call(c, c.m_Messages.Awake);
				if (c.m_Destroyed) return;
				active = go.IsLive && go.activeInHierarchy;
			}
			if (active && c.IsSelfEnabled && !c.m_Enabled) {
				c.m_Enabled = true;
				Call(c, c.m_Messages.OnEnable);
			} else if (c.m_Enabled && !(active && c.IsSelfEnabled)) {
				c.m_Enabled = false;
				Call(c, c.m_Messages.OnDisable);
			}
			if (!active && c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		// ---------------- destroy ----------------
		static void FlushDestroys() {
			bool any = false;
			while (pendingDestroy.Count > 0) {
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) { DestroyNow(o); any = true; }
			}
			if (any) live.RemoveAll(c => c.m_Destroyed);
		}

		internal static void DestroyNow(Object o) {
			if (o == null) return;
			if (o is GameObject go) {
				var all = new List<GameObject>();
				AddTree(go, all);
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray())
						if (c.m_Enabled) { c.m_Enabled = false; Call(c, c.m_Messages.OnDisable); }
				foreach (GameObject g in all)
					foreach (Component c in g.components.ToArray()) if (c.m_Awoken && !c.m_Destroyed) Call(c, c.m_Messages.OnDestroy);
				Transform t = go.transform;
				if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
				else go.m_Scene?.roots.Remove(go);
				foreach (GameObject g in all) {
					g.m_Destroyed = true;
					foreach (Component c in g.components) { c.m_Destroyed = true; if (c is MonoBehaviour mb) mb.StopAllCoroutines(); }
				}
			} else if (o is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			} else if (o is Component c) {
				if (c.m_Enabled) { c.m_Enabled = false; Call(c, c.m_Messages.OnDisable); }
				if (c.m_Awoken) Call(c, c.m_Messages.OnDestroy);
				c.m_Destroyed = true;
				c.m_GameObject.components.Remove(c);
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			} else {
				o.m_Destroyed = true;
			}
		}

		// ---------------- find ----------------
		/// <summary>Components (or GameObjects) of a type on the active objects of the loaded scenes (then DontDestroyOnLoad),
		/// in hierarchy order, collected in one walk.</summary>
		internal static List<Object> FindAll(Type type) {
			var found = new List<Object>();
			foreach (SceneData s in scenes) if (s.loaded) foreach (GameObject r in s.roots) FindIn(r, type, found);
			foreach (GameObject r in dontDestroyScene.roots) FindIn(r, type, found);
			return found;
		}
		static void FindIn(GameObject go, Type type, List<Object> found) {
			if (go.m_Destroyed || !go.m_ActiveSelf) return;   // below an inactive object nothing is active in the hierarchy
			if (type.IsInstanceOfType(go)) found.Add(go);
			else foreach (Component c in go.components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
			foreach (Transform t in go.transform.m_Children) FindIn(t.m_GameObject, type, found);
		}

		// ---------------- scenes ----------------
		internal static AsyncOperation QueueLoad(string name, SceneManagement.LoadSceneMode mode) {
			if (!sceneBuilders.ContainsKey(name)) {
				Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation { sceneName = name, mode = mode };
			pendingLoads.Add(op);
			if (!inFrame) RunPendingLoads();   // the host's load (e.g. the first scene at launch) runs at once
			return op;
		}

		static void RunPendingLoads() {
			if (pendingLoads.Count == 0) return;
			AsyncOperation[] ops = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (AsyncOperation op in ops) {
				LoadNow(op.sceneName, op.mode);
				op.isDone = true;
			}
		}

		/// <summary>Single: destroys every root not kept by DontDestroyOnLoad, unloads the scenes; then runs the builder
		/// with messages held back, and wakes the new scene's objects.</summary>
		static void LoadNow(string name, SceneManagement.LoadSceneMode mode) {
			if (mode == SceneManagement.LoadSceneMode.Single) {
				foreach (SceneData s in scenes.ToArray()) {
					foreach (GameObject r in s.roots.ToArray()) DestroyNow(r);
					s.loaded = false;
				}
				scenes.Clear();
				live.RemoveAll(c => c.m_Destroyed);
			}
			var scene = new SceneData(name);
			scenes.Add(scene);
			if (mode == SceneManagement.LoadSceneMode.Single) activeScene = scene;
			SceneData outer = buildingScene;
			buildingScene = scene;
			try { sceneBuilders[name](); }
			finally { buildingScene = outer; }
			scene.loaded = true;
			foreach (GameObject r in scene.roots.ToArray()) Refresh(r);
		}
	}
}
