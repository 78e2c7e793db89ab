// Engine stand-in: the player loop that Unity would run. It keeps the scene's objects, sends the script
// messages in Unity's order (Awake, OnEnable, Start, Update, coroutines, OnDisable, OnDestroy), runs
// coroutines, Invoke and tweens, destroys at the end of the frame, loads levels through the builders that
// the host registers, and paces Time by real elapsed time. The host (start example, tests) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public static class PlayerLoop {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<InvokeCall> invokes = new List<InvokeCall>();
		static List<Func<bool>> tickers = new List<Func<bool>>();
		static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static Dictionary<string, KeyValuePair<int, Action>> levels = new Dictionary<string, KeyValuePair<int, Action>>();
		internal static Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static string pendingLevel;
		static AsyncOperation pendingLoad;
		internal static int assetDepth, buildDepth, pendingRequests, generation;
		static Stopwatch clock = Stopwatch.StartNew();
		static double lastFrame;

		/// <summary>Game seconds per real second while no web request is pending (tests run faster).</summary>
		public static float TimeFactor = 1f;
		/// <summary>Real milliseconds slept per frame.</summary>
		public static int FrameSleep = 5;
		public static bool QuitRequested { get; internal set; }
		public static int FrameCount { get; private set; }
		/// <summary>Web requests under way.</summary>
		public static int PendingRequests { get { return pendingRequests; } }
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static event Action<string> OnLog;

		internal class InvokeCall {
			public MonoBehaviour owner; public MethodInfo method; public float time, rate;
		}

		internal static void Log(string line) {
			Console.WriteLine(line);
			OnLog?.Invoke(line);
		}
		internal static void LogException(Exception e) {
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			Log("Exception: " + e);
		}

		// ---- host API -------------------------------------------------------------------------------

		/// <summary>Forgets every object, level, prefab and timer: the state of a process just started.</summary>
		public static void Reset() {
			foreach (GameObject g in objects.ToList()) if (!g.destroyed) DestroyNow(g);
			objects.Clear(); components.Clear(); coroutines.Clear(); invokes.Clear(); tickers.Clear(); destroys.Clear();
			levels.Clear(); prefabs.Clear(); Exceptions.Clear(); Resources.cache.Clear();
			pendingLevel = null; pendingLoad = null; assetDepth = buildDepth = pendingRequests = 0; generation++; QuitRequested = false; OnLog = null;
			Time.time = 0f; Time.deltaTime = 0f; Time.timeScale = 1f; FrameCount = 0; lastFrame = clock.Elapsed.TotalSeconds;
			Application.loadedLevelName = string.Empty; Application.loadedLevel = -1;
			Input.Clear();
		}

		/// <summary>Registers the builder of a level: it creates the level's objects with their inspector values.</summary>
		public static void RegisterLevel(string name, int index, Action build) { levels[name] = new KeyValuePair<int, Action>(index, build); }

		/// <summary>Creates objects as a scene holds them: Awake and OnEnable run after the builder has set their fields.</summary>
		public static void Build(Action build) {
			buildDepth++;
			try { build(); } finally { buildDepth--; }
			if (buildDepth == 0) foreach (GameObject g in objects.ToList()) RefreshTree(g, false);
		}

		/// <summary>Creates a prefab (an asset: not in the scene, never awake) that Resources.Load returns for the path.</summary>
		public static GameObject RegisterPrefab(string path, Func<GameObject> build) {
			assetDepth++;
			GameObject go;
			try { go = build(); } finally { assetDepth--; }
			prefabs[path] = go;
			return go;
		}

		/// <summary>Sends OnApplicationPause to the active scripts, as the device does when the app goes to the background.</summary>
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

		/// <summary>Calls fn on each frame until it returns false.</summary>
		public static void AddTicker(Func<bool> fn) { tickers.Add(fn); }

		public static void RunFrames(int count) { for (int i = 0; i < count && !QuitRequested; i++) Step(); }
		public static void Run(float gameSeconds) {
			float end = Time.time + gameSeconds;
			Stopwatch guard = Stopwatch.StartNew();
			while (Time.time < end && !QuitRequested && guard.Elapsed.TotalSeconds < gameSeconds * 4 + 30) Step();
		}
		/// <summary>Runs frames until the condition holds; false when realSeconds passed first.</summary>
		public static bool RunUntil(Func<bool> condition, float realSeconds = 20f) {
			Stopwatch guard = Stopwatch.StartNew();
			while (!condition()) {
				if (QuitRequested || guard.Elapsed.TotalSeconds > realSeconds) return false;
				Step();
			}
			return true;
		}
		public static void RunUntilQuit() { while (!QuitRequested) Step(); }

		/// <summary>One frame: Start, Update, Invoke, coroutines, tweens, end-of-frame coroutines, destroys, level loads.</summary>
		public static void Step() {
			if (FrameSleep > 0) Thread.Sleep(FrameSleep);
			double now = clock.Elapsed.TotalSeconds;
			float real = (float)(now - lastFrame);
			lastFrame = now;
			float factor = pendingRequests > 0 ? 1f : TimeFactor;
			// Unscaled time here is multiplied by TimeFactor. With a factor above 1, it runs
			// faster than the wall clock, unlike Unity, where unscaled time follows real time.
			Time.unscaledDeltaTime = Math.Min(real * factor, 1f / 3f);
			Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += Time.unscaledDeltaTime;
			FrameCount++;

			// Each frame sends Update only. No FixedUpdate or LateUpdate message is ever sent,
			// unlike Unity, which calls FixedUpdate on physics steps and LateUpdate after every
			// Update.
			RunStarts();
			foreach (Component c in components.ToList())
				if (c is MonoBehaviour mb && mb.started && mb.enabledState && !mb.destroyed) Call(mb, "Update", null);
			RunInvokes();
			RunCoroutines(false);
			foreach (Func<bool> t in tickers.ToList()) {
				bool more;
				try { more = t(); } catch (Exception e) { LogException(e); more = false; }
				if (!more) tickers.Remove(t);
			}
			RunCoroutines(true);
			for (int i = 0; i < destroys.Count; i++) {
				if (destroys[i].Value > Time.time) continue;
				Object o = destroys[i].Key;
				destroys.RemoveAt(i--);
				if (!o.destroyed) DestroyNow(o);
			}
			if (pendingLevel != null) LoadPending();
			Input.EndFrame();
		}

		// ---- objects and messages --------------------------------------------------------------------

		internal static void Register(GameObject g) { if (!g.isAsset) objects.Add(g); }
		internal static void Register(Component c) { if (!c.owner.isAsset) components.Add(c); }

		internal static IEnumerable<Object> FindObjects(Type type) {
			if (type == typeof(GameObject)) return objects.Where(g => !g.destroyed && g.activeInHierarchy).Cast<Object>().ToList();
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.owner.activeInHierarchy).Cast<Object>().ToList();
		}

		internal static MethodInfo FindMethod(Type type, string name) {
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			methods[key] = m;
			return m;
		}

		/// <summary>Calls a script message by name, as Unity does, logging what it throws.</summary>
		internal static object Call(MonoBehaviour mb, string name, object arg) {
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return null;
			try {
				object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message whose method returns an IEnumerator is run as a coroutine here,
				// Update included. Unity refuses a coroutine Update instead of running it.
				if (r is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e, null);
				return r;
			} catch (Exception e) { LogException(e); return null; }
		}

		internal static void Broadcast(string message, object arg) {
			foreach (Component c in components.ToList())
				if (c is MonoBehaviour mb && mb.enabledState && !mb.destroyed) Call(mb, message, arg);
		}

		/// <summary>Brings a component's messages in line with its state: Awake once its object is active, then
		/// OnEnable or OnDisable as it becomes active and enabled or stops being so.</summary>
		internal static void Refresh(Component c) {
			if (c.destroyed || c.owner.isAsset || buildDepth > 0) return;
			bool active = c.owner.activeInHierarchy;
			if (active && !c.awakened) {
				c.awakened = true;
				if (c is MonoBehaviour a) Call(a, "Awake", null);
				if (c.destroyed) return;
				active = c.owner.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			bool want = c.awakened && active && (b == null || b.enabled);
			if (want && !c.enabledState) {
				c.enabledState = true;
				if (c is MonoBehaviour mb) Call(mb, "OnEnable", null);
			} else if (!want && c.enabledState) {
				c.enabledState = false;
				if (c is MonoBehaviour mb) {
					Call(mb, "OnDisable", null);
					if (!c.owner.activeInHierarchy) StopCoroutines(mb, x => true);
				}
			}
		}
		internal static void RefreshTree(GameObject g) { RefreshTree(g, true); }
		static void RefreshTree(GameObject g, bool children) {
			foreach (Component c in g.components.ToList()) Refresh(c);
			if (children) foreach (Transform t in g.transformComponent.children.ToList()) RefreshTree(t.owner, true);
		}

		static void RunStarts() {
			for (int round = 0; round < 10; round++) {
				List<MonoBehaviour> todo = components.OfType<MonoBehaviour>().Where(m => !m.started && m.enabledState && !m.destroyed).ToList();
				if (todo.Count == 0) return;
				foreach (MonoBehaviour mb in todo) {
					if (mb.started || !mb.enabledState || mb.destroyed) continue;
					mb.started = true;
					Call(mb, "Start", null);
				}
			}
		}

		// ---- destroy ----------------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object o, float t) { destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

		internal static void DestroyNow(Object o) {
			if (o is GameObject g) {
				List<GameObject> tree = new List<GameObject>();
				Subtree(g, tree);
				foreach (GameObject x in tree) foreach (Component c in x.components) Disable(c);
				foreach (GameObject x in tree) foreach (Component c in x.components) Destroying(c);
				foreach (GameObject x in tree) foreach (Component c in x.components) Finish(c);
				foreach (GameObject x in tree) { x.destroyed = true; objects.Remove(x); }
				if (g.transformComponent.parentTransform != null) g.transformComponent.parentTransform.children.Remove(g.transformComponent);
			} else if (o is Component c) {
				Disable(c);
				Destroying(c);
				Finish(c);
				c.owner.components.Remove(c);
			} else {
				o.destroyed = true;
			}
		}
		static void Subtree(GameObject g, List<GameObject> into) {
			into.Add(g);
			foreach (Transform t in g.transformComponent.children) Subtree(t.owner, into);
		}
		static void Disable(Component c) {
			if (!c.enabledState) return;
			c.enabledState = false;
			if (c is MonoBehaviour mb) Call(mb, "OnDisable", null);
		}
		// OnDestroy runs on every component of a destroyed tree before any is marked, so each can still find the others.
		static void Destroying(Component c) {
			if (!c.destroyed && c is MonoBehaviour mb && mb.awakened) Call(mb, "OnDestroy", null);
		}
		static void Finish(Component c) {
			if (c.destroyed) return;
			if (c is MonoBehaviour mb) {
				StopCoroutines(mb, x => true);
				invokes.RemoveAll(i => i.owner == mb);
			}
			c.destroyed = true;
			components.Remove(c);
		}

		// ---- coroutines, Invoke -------------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name) {
			if (routine == null) return null;
			if (!owner.owner.activeInHierarchy || owner.destroyed) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, root = routine, methodName = name };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
			foreach (Coroutine co in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { co.done = true; coroutines.Remove(co); }
		}

		static void Advance(Coroutine co) {
			co.waitFor = null; co.endOfFrame = false; co.resumeTime = 0f;
			while (!co.done) {
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); } catch (Exception e) { LogException(e); moved = false; co.done = true; }
				if (co.done) { coroutines.Remove(co); return; }
				if (!moved) {
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) co.resumeTime = Time.time + w.seconds;
				else if (y is WaitForEndOfFrame) co.endOfFrame = true;
				else if (y is Coroutine || y is WWW || y is AsyncOperation) co.waitFor = y;
				co.resumeFrame = FrameCount + 1;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame) {
			if (co.endOfFrame != endOfFrame) return false;
			if (endOfFrame) return true;
			if (FrameCount < co.resumeFrame || Time.time < co.resumeTime) return false;
			if (co.waitFor is Coroutine c) return c.done;
			if (co.waitFor is WWW w) return w.isDone;
			if (co.waitFor is AsyncOperation a) return a.isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToList())
				if (!co.done && !co.owner.destroyed && co.owner.owner.activeInHierarchy && Ready(co, endOfFrame)) Advance(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate) {
			MethodInfo m = FindMethod(owner.GetType(), name);
			if (m == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called."); return; }
			invokes.Add(new InvokeCall { owner = owner, method = m, time = Time.time + time, rate = rate });
		}

		static void RunInvokes() {
			foreach (InvokeCall i in invokes.ToList()) {
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.time < i.time) continue;
				if (i.rate < 0) invokes.Remove(i); else i.time += Math.Max(i.rate, 0.001f);
				try { i.method.Invoke(i.owner, null); } catch (Exception e) { LogException(e); }
			}
		}

		// ---- levels -----------------------------------------------------------------------------------

		internal static AsyncOperation LoadLevel(string name) {
			pendingLevel = name;
			pendingLoad = new AsyncOperation();
			return pendingLoad;
		}

		static void LoadPending() {
			string name = pendingLevel;
			AsyncOperation op = pendingLoad;
			pendingLevel = null;
			foreach (GameObject g in objects.ToList())
				if (!g.destroyed && g.transformComponent.parentTransform == null && !g.keepOnLoad) DestroyNow(g);
			KeyValuePair<int, Action> level;
			// A name with no registered builder still clears the scene, is logged as loaded and
			// sets loadedLevel to -1. Unity instead refuses a level that is not in the build and
			// logs an error.
			bool known = levels.TryGetValue(name, out level);
			bool first = Application.loadedLevelName.Length == 0;
			Application.loadedLevelName = name;
			Application.loadedLevel = known ? level.Key : -1;
			Log("Level loaded: " + name);
			if (known && level.Value != null) Build(level.Value);
			// As in Unity, the level the program starts with gets no OnLevelWasLoaded.
			if (!first) Broadcast("OnLevelWasLoaded", Application.loadedLevel);
			op.isDone = true;
		}
	}
}
