// Stand-in for UnityEngine: Application, RuntimePlatform, Screen, SystemInfo, Input (host-driven), GUI/GUILayout (host-driven clicks), PlayerPrefs (JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, LinuxPlayer = 13,
		FlashPlayer = 15, LinuxEditor = 16, MetroPlayerX86 = 18, WP8Player = 21, BlackBerryPlayer = 22, TizenPlayer = 23
	}
	public static class Application
	{
		static string s_PersistentDataPath;
		static string s_PendingLevel; static bool s_PendingAdditive;

		/// <summary>Platform the game acts as; settable by the host (default WindowsEditor).</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
		public static void SetPlatform(RuntimePlatform p) { platform = p; }
		public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.WP8Player; } }
		/// <summary>
		/// Fixed to true in this stub; Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static string unityVersion { get { return "4.6.9f1"; } }
		/// <summary>
		/// Gives the program's base folder in this stub; Unity gives its own game data folder, the
		/// Assets folder in the editor.
		/// </summary>
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		/// <summary>Settable; default a folder under the system temp dir. PlayerPrefs live here.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null) s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
				Directory.CreateDirectory(s_PersistentDataPath);
				return s_PersistentDataPath;
			}
			set { s_PersistentDataPath = value; PlayerPrefs.Reload(); }
		}

		public static void Quit() { PlayerLoop.quitRequested = true; }
		/// <summary>
		/// Only logs the address in this stub; Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		// Levels: a level is the resource Scenes/<name>.json.
		/// <summary>Level names by build index (for LoadLevel(int) and loadedLevel); settable by the host.</summary>
		public static List<string> levelNames = new List<string>();
		public static string loadedLevelName { get; private set; } = "";
		public static int loadedLevel { get; private set; }
		public static bool isLoadingLevel { get { return s_PendingLevel != null; } }
		public static int levelCount { get { return levelNames.Count; } }
		public static void LoadLevel(string name) { s_PendingLevel = name; s_PendingAdditive = false; }
		public static void LoadLevel(int index) { if (index >= 0 && index < levelNames.Count) LoadLevel(levelNames[index]); else Debug.LogError("Level index " + index + " is not in the level list"); }
		public static void LoadLevelAdditive(string name) { s_PendingLevel = name; s_PendingAdditive = true; }

		internal static void ResetLevel() { s_PendingLevel = null; loadedLevelName = ""; loadedLevel = 0; }
		internal static void RunPendingLevelLoad()
		{
			if (s_PendingLevel == null) return;
			string name = s_PendingLevel; bool additive = s_PendingAdditive;
			s_PendingLevel = null;
			LoadLevelImmediate(name, additive);
		}
		internal static void LoadLevelImmediate(string name, bool additive)
		{
			SceneData scene = Resources.LoadSceneData(name);
			if (scene == null) { Debug.LogError("Level '" + name + "' (resource Scenes/" + name + ") couldn't be loaded."); return; }
			if (!additive)
				foreach (GameObject go in Lifecycle.LiveObjects())
					if (go && go.transform.parent == null && !go.m_DontDestroyOnLoad) Lifecycle.DestroyNow(go);
			Resources.InstantiateScene(scene);
			int index = levelNames.IndexOf(name);
			// A name missing from levelNames is appended here and still loads; Unity loads only
			// scenes listed in the build settings.
			if (index < 0) { levelNames.Add(name); index = levelNames.Count - 1; }
			if (!additive) { loadedLevelName = name; loadedLevel = index; Time.LevelLoaded(); }
			Lifecycle.CallAll("OnLevelWasLoaded", index);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height stay at these values unless the host calls SetResolution; Unity reports
		/// the actual screen or window size.
		/// </summary>
		static int s_Width = 1280, s_Height = 720;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static float dpi { get; set; } = 160f;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		/// <summary>Host: sets width and height (default 1280 x 720).</summary>
		public static void SetResolution(int width, int height, bool fullscreen) { s_Width = width; s_Height = height; fullScreen = fullscreen; }
	}

	/// <summary>Device facts; settable by the host.</summary>
	public static class SystemInfo
	{
		static string s_Id;
		/// <summary>Unless set, derived from Application.persistentDataPath: a data folder is a device.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_Id != null) return s_Id;
				// The id comes from a hash of the data folder path, so two data folders look like
				// two devices; Unity takes it from the device itself.
				int h = 17; foreach (char c in Path.GetFullPath(Application.persistentDataPath)) h = h * 31 + c;
				return "standin-" + ((uint)h).ToString("x8");
			}
			set { s_Id = value; }
		}
		public static string deviceModel { get; set; } = "Stand-in Device";
		public static string deviceName { get; set; } = "stand-in";
		public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
		public static int systemMemorySize { get; set; } = 2048;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public int fingerId { get; set; } public Vector2 position { get; set; } public Vector2 deltaPosition { get; set; } public int tapCount { get; set; } public TouchPhase phase { get; set; } }

	/// <summary>Input set by the host: Simulate* calls take effect in the next frame (down for that one frame).</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_QueuedDown = new HashSet<KeyCode>(), s_QueuedUp = new HashSet<KeyCode>();
		static readonly List<Touch> s_Touches = new List<Touch>();
		static readonly List<Vector2> s_QueuedTaps = new List<Vector2>();
		static Vector3 s_Mouse;
		public static bool multiTouchEnabled { get; set; }

		// ---- host side ----
		/// <summary>The key is down (GetKeyDown true) for the next frame only, then released.</summary>
		public static void SimulateKeyDown(KeyCode key) { s_QueuedDown.Add(key); s_QueuedUp.Add(key); }
		/// <summary>The key goes down next frame and stays held until SimulateKeyUp.</summary>
		public static void SimulateKeyHold(KeyCode key) { s_QueuedDown.Add(key); }
		public static void SimulateKeyUp(KeyCode key) { s_QueuedUp.Add(key); }
		/// <summary>A tap / left click at screen position for the next frame (mouse button 0 down, one touch Began).</summary>
		public static void SimulateTap(Vector2 screenPosition) { s_QueuedTaps.Add(screenPosition); }
		public static void SimulateMouseDown(int button, Vector2 screenPosition) { s_Mouse = screenPosition; SimulateKeyDown(KeyCode.Mouse0 + button); }
		public static void SetMousePosition(Vector2 p) { s_Mouse = p; }

		internal static void Reset() { s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_QueuedDown.Clear(); s_QueuedUp.Clear(); s_Touches.Clear(); s_QueuedTaps.Clear(); s_Mouse = Vector3.zero; }
		internal static void BeginFrame()
		{
			foreach (KeyCode k in s_QueuedDown) { s_Down.Add(k); s_Held.Add(k); }
			s_QueuedDown.Clear();
			foreach (Vector2 p in s_QueuedTaps)
			{
				s_Mouse = p; s_Down.Add(KeyCode.Mouse0); s_Held.Add(KeyCode.Mouse0); s_QueuedUp.Add(KeyCode.Mouse0);
				s_Touches.Add(new Touch { fingerId = s_Touches.Count, position = p, phase = TouchPhase.Began, tapCount = 1 });
			}
			s_QueuedTaps.Clear();
		}
		internal static void EndFrame()
		{
			s_Down.Clear(); s_Up.Clear(); s_Touches.Clear();
			foreach (KeyCode k in s_QueuedUp) if (s_Held.Remove(k)) s_Up.Add(k);
			s_QueuedUp.Clear();
		}

		// ---- game side ----
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		static KeyCode Parse(string name)
		{
			if (string.IsNullOrEmpty(name)) return KeyCode.None;
			if (name.Length == 1 && char.IsLetterOrDigit(name[0])) return char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : (KeyCode)char.ToLowerInvariant(name[0]);
			switch (name.ToLowerInvariant()) { case "escape": return KeyCode.Escape; case "space": return KeyCode.Space; case "return": case "enter": return KeyCode.Return; case "backspace": return KeyCode.Backspace; }
			// An unknown key name gives KeyCode.None, so the string overloads return false; Unity
			// throws an exception for a key name it does not know.
			KeyCode k; return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
		}
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButton(int button) { return s_Held.Contains(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }
		/// <summary>
		/// Always 0 in this stub, whatever the axis name; Unity returns the axis value set up in
		/// its input manager and throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { return 0f; }
		public static bool anyKey { get { return s_Held.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }
		public static Vector3 mousePosition { get { return s_Mouse; } }
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
	}

	public sealed class GUILayoutOption { internal GUILayoutOption() { } }

	/// <summary>Immediate-mode GUI: records label and button texts shown each frame; the host asks for clicks by label.</summary>
	public static class GUI
	{
		static readonly List<string> s_PendingClicks = new List<string>();
		static readonly List<string> s_Labels = new List<string>(), s_Buttons = new List<string>();
		static List<string> s_LastLabels = new List<string>(), s_LastButtons = new List<string>();
		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }

		// ---- host side ----
		/// <summary>The next GUI.Button / GUILayout.Button drawn with this text (in the next frame's OnGUI) returns true once.</summary>
		public static void SimulateClick(string text) { s_PendingClicks.Add(text); }
		/// <summary>Label texts drawn during the last completed OnGUI phase.</summary>
		public static IList<string> frameLabels { get { return s_LastLabels.AsReadOnly(); } }
		/// <summary>Button texts drawn during the last completed OnGUI phase.</summary>
		public static IList<string> frameButtons { get { return s_LastButtons.AsReadOnly(); } }

		internal static void Reset() { s_PendingClicks.Clear(); s_Labels.Clear(); s_Buttons.Clear(); s_LastLabels = new List<string>(); s_LastButtons = new List<string>(); }
		internal static void BeginFrame() { s_Labels.Clear(); s_Buttons.Clear(); }
		internal static void EndFrame() { s_LastLabels = new List<string>(s_Labels); s_LastButtons = new List<string>(s_Buttons); s_PendingClicks.Clear(); }
		internal static void AddLabel(string text) { s_Labels.Add(text ?? ""); }
		internal static bool DoButton(string text)
		{
			text = text ?? "";
			s_Buttons.Add(text);
			int i = s_PendingClicks.IndexOf(text);
			if (i < 0 || !enabled) return false;
			s_PendingClicks.RemoveAt(i);
			changed = true;
			return true;
		}

		// ---- game side ----
		public static void Label(Rect position, string text) { AddLabel(text); }
		public static void Box(Rect position, string text) { AddLabel(text); }
		public static bool Button(Rect position, string text) { return DoButton(text); }
		public static string TextField(Rect position, string text) { AddLabel(text); return text; }
		public static bool Toggle(Rect position, bool value, string text) { return DoButton(text) ? !value : value; }
		public static void DrawTexture(Rect position, Texture image) { }
	}

	/// <summary>Automatic-layout GUI: same recording and clicks as GUI.</summary>
	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.AddLabel(text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.AddLabel(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DoButton(text); }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DoButton(text) ? !value : value; }
		public static string TextField(string text, params GUILayoutOption[] options) { GUI.AddLabel(text); return text; }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		/// <summary>
		/// Layout options are built but never read, and the layout calls above do nothing; in Unity
		/// they size and place the controls.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}

	/// <summary>Preferences kept in the JSON file PlayerPrefs.json under Application.persistentDataPath (written on every change).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static readonly object s_Lock = new object();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Reload() { lock (s_Lock) s_Values = null; }
		static Dictionary<string, object> Values()
		{
			if (s_Values != null) return s_Values;
			s_Values = new Dictionary<string, object>();
			try
			{
				if (File.Exists(FilePath))
				{
					Dictionary<string, object> d = Json.Parse(File.ReadAllText(FilePath)) as Dictionary<string, object>;
					if (d != null) foreach (KeyValuePair<string, object> kv in d) s_Values[kv.Key] = kv.Value;
				}
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
			return s_Values;
		}
		/// <summary>
		/// Each change rewrites the whole file at once; Unity keeps changes in memory and writes
		/// them on Save or when the application quits.
		/// </summary>
		static void Set(string key, object value) { lock (s_Lock) { Values()[key] = value; Write(); } }
		static void Write()
		{
			try { File.WriteAllText(FilePath, Json.Write(Values())); }
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message); }
		}
		static bool TryGet(string key, out object v) { lock (s_Lock) return Values().TryGetValue(key, out v); }

		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, (long)value); }
		public static void SetFloat(string key, float value) { Set(key, (double)value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return TryGet(key, out v) && v is string ? (string)v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return TryGet(key, out v) && v is long ? (int)(long)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			object v; if (!TryGet(key, out v)) return defaultValue;
			if (v is double) return (float)(double)v;
			return defaultValue;
		}
		public static bool HasKey(string key) { object v; return TryGet(key, out v); }
		public static void DeleteKey(string key) { lock (s_Lock) { if (Values().Remove(key)) Write(); } }
		public static void DeleteAll() { lock (s_Lock) { Values().Clear(); Write(); } }
		public static void Save() { lock (s_Lock) { Values(); Write(); } }
	}
}
