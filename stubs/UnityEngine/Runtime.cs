// Engine stand-in: Unity's static services as the game's scripts use them (Time, Application, Debug,
// PlayerPrefs kept in a file, Resources with blank placeholder art and host-registered prefabs, Screen,
// Input set by the host, and the device calls that here only log).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		/// <summary>
		/// This follows unscaledTime, so it advances only while frames run and is paced by
		/// TimeFactor. In Unity it is the real time since the process started.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get { return PlayerLoop.FrameCount; } }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application {
		static string dataPath;

		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static int loadedLevel { get; internal set; } = -1;
		/// <summary>The host may set it (no network: NotReachable).</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>The last address OpenURL was given.</summary>
		public static string lastOpenedURL { get; private set; }

		/// <summary>The writable data folder: the setting GAME_DATA_DIR, else a folder under the user's data folder.
		/// The host may set it; PlayerPrefs lives in it.</summary>
		public static string persistentDataPath {
			get {
				if (dataPath == null) {
					dataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					if (string.IsNullOrEmpty(dataPath)) dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-standin");
				}
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			// Unity's persistentDataPath is read-only. Here setting it also drops the cached
			// PlayerPrefs, so they are read again from the new folder.
			set { dataPath = value; PlayerPrefs.Reload(); }
		}
		/// <summary>The StreamingAssets folder beside the program.</summary>
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		public static void LoadLevel(string name) { PlayerLoop.LoadLevel(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return PlayerLoop.LoadLevel(name); }
		public static void Quit() { PlayerLoop.Log("Application.Quit"); PlayerLoop.QuitRequested = true; }
		public static void OpenURL(string url) { lastOpenedURL = url; PlayerLoop.Log("OpenURL: " + url); }
	}

	public static class Debug {
		public static void Log(object message) { PlayerLoop.Log(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Log("Warning: " + message); }
		public static void LogError(object message) { Log("Error: " + message); }
		public static void LogException(Exception exception) { PlayerLoop.LogException(exception); }
	}

	public static class PlayerPrefs {
		static Dictionary<string, string[]> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		internal static void Reload() { values = null; }
		static Dictionary<string, string[]> Values {
			get {
				if (values == null) {
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string[]>();
				}
				return values;
			}
		}
		static void Set(string key, string type, string value) {
			Values[key] = new[] { type, value };
			// Every Set writes the file at once, unlike Unity, which keeps changes in memory until
			// Save or quit.
			Save();
		}
		static string Get(string key, string type) {
			string[] v;
			return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
		}
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }

		public static void SetString(string key, string value) { Set(key, "s", value ?? string.Empty); }
		public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture)); }
		/// <summary>A key stored as another type reads as the default, as in Unity.</summary>
		public static string GetString(string key, string defaultValue = "") { return Get(key, "s") ?? defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) {
			string v = Get(key, "i");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}
		public static float GetFloat(string key, float defaultValue = 0f) {
			string v = Get(key, "f");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
	}

	public static class Resources {
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		/// <summary>A registered prefab, or else blank placeholder art named after the path.</summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type) {
			Object prefab;
			if (PlayerLoop.prefabs.TryGetValue(path, out prefab)) {
				if (type.IsInstanceOfType(prefab)) return prefab;
				return typeof(Component).IsAssignableFrom(type) ? ((GameObject)prefab).GetComponent(type) : null;
			}
			// For a path with no asset behind it, these art types get blank placeholder art
			// instead of the null that Unity returns.
			if (type != typeof(Sprite) && type != typeof(Texture2D) && type != typeof(Texture) && type != typeof(AudioClip)) return null;
			string key = type.Name + ":" + path;
			Object art;
			if (!cache.TryGetValue(key, out art)) {
				art = type == typeof(Sprite) ? new Sprite(new Texture2D(4, 4), path) : (Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type, true);
				art.name = path.Substring(path.LastIndexOf('/') + 1);
				cache[key] = art;
			}
			return art;
		}
		public static Object[] LoadAll(string path) {
			return PlayerLoop.prefabs.Where(p => p.Key.StartsWith(path + "/")).Select(p => p.Value).ToArray();
		}
		/// <summary>
		/// This completes at once and unloads nothing, unlike Unity, which frees assets that
		/// nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public static class Screen {
		/// <summary>The host may set the screen size.</summary>
		public static int width { get; set; } = 720;
		public static int height { get; set; } = 1280;
	}

	public enum KeyCode { None = 0, Escape = 27, Return = 13, Space = 32 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int fingerId { get; set; }
	}

	/// <summary>Input that the host sets, as the device would report it.</summary>
	public static class Input {
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static List<Touch> touches = new List<Touch>();
		public static Vector3 acceleration { get; set; }
		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>The host presses a key: GetKeyDown answers true during the next frame.</summary>
		public static void PressKey(KeyCode key) { down.Add(key); }
		internal static void EndFrame() { down.Clear(); }
		internal static void Clear() { down.Clear(); touches.Clear(); acceleration = Vector3.zero; mousePosition = Vector3.zero; }
	}

	public static class SystemInfo {
		/// <summary>
		/// This is a fixed string, not the device's model as Unity reports it.
		/// </summary>
		public static string deviceModel { get { return "stand-in device"; } }
	}

	public static class Handheld {
		public static void Vibrate() { PlayerLoop.Log("Handheld.Vibrate"); }
	}

	public class AndroidJavaObject {
		protected string className;
		public void CallStatic(string methodName, params object[] args) { PlayerLoop.Log("AndroidJavaClass " + className + "." + methodName); }
	}
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) { this.className = className; }
	}
}
