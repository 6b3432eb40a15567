// Stand-in for UnityEngine's static services (the engine is not rebuilt): Input fed by the host,
// PlayerPrefs kept in a file named by a setting, Application, Debug, Screen, SystemInfo, Handheld,
// Resources, SceneManager and the attributes, with only the members the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXDashboardPlayer = 4, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum ThreadPriority { High = 4 }
	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Russian = 30, Spanish = 34, Unknown = 42 }
	public enum TouchPhase { Ended = 3 }
	public enum KeyCode { Escape = 27, LeftShift = 304 }

	public struct Touch
	{
		public TouchPhase phase;
	}

	public class LocationService
	{
		/// <summary>
		/// In this stub Start only writes a log line and no location updates begin, unlike Unity,
		/// which starts the device's location service.
		/// </summary>
		public void Start() { Debug.Log("LocationService.Start"); }
	}

	public static class Input
	{
		internal static readonly bool[] _mouseDown = new bool[3], _mouseUp = new bool[3];
		internal static readonly List<Touch> _touches = new List<Touch>();
		internal static readonly HashSet<string> _keysDown = new HashSet<string>(), _keysHeld = new HashSet<string>();
		internal static readonly Dictionary<string, bool[]> _buttons = new Dictionary<string, bool[]>();
		internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; internal set; }
		public static LocationService location { get; } = new LocationService();
		public static int touchCount { get { return _touches.Count; } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		public static bool GetMouseButtonDown(int button) { return _mouseDown[button]; }
		public static bool GetMouseButtonUp(int button) { return _mouseUp[button]; }

		internal static string KeyName(KeyCode key)
		{
			return key == KeyCode.LeftShift ? "left shift" : key.ToString().ToLowerInvariant();
		}
		public static bool GetKey(string name) { return _keysHeld.Contains(name) || _keysDown.Contains(name); }
		public static bool GetKey(KeyCode key) { return GetKey(KeyName(key)); }
		public static bool GetKeyDown(string name) { return _keysDown.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(KeyName(key)); }

		static bool Button(string name, int index) { bool[] b; return _buttons.TryGetValue(name, out b) && b[index]; }
		public static bool GetButtonDown(string name) { return Button(name, 0); }
		public static bool GetButton(string name) { return Button(name, 1); }
		public static bool GetButtonUp(string name) { return Button(name, 2); }
		public static float GetAxis(string name) { float v; return _axes.TryGetValue(name, out v) ? v : 0f; }
		public static string[] GetJoystickNames() { return new string[0]; }	// no joystick on the host

		/// <summary>What lasts one frame (downs, ups, touches) ends with it.</summary>
		internal static void EndFrame()
		{
			Array.Clear(_mouseDown, 0, 3); Array.Clear(_mouseUp, 0, 3);
			_touches.Clear();
			_keysDown.Clear();
			foreach (bool[] b in _buttons.Values) { b[0] = false; b[2] = false; }
		}

		internal static void Reset()
		{
			EndFrame();
			_keysHeld.Clear(); _buttons.Clear(); _axes.Clear();
			mousePosition = Vector3.zero;
		}
	}

	/// <summary>Kept in the file that EngineHost.PrefsFile (setting SOLTAVIO_PREFS) names; in memory when it names none.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _values;

		static Dictionary<string, object> Values { get { if (_values == null) Load(); return _values; } }

		internal static void Load()
		{
			_values = new Dictionary<string, object>();
			string file = EngineHost.PrefsFile;
			if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string value = Uri.UnescapeDataString(parts[2]);
				string key = Uri.UnescapeDataString(parts[0]);
				if (parts[1] == "i") _values[key] = int.Parse(value, CultureInfo.InvariantCulture);
				else if (parts[1] == "f") _values[key] = float.Parse(value, CultureInfo.InvariantCulture);
				else _values[key] = value;
			}
		}

		public static void Save()
		{
			string file = EngineHost.PrefsFile;
			if (string.IsNullOrEmpty(file)) return;
			File.WriteAllLines(file, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t"
				+ Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))), Encoding.UTF8);
		}

		static T Get<T>(string key, T defaultValue) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		/// <summary>
		/// Here every SetInt, SetFloat or SetString rewrites the whole file at once, unlike Unity,
		/// which keeps changes in memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return EngineHost.Platform; } }
		/// <summary>
		/// This is fixed at true, unlike Unity, where it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.High;
		public static void Quit() { EngineHost.Write("Application.Quit"); EngineHost.QuitRequested = true; }
		/// <summary>
		/// Here the URL is only written to the log and nothing is opened, unlike Unity, which hands
		/// it to the system browser or handler.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.Write("Application.OpenURL " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineHost.Write(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { EngineHost.Write("Warning: " + message); }
		public static void LogError(object message) { EngineHost.Write("Error: " + message); }
		public static void LogException(Exception exception) { EngineHost.Write("Exception: " + exception); }
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed here at 1080 by 1920 whatever the display, unlike Unity, which reports
		/// the current screen or window size.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return BitConverter.ToString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").ToLowerInvariant(); }
		}
	}

	public static class Handheld
	{
		public static void Vibrate() { EngineHost.Write("Handheld.Vibrate"); }
		public static void StopActivityIndicator() { }
	}

	/// <summary>Over the assets the host registers with EngineHost.RegisterResource.</summary>
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

		public static Object Load(string path) { Object o; return _assets.TryGetValue(path, out o) ? o : null; }
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		/// <summary>
		/// The request is already done with its asset when returned, unlike Unity, where the load
		/// completes over later frames.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { isDone = true, asset = Load(path) }; }
		/// <summary>
		/// Nothing is unloaded in this stub and the operation is done at once, unlike Unity, which
		/// frees assets no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

		/// <summary>Inactive objects and assets too; the array is of the asked type.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var found = Engine.FindObjects(type, true).Concat(_assets.Values.Where(type.IsInstanceOfType)).Distinct().ToList();
			var array = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) array[i] = found[i];
			return array;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly SceneData _data;
		internal Scene(SceneData data) { _data = data; }

		public string name { get { return _data != null ? _data.name : null; } }
		public bool isLoaded { get { return _data != null && _data.loaded; } }
		public bool IsValid() { return isLoaded; }
		public GameObject[] GetRootGameObjects() { return _data == null ? new GameObject[0] : Engine.Roots(_data).ToArray(); }
	}

	/// <summary>Over the scenes the host registers with EngineHost.RegisterScene.</summary>
	public static class SceneManager
	{
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Engine.LoadScene(sceneName, mode == LoadSceneMode.Additive); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return Engine.LoadSceneAsync(sceneName, mode == LoadSceneMode.Additive); }

		public static bool UnloadScene(string sceneName)
		{
			SceneData scene = Engine._scenes.FirstOrDefault(s => s.name == sceneName);
			if (scene == null) return false;
			Engine.UnloadScene(scene);
			return true;
		}

		public static Scene GetSceneByName(string name) { return new Scene(Engine._scenes.FirstOrDefault(s => s.name == name && s.loaded)); }
		public static Scene GetActiveScene() { return new Scene(Engine.ActiveScene()); }
	}
}
