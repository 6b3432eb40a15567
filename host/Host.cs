// The host example: plays Unity's part for the game (shared/HOST.md). It loads the launcher scene, runs the
// [RuntimeInitializeOnLoadMethod] methods, then runs frames of a fixed time and feeds input from typed commands.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Facebook.Unity;
using SoltaVio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Vuforia;
using Object = UnityEngine.Object;

public static class Host
{
	public const float FrameTime = 1f / 30f;
	static readonly StringBuilder _printed = new StringBuilder();

	/// <summary>Registers the content, loads the launcher, runs the startup methods and one frame; returns what was printed.</summary>
	public static string Start()
	{
		EngineHost.Output -= Capture;
		EngineHost.Output += Capture;
		_printed.Clear();
		Content.Register();
		SceneManager.LoadScene("launcher");
		EngineHost.RunRuntimeInitializeMethods(typeof(SceneMgr).Assembly);
		Frame();
		return Take();
	}

	// The network is quick in game time: a frame first waits (5 s at most) while a request of the game is in flight,
	// so a reply comes in the frame after its request on any machine.
	public static void Frame()
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (EngineHost.RequestsInFlight > 0 && clock.ElapsedMilliseconds < 5000) Thread.Sleep(1);
		EngineHost.Frame(FrameTime);
	}

	/// <summary>Runs one command of shared/HOST.md; returns what it printed (the game's output included).</summary>
	public static string Run(string line)
	{
		_printed.Clear();
		string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return "";
		try { Execute(a); }
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
		{
			Print("bad command: " + line.Trim());
		}
		return Take();
	}

	public static void Main()
	{
		EngineHost.Echo = true;
		string seed = Environment.GetEnvironmentVariable("SOLTAVIO_SEED");
		if (!string.IsNullOrEmpty(seed)) UnityEngine.Random.InitState(int.Parse(seed, CultureInfo.InvariantCulture));
		Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Console.WriteLine("> " + line);
			Run(line);
			if (line.Trim() == "quit") break;
			if (EngineHost.QuitRequested) { Frame(); break; }	// OnApplicationQuit runs in that frame
		}
	}

	static void Capture(string line) { _printed.AppendLine(line); }

	static void Print(string line)
	{
		_printed.AppendLine(line);
		if (EngineHost.Echo) Console.WriteLine(line);
	}

	static string Take()
	{
		string s = _printed.ToString();
		_printed.Clear();
		return s;
	}

	// As Unity's event system does, an exception thrown by what the input calls is logged and play goes on.
	static void Call(Action action)
	{
		try { action(); }
		catch (Exception e) { UnityEngine.Debug.LogException(e); }
	}

	static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// The live (active) component of that type on an object of that name; the last one made when there are several.
	static T Find<T>(string name, Func<T, bool> ok = null) where T : Component
	{
		T found = Object.FindObjectsOfType<T>().LastOrDefault(c => c.name == name && (ok == null || ok(c)));
		if (found == null) Print("no " + typeof(T).Name + " named " + name);
		return found;
	}

	static void Execute(string[] a)
	{
		switch (a[0])
		{
			case "frames":
				for (int i = int.Parse(a[1]); i > 0; i--) Frame();
				break;
			case "wait":
				for (int i = (int)Math.Ceiling(Num(a[1]) / FrameTime - 0.001); i > 0; i--) Frame();
				break;
			case "click":
				Button button = Find<Button>(a[1], b => b.isActiveAndEnabled);
				if (button == null) return;
				Call(button.onClick.Invoke);
				Frame();
				break;
			case "tap":
				EngineHost.Tap();
				Frame();
				break;
			case "key":
				EngineHost.KeyDown((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
				Frame();
				break;
			case "look":
				GameObject player = GameObject.FindGameObjectWithTag("Player");
				if (player == null) { Print("no camera tagged Player"); return; }
				player.transform.rotation = Quaternion.Euler(Num(a[2]), Num(a[1]), 0);
				break;
			case "track":
				TrackableBehaviour marker = Find<TrackableBehaviour>(a[1]);
				if (marker == null) return;
				var status = (TrackableBehaviour.Status)Enum.Parse(typeof(TrackableBehaviour.Status), a[2], true);
				Call(() => marker.SetStatus(status));
				Frame();
				break;
			case "slide":
				Slider slider = Find<Slider>(a[1]);
				if (slider == null) return;
				float value = Num(a[2]);
				Call(() => slider.value = value);	// its onValueChanged calls what the scene wired
				Frame();
				break;
			case "page":
				HorizontalScrollSnap snap = Find<HorizontalScrollSnap>(a[1]);
				if (snap == null) return;
				int page = int.Parse(a[2]);
				Call(() => snap.GoToScreen(page));	// its page-changed event calls what the scene wired
				Frame();
				break;
			case "fb":
				if (a[1] != "cancel") throw new ArgumentException(a[1]);
				FB.CancelNextDialog = true;
				break;
			case "show":
				Show();
				break;
			case "quit":
				break;
			default:
				Print("unknown command: " + a[0]);
				break;
		}
	}

	#region show
	static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }
	static string Angle(float degrees) { return F(((degrees % 360f) + 540f) % 360f - 180f); }

	// Every active object, in hierarchy order, that has something to show, and every root: one line each.
	static void Show()
	{
		Print("scenes: " + string.Join(" ", new[] { "launcher", "tutorial", "game", "info" }.Where(n => SceneManager.GetSceneByName(n).IsValid()))
			+ "  time " + F(Time.time) + (Time.timeScale != 1 ? " (time scale " + F(Time.timeScale) + ")" : ""));
		foreach (Transform root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Show(root, root.name);
		UIPopup popup = Object.FindObjectOfType<UIPopup>();
		if (popup != null) Print("popup: " + popup._title.text + " | " + popup._text.text.Replace("\n", "\\n"));
	}

	static void Show(Transform t, string path)
	{
		List<string> parts = t.GetComponents<Component>().Select(Describe).Where(s => s != null).ToList();
		if (parts.Count > 0 || t.parent == null) Print(path + (parts.Count > 0 ? ": " + string.Join(" ", parts) : ""));
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Show(child, path + "/" + child.name);
	}

	static string Describe(Component c)
	{
		Behaviour b = c as Behaviour;
		if (b != null && !b.enabled) return c is Button ? "[button off]" : null;
		Text text = c as Text;
		if (text != null) return text.text.Length == 0 ? null : "\"" + text.text.Replace("\n", "\\n") + "\"";
		if (c is Button) return "[button]";
		if (c is Image) return "[image]";
		RawImage raw = c as RawImage;
		if (raw != null) return raw.texture == null ? "[raw image]" : "[texture " + (raw.texture.name.Length > 0 ? raw.texture.name + " " : "") + raw.texture.width + "x" + raw.texture.height + "]";
		Slider slider = c as Slider;
		if (slider != null) return "[slider " + F(slider.value) + "]";
		HorizontalScrollSnap snap = c as HorizontalScrollSnap;
		if (snap != null) return "[page " + snap.CurrentScreen() + "]";
		TrackableBehaviour marker = c as TrackableBehaviour;
		if (marker != null) return "[marker " + marker.CurrentStatus + "]";
		Controller controller = c as Controller;
		if (controller != null)
		{
			State state = controller.GetActiveState();
			EnemyAIController enemy = c as EnemyAIController;
			return "[state " + (state != null ? state.Name : "none") + (enemy != null ? " " + enemy.GetActiveAnimName(0) + " hp " + enemy.Health : "") + "]";
		}
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (c is Collider && player != null)
		{
			Vector3 d = c.transform.position - player.transform.position;
			float pitch = d.magnitude > 0 ? -(float)Math.Asin(d.y / d.magnitude) * Mathf.Rad2Deg : 0;
			return "[at yaw " + Angle(Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg) + " pitch " + Angle(pitch) + " dist " + F(d.magnitude) + "]";
		}
		if (c is Camera)
		{
			Vector3 e = c.transform.eulerAngles;
			return "[camera yaw " + Angle(e.y) + " pitch " + Angle(e.x) + "]";
		}
		ParticleSystem fx = c as ParticleSystem;
		if (fx != null) return fx.isPlaying ? "[fx x" + F(fx.playbackSpeed) + "]" : null;
		AudioSource sound = c as AudioSource;
		if (sound != null) return sound.isPlaying ? "[sound " + sound.clip.name + (sound.loop ? " loop" : "") + (sound.volume < 1 ? " vol " + F(sound.volume) : "") + "]" : null;
		Animation anim = c as Animation;
		if (anim != null) return anim.isPlaying ? "[anim]" : null;
		return null;
	}
	#endregion
}
