// The library example: runs the parts of the game that no scene uses on input made here,
// doing the host's part (frames, input, trigger messages, OnGUI clicks), and prints what comes back.
// Each part is a public static method that resets the engine stand-in and returns the lines it printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using SoltaVio;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Vuforia;
using Object = UnityEngine.Object;

/// <summary>
/// Runs ten parts one after another, and each part returns its own list of printed lines. Every
/// part starts with Begin, which resets EngineHost, swaps in a new _lines list and sends the game's
/// Debug.Log output into that list. Parts move time only through EngineHost.Frame and feed input
/// through the EngineHost setters, then read results from public members, and once from a private
/// field by reflection. The Ex* classes after Example open protected members of the game's base
/// classes so the parts can call them. Their anim states report through Example.Say unless
/// Example.Quiet is set.
/// </summary>
public static class Example
{
	/// <summary>
	/// Begin replaces this list instead of clearing it, so a list already handed back to Main keeps
	/// its lines when the next part starts.
	/// </summary>
	static List<string> _lines = new List<string>();

	public static void Main()
	{
		// Main writes out each part's lines before it calls the next part.
		var parts = new Func<List<string>>[] { Pool, Events, Tables, Languages, InputEvents, Assets, Animators, Collect, Cursor, CloudReco };
		foreach (Func<List<string>> part in parts)
			foreach (string line in part())
				Console.WriteLine(line);
	}

	// Starts a part: a fresh engine, a fresh list, and every Debug.Log line of the game kept as "log: ...".
	static void Begin(string section)
	{
		EngineHost.Reset();
		_lines = new List<string>();
		// This handler is added after Reset, so it belongs to this part's run. Only the first line
		// of a log message is kept, trimmed, so "a\n  b" is recorded as "  log: a".
		EngineHost.Output += s => Say("  log: " + s.Split('\n')[0].Trim());
		// Every part starts with Quiet false, so anim-state callbacks print unless a part turns
		// them off.
		Quiet = false;
		Say("== " + section);
	}

	internal static void Say(string line) { _lines.Add(line); }
	/// <summary>
	/// Prints up to three decimals in the invariant culture, so 0.2f * 3 shows as "0.6" and the
	/// machine's decimal separator does not change the output.
	/// </summary>
	internal static string F(float v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }
	static string Children(Transform t)
	{
		// Lists only the direct children, in order, each marked by activeSelf, for example "X(on),
		// Y(off)".
		return string.Join(", ", t.Cast<Transform>().Select(c => c.name + (c.gameObject.activeSelf ? "(on)" : "(off)")));
	}
	/// <summary>
	/// Reads the sizes of the element's in-use and idle lists at the moment it is called.
	/// </summary>
	static string Counts(CPoolElement e) { return "in use " + e.GetEnableList().Count + ", idle " + e.GetDisableList().Count; }

	// 1. Object pool.
	public static List<string> Pool()
	{
		Begin("pool");
		GameObject bullet, spark, beep, preset;
		// The objects made inside this AssetScope block are the sources handed to the pools below.
		using (EngineHost.AssetScope())
		{
			bullet = new GameObject("Bullet");
			spark = new GameObject("Spark");
			ParticleSystem ps = spark.AddComponent<ParticleSystem>();
			ps.loop = false;
			// This system does not loop and lasts 0.5 s, so the particle loop below passes its end
			// between t=0.4 and t=0.6.
			ps.duration = 0.5f; // stops at 0.5 s
			beep = new GameObject("Beep");
			// This clip lasts 0.5 s, so the sound loop below also runs past its end.
			beep.AddComponent<AudioSource>().clip = new AudioClip { name = "beep", length = 0.5f };
			preset = new GameObject("PresetPool");
			CPoolList presetList = preset.AddComponent<CPoolList>();
			// The serialized list is the private field _poolDataList. It is filled by reflection
			// before preset is instantiated at the end of this part, standing for data set in the
			// editor.
			var data = (List<CPoolData>)typeof(CPoolList).GetField("_poolDataList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(presetList);
			data.Add(new CPoolData { _src = bullet, _size = 3 });
		}

		CPoolList pool = new GameObject("Pool").AddComponent<CPoolList>();
		// The pool is made with 2 objects, but the loop below asks for 3, so the third request
		// goes past the starting size.
		pool.AddPoolElement(bullet, 2);
		CPoolElement bullets = pool.GetPoolElement("Bullet");
		Say("AddPoolElement(Bullet, 2): " + bullets.name + " under " + bullets.transform.parent.name + " holds " + Children(bullets.transform) + "; " + Counts(bullets));

		Transform target = new GameObject("Target").transform;
		var got = new List<GameObject>();
		for (int i = 0; i < 3; i++)
		{
			// Each request gets its own position, (0,2,3), (1,2,3) and (2,2,3), plus the Target
			// parent, so every printed line shows where the object was placed.
			GameObject go = (GameObject)bullets.GetObject(new Vector3(i, 2, 3), target);
			got.Add(go);
			Say("GetObject #" + (i + 1) + ": " + go.name + " active " + go.activeSelf + " at " + go.transform.position + " under " + go.transform.parent.name + "; " + Counts(bullets));
		}
		bullets.ReturnObject(got[0]);
		Say("ReturnObject #1: active " + got[0].activeSelf + " under " + got[0].transform.parent.name + "; " + Counts(bullets));

		// Object #2 is switched off directly instead of through ReturnObject. The two 0.2 s
		// frames, ending at 0.2 s and 0.4 s, fall on either side of the 0.3 s check named in the
		// label, so the counts show when the element notices.
		got[1].SetActive(false);
		Say("#2 made inactive elsewhere; " + Counts(bullets));
		EngineHost.Frame(0.2f);
		Say("after 0.2 s: " + Counts(bullets));
		EngineHost.Frame(0.2f);
		Say("after 0.4 s (check every 0.3 s): " + Counts(bullets) + ", #2 under " + got[1].transform.parent.name);

		// Object #3 is still out at this point, so Retrieve is the only call that can bring it
		// back.
		pool.Retrieve();
		Say("Retrieve: #3 active " + got[2].activeSelf + " under " + got[2].transform.parent.name + "; " + Counts(bullets));

		CPoolList fx = new GameObject("Fx").AddComponent<CPoolList>();
		// The asset type is set before the element is added. The five frames of 0.2 s then run to
		// t=1, well past the 0.5 s duration.
		fx.SetAssetType(eObjectType.Particle, true);
		fx.AddPoolElement(spark, 1);
		CPoolElement sparks = fx.GetPoolElement("Spark");
		GameObject sp = (GameObject)sparks.GetObject(Vector3.zero, null);
		sp.GetComponent<ParticleSystem>().Play();
		for (int i = 1; i <= 5; i++)
		{
			EngineHost.Frame(0.2f);
			// The label is built as F(0.2f * i), so it reads 0.2, 0.4, 0.6, 0.8 and 1.
			Say("Particle pool t=" + F(0.2f * i) + ": playing " + sp.GetComponent<ParticleSystem>().isPlaying + ", " + Counts(sparks));
		}

		CPoolList sfx = new GameObject("Sfx").AddComponent<CPoolList>();
		sfx.SetAssetType(eObjectType.Sound, true);
		sfx.AddPoolElement(beep, 1);
		CPoolElement beeps = sfx.GetPoolElement("Beep");
		GameObject bp = (GameObject)beeps.GetObject(Vector3.zero, null);
		// isPlaying is read right after GetObject, and nothing calls Play, so this line shows
		// whether taking a Sound object starts it.
		Say("Sound pool: got Beep, playing " + bp.GetComponent<AudioSource>().isPlaying + ", " + Counts(beeps));
		for (int i = 1; i <= 5; i++)
		{
			EngineHost.Frame(0.2f);
			Say("Sound pool t=" + F(0.2f * i) + ": playing " + bp.GetComponent<AudioSource>().isPlaying + ", " + Counts(beeps));
		}

		pool.Clear();
		Say("Clear: " + Counts(bullets));
		EngineHost.Frame(0.02f);
		// g == null uses UnityEngine.Object's equality, which reports a destroyed object as null.
		// One frame passes first so that destruction scheduled by Clear has already happened.
		Say("after the frame: instances destroyed " + string.Join(", ", got.Select(g => (g == null).ToString())) + "; Bullet_Parent children " + bullets.transform.childCount);

		// Instantiating the preset runs Awake on the copy with its serialized (Bullet, 3) entry.
		// Counts are read before and after Create to show which of the two calls fills the pool.
		CPoolList fromPrefab = ((GameObject)Object.Instantiate(preset)).GetComponent<CPoolList>();
		CPoolElement registered = fromPrefab.GetPoolElement("Bullet");
		Say("Awake with serialized data (Bullet, 3): element " + (registered != null ? registered.name : "none") + ", " + Counts(registered));
		fromPrefab.Create();
		Say("after Create: " + Counts(registered) + ": " + Children(registered.transform));
		return _lines;
	}

	// 2. Events.
	class Listener : IEventListener
	{
		readonly string _name;
		public Listener(string name) { _name = name; }
		/// <summary>
		/// string.Join calls ToString on each value, so SendEvent(1, "coupon", 42) prints as
		/// "coupon, 42".
		/// </summary>
		public void OnEvent(int type, object[] values) { Say(_name + " got type " + type + ": " + string.Join(", ", values)); }
	}

	public static List<string> Events()
	{
		Begin("events");
		CEventMgr mgr = new GameObject("Events").AddComponent<CEventMgr>();
		Listener a = new Listener("A"), b = new Listener("B");
		mgr.AddEventListener(a);
		mgr.AddEventListener(b);
		mgr.SendEvent(1, "coupon", 42);
		// After A is removed, the listener count is printed, and the type 2 event should reach B
		// alone.
		mgr.RemoveEventListener(a);
		Say("A removed; listeners " + mgr.GetListenerList().Count);
		mgr.SendEvent(2, 3.5f);
		return _lines;
	}

	// 3. XML tables.
	const string ItemsXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<items>
  <item>
    <index>1</index>
    <name>Sword\nof light</name>
    <grade>Rare</grade>
    <count>3</count>
    <rate>0.5</rate>
    <reward_1>100</reward_1>
    <reward_2>200</reward_2>
  </item>
  <item>
    <index>2</index>
    <name>Shield</name>
    <grade>Legendary</grade>
    <count>x7</count>
    <rate>1.25</rate>
    <reward_1>50</reward_1>
  </item>
  <item>
    <index>1</index>
    <name>Copy</name>
  </item>
  <item>
    <index>3</index>
    <name>Potion</name>
    <grade>Common</grade>
    <count>10</count>
  </item>
</items>";

	public static List<string> Tables()
	{
		Begin("tables");
		CultureInfo culture = CultureInfo.CurrentCulture;
		// With the invariant culture, reading "0.5" and "1.25" does not depend on the machine's
		// settings. The finally block puts the old culture back even if loading throws.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			// The data contains a literal backslash-n inside a name, the count "x7", the grade
			// "Legendary" that eExGrade lacks, a second record with index 1, elements reward_1 and
			// reward_2, and later records with missing fields.
			TextAsset asset = new TextAsset(ItemsXml) { name = "items" };
			CGameTable<ExItem> table = new CGameTable<ExItem>();
			table.LoadTable(asset);
			// The values are sorted by index so the printed order is fixed. The Replace call turns
			// each real line break into "][" so breaks are visible on one line.
			foreach (ExItem item in table.GetTable().Values.OrderBy(i => i.index))
				Say("record " + item.index + ": name [" + item.name.Replace("\n", "][") + "], grade " + item.grade + ", count " + item.count + ", rate " + F(item.rate) + ", reward " + (item.reward == null ? "none" : string.Join("+", item.reward)));
			// Index 3 is Potion, the last record. Index 9 is not in the data, and it prints as
			// "null" when GetTableData returns null.
			Say("GetTableData(3).name = " + table.GetTableData(3).name + ", GetTableData(9) = " + (table.GetTableData(9) == null ? "null" : "?"));
			// The x8 format pads to eight lowercase hex digits.
			Say("GetCRC = 0x" + table.GetCRC().ToString("x8"));
		}
		finally { CultureInfo.CurrentCulture = culture; }
		return _lines;
	}

	// 4. Language tables.
	public static List<string> Languages()
	{
		Begin("languages");
		// Only en, kr and cn get a resource. Each sits at Table/Text_<code>, holds one row with
		// index 1, and has the asset name Text_<code>.
		foreach (var t in new[] { new[] { "en", "Hello" }, new[] { "kr", "안녕하세요" }, new[] { "cn", "你好" } })
			EngineHost.RegisterResource("Table/Text_" + t[0], new TextAsset("<texts>\n <row>\n  <index>1</index>\n  <text>" + t[1] + "</text>\n </row>\n</texts>") { name = "Text_" + t[0] });
		ExTableMgr mgr = new GameObject("Tables").AddComponent<ExTableMgr>();
		// French, German, Russian, Spanish, Japanese and Unknown have no registered table. Their
		// lines show which name is chosen and what row 1 is when nothing loads.
		var langs = new[] { SystemLanguage.English, SystemLanguage.French, SystemLanguage.German, SystemLanguage.Chinese, SystemLanguage.Korean, SystemLanguage.Russian, SystemLanguage.Spanish, SystemLanguage.Japanese, SystemLanguage.Unknown };
		foreach (SystemLanguage lang in langs)
		{
			mgr.SetLanguageType(lang);
			mgr.LoadTextTable();
			ExText row = mgr.texts.GetTableData(1);
			// Prints the language asked for, the language the manager keeps, the table name used
			// and the text of row 1.
			Say(lang + " -> " + mgr.GetLanguageType() + ", table " + mgr.loadedName + ": " + (row == null ? "(none)" : row.text));
		}
		return _lines;
	}

	// 5. Input events.
	class InputTarget : IInputEvent
	{
		public void OnButtonEvent(eInputButton button, eInputState state) { Say("  t=" + F(Time.time) + " " + button + " " + state); }
	}

	static void Button(string name, bool down, bool held, bool up) { EngineHost.SetButton(name, down, held, up); EngineHost.Frame(0.05f); }
	static void Frames(int n, float dt) { for (int i = 0; i < n; i++) EngineHost.Frame(dt); }

	public static List<string> InputEvents()
	{
		Begin("input");
		// The platform is changed twice below. The finally block restores the value read here even
		// if a step throws.
		RuntimePlatform platform = EngineHost.Platform;
		try
		{
			EngineHost.Platform = RuntimePlatform.WindowsPlayer;
			CInputMgr mgr = new GameObject("Input").AddComponent<CInputMgr>();
			Say("SetInputEvent: " + mgr.SetInputEvent(new InputTarget()) + " (frames of 0.05 s; click 0.1, double-click 0.15, press 2 s)");
			const string fire = "Win:Joy 1:Fire1";
			Say("down, held, release, wait:");
			// Button sets the down, held and up flags and then steps one 0.05 s frame, so a press
			// takes three calls. Frames(5, 0.05f) then waits 0.25 s, longer than the 0.15 s
			// double-click window given in the label.
			Button(fire, true, true, false); Button(fire, false, true, false); Button(fire, false, false, true); Frames(5, 0.05f);
			Say("down, held, release, down again, release, wait:");
			Button(fire, true, true, false); Button(fire, false, true, false); Button(fire, false, false, true);
			// The second press starts one frame after the first release, inside the double-click
			// window.
			Button(fire, true, true, false); Button(fire, false, false, true); Frames(5, 0.05f);
			Say("down, held 3 s in frames of 0.5 s, release, wait:");
			Button(fire, true, true, false);
			EngineHost.SetButton(fire, false, true, false);
			// SetButton sets the held flag without stepping a frame. Six frames of 0.5 s then add
			// 3 s, past the 2 s press time.
			Frames(6, 0.5f);
			Button(fire, false, false, true); Frames(5, 0.05f);

			EngineHost.SetAxis("Win:Joy 1:Left_X_Axis", 0.5f);
			EngineHost.SetAxis("Win:Joy 1:Left_Y_Axis", -1f);
			EngineHost.SetAxis("Win:Joy 1:Right_X_Axis", 0.5f);
			EngineHost.SetAxis("Win:Joy 1:D_Y_Axis", 1f);
			EngineHost.SetAxis("Win:Joy 1:LT", 0.8f);
			EngineHost.SetAxis("Win:Joy 1:RT", 0.3f);
			// The Android value is set now but read only after the platform switch. Because of it,
			// the Windows reading below also shows whether the other prefix is picked up.
			EngineHost.SetAxis("Android:Joy 1:LT", 0.1f);
			EngineHost.Frame(0.05f);
			Say("axes under Win:Joy 1: left " + mgr._inputPosition + ", right " + mgr._inputRightPosition + ", d-pad " + mgr._inputDPadPosition + ", LT " + F(mgr._onLeftTriggerValue) + ", RT " + F(mgr._onRightTriggerValue) + ", GetAxis(LT) " + F(mgr.GetAxis(eInputAxis.LT)));

			// While input is locked, the Fire2 press runs and left X moves to -0.5. The line
			// printed afterwards shows the axes still update.
			mgr.InputLock();
			EngineHost.SetAxis("Win:Joy 1:Left_X_Axis", -0.5f);
			Say("InputLock, then Fire2 down, held 3 s, release:");
			Button("Win:Joy 1:Fire2", true, true, false);
			EngineHost.SetButton("Win:Joy 1:Fire2", false, true, false);
			Frames(6, 0.5f);
			Button("Win:Joy 1:Fire2", false, false, true); Frames(5, 0.05f);
			Say("  (no button events) axes still read: left " + mgr._inputPosition);
			mgr.InputUnlock();

			GameObject keyObject = new GameObject("KeyInput");
			// Unity delays Awake and OnEnable on an inactive object until it is activated, so
			// _useKeyboard is already true when they run.
			keyObject.SetActive(false);
			CInputMgr keys = keyObject.AddComponent<CInputMgr>();
			keys._useKeyboard = true;
			keyObject.SetActive(true);
			keys.SetInputEvent(new InputTarget());
			EngineHost.SetKey("w", true); EngineHost.SetKey("d", true); EngineHost.SetKey("left shift", true);
			EngineHost.Frame(0.05f);
			Say("keyboard mode, w + d + left shift: move " + keys._inputPosition + ", LT " + F(keys._onLeftTriggerValue));
			EngineHost.SetKey("w", false); EngineHost.SetKey("d", false); EngineHost.SetKey("left shift", false);
			// The first three keys are released before a and s are pressed, so the second reading
			// covers only those two keys.
			EngineHost.SetKey("a", true); EngineHost.SetKey("s", true);
			EngineHost.Frame(0.05f);
			Say("keyboard mode, a + s: move " + keys._inputPosition + ", LT " + F(keys._onLeftTriggerValue));
			Say("keyboard mode, Jump under Win:Key 1: down, held, release, wait:");
			// Frames(4, 0.05f) waits 0.2 s after the release.
			Button("Win:Key 1:Jump", true, true, false); Button("Win:Key 1:Jump", false, true, false); Button("Win:Key 1:Jump", false, false, true); Frames(4, 0.05f);

			EngineHost.Platform = RuntimePlatform.Android;
			CInputMgr android = new GameObject("AndroidInput").AddComponent<CInputMgr>();
			EngineHost.Frame(0.05f);
			// This manager was created after the switch to Android, so after one frame its LT
			// should come from the value 0.1 set earlier.
			Say("Android platform: GetAxis(LT) reads Android:Joy 1:LT = " + F(android.GetAxis(eInputAxis.LT)) + ", LT " + F(android._onLeftTriggerValue));
		}
		finally { EngineHost.Platform = platform; }
		return _lines;
	}

	// 6. Asset loading.
	public static List<string> Assets()
	{
		Begin("assets");
		GameObject orc;
		// The Orc asset has local position (1,2,3), scale 2 and a rotation of 90° around y. The
		// LoadInstance line below shows what its copy keeps under a parent at (10,0,0) with scale
		// 3.
		using (EngineHost.AssetScope())
		{
			orc = new GameObject("Orc");
			orc.transform.localPosition = new Vector3(1, 2, 3);
			orc.transform.localScale = new Vector3(2, 2, 2);
			orc.transform.localRotation = Quaternion.Euler(0, 90, 0);
		}
		Material red = new Material { name = "Red" };
		Texture2D icon = new Texture2D(8, 8) { name = "Icon" };
		// The path joins the manager's "Prefab/" prefix, the extra path "Monster/" and the name.
		// Nothing is registered for Troll.
		EngineHost.RegisterResource("Prefab/Monster/Orc", orc);
		ExAssetMgr mgr = new GameObject("Assets").AddComponent<ExAssetMgr>();

		Say("Resources Load<GameObject>(Prefab, \"Orc\", \"Monster/\"): " + Name(mgr.Load<GameObject>(ExAssetMgr.Prefab, "Orc", "Monster/")));
		Say("Resources Load<GameObject>(Prefab, \"Troll\"): " + Name(mgr.Load<GameObject>(ExAssetMgr.Prefab, "Troll")));

		AssetBundle bundle = new AssetBundle { name = "monsters" };
		bundle.AddAsset("Orc.prefab", orc);
		bundle.AddAsset("Red.mat", red);
		// The three bundle keys are "Orc.prefab", "Red.mat" and the bare "Icon". The Load lines
		// below name the key each lookup is meant to hit.
		bundle.AddAsset("Icon", icon);
		// The bundle is added only for the Prefab type, so the Mat lookup below has no bundle to
		// search.
		mgr.AddAssetBundle(ExAssetMgr.Prefab, bundle);
		mgr.UseBundle(true);
		Say("IsUseAssetBundle " + mgr.IsUseAssetBundle());
		Say("bundle Load<GameObject>(\"Orc\") (looks up Orc.prefab): " + Name(mgr.Load<GameObject>(ExAssetMgr.Prefab, "Orc")));
		Say("bundle Load<Material>(\"Red\") (looks up Red.mat): " + Name(mgr.Load<Material>(ExAssetMgr.Prefab, "Red")));
		Say("bundle Load<Texture2D>(\"Icon\") (bare name): " + Name(mgr.Load<Texture2D>(ExAssetMgr.Prefab, "Icon")));
		Say("bundle Load<GameObject>(\"Troll\"): " + Name(mgr.Load<GameObject>(ExAssetMgr.Prefab, "Troll")));
		Say("no bundle for type Material: " + Name(mgr.Load<Material>(ExAssetMgr.Mat, "Red")));

		Transform parent = new GameObject("Stage").transform;
		parent.position = new Vector3(10, 0, 0);
		parent.localScale = new Vector3(3, 3, 3);
		GameObject ins = mgr.Instance(ExAssetMgr.Prefab, "Orc", "", parent);
		Transform tm = ins.transform;
		Say("LoadInstance under Stage (at (10,0,0), scale 3): name " + ins.name + ", parent " + tm.parent.name + ", local position " + tm.localPosition + ", local scale " + tm.localScale + ", local rotation y " + F(tm.localEulerAngles.y) + ", world " + tm.position);
		mgr.UseBundle(false);
		// Bundles are now off, so this copy comes from the Resources path Prefab/Monster/Orc and
		// has no parent.
		GameObject free = mgr.Instance(ExAssetMgr.Prefab, "Orc", "Monster/");
		Say("LoadInstance from Resources, no parent: name " + free.name + ", parent " + (free.transform.parent == null ? "none" : free.transform.parent.name) + ", position " + free.transform.position);
		return _lines;
	}

	/// <summary>
	/// A missing or destroyed object prints "null". Anything else prints its name and runtime type,
	/// for example "Orc (GameObject)".
	/// </summary>
	static string Name(Object o) { return o == null ? "null" : o.name + " (" + o.GetType().Name + ")"; }

	// 7. SoltaVio animation controllers.
	internal static bool Quiet;

	public static List<string> Animators()
	{
		Begin("animators");
		var rac = new RuntimeAnimatorController { name = "AI" };
		rac.layers.Add(new RuntimeAnimatorController.Layer { states = {
			new RuntimeAnimatorController.State { name = "Idle", length = 1f, loop = true },
			new RuntimeAnimatorController.State { name = "Walk", length = 1f, loop = true },
			new RuntimeAnimatorController.State { name = "Attack", length = 1f, loop = false } } });
		// Layer 0 holds Idle, Walk and Attack, each 1 s long, and only Attack does not loop. Layer
		// 1 holds Aim, a 2 s loop.
		rac.layers.Add(new RuntimeAnimatorController.Layer { states = { new RuntimeAnimatorController.State { name = "Aim", length = 2f, loop = true } } });
		GameObject aiObject = new GameObject("AI");
		aiObject.AddComponent<Animator>().runtimeAnimatorController = rac;
		// The Animator and its controller are in place first. Unity runs Awake during AddComponent
		// on an active object, so ExAI sees them.
		ExAI ai = aiObject.AddComponent<ExAI>();
		Say("AIController: layers " + ai.Layers + "; frames of 0.25 s, Idle/Walk/Attack 1 s, Aim 2 s; Walk and Attack have a mark at 0.5");
		Frames(2, 0.25f);
		Say("Play(\"Walk\"):");
		ai.Play("Walk");
		// Ten frames of 0.25 s give 2.5 s of Walk, enough to pass the 0.5 mark on several loops.
		Frames(10, 0.25f);
		Say("Play(\"Attack\") (not looping):");
		ai.Play("Attack");
		// Nine frames of 0.25 s give 2.25 s, well past the 1 s non-looping Attack.
		Frames(9, 0.25f);
		Say("active: layer 0 " + ai.GetActiveAnimName(0) + ", layer 1 " + ai.GetActiveAnimName(1));

		// Quiet stops the state callbacks from printing, so only the weight lines appear here.
		Quiet = true;
		Say("SetAnimLayerWeight(1, 1, smoother 2) from " + F(ai.Weight(1)) + ":");
		ai.SetAnimLayerWeight(1, 1f, 2f);
		// Four frames of 0.125 s cover 0.5 s of smoothing toward weight 1.
		for (int i = 1; i <= 4; i++) { EngineHost.Frame(0.125f); Say("  frame " + i + ": layer 1 weight " + F(ai.Weight(1))); }
		ai.SetAnimLayerWeight(1, 0.25f);
		Say("SetAnimLayerWeight(1, 0.25) at once: " + F(ai.Weight(1)));
		// Unity calls no LateUpdate on an inactive object, so the AI states stop updating during
		// the legacy run.
		aiObject.SetActive(false);
		Quiet = false;

		GameObject legacyObject = new GameObject("Legacy");
		// The object stays inactive so the configs are added before ExLegacy's Awake reads them
		// when the object is switched on.
		legacyObject.SetActive(false);
		Animation anim = legacyObject.AddComponent<Animation>();
		anim.AddClip(new AnimationClip { name = "idle_clip", length = 1f, wrapMode = WrapMode.Loop }, "idle_clip");
		anim.AddClip(new AnimationClip { name = "hit_clip", length = 0.5f, wrapMode = WrapMode.Once }, "hit_clip");
		ExLegacy legacy = legacyObject.AddComponent<ExLegacy>();
		legacy.AddConfig("idle_clip", "Idle", true);
		legacy.AddConfig("hit_clip", "Hit", false);
		legacyObject.SetActive(true);
		Say("LegacyController: Play(\"Idle\") (idle_clip loops, 1 s), frames of 0.12 s:");
		legacy.Play("Idle");
		Frames(4, 0.12f);
		Say("Play(\"Hit\") (hit_clip once, 0.5 s; its state plays Idle past 0.9):");
		legacy.Play("Hit");
		// Seven frames of 0.12 s run 0.84 s after Play("Hit"), longer than hit_clip's 0.5 s.
		Frames(7, 0.12f);
		Say("playing idle_clip " + anim.IsPlaying("idle_clip") + ", hit_clip " + anim.IsPlaying("hit_clip") + ", active state " + legacy.GetActiveAnimName(0));
		return _lines;
	}

	// 8. AssetUtil.Collect and GetAllObjectsInScene.
	public static List<string> Collect()
	{
		Begin("collect");
		// The "N" format gives 32 hex digits with no dashes, so each run gets its own folder. The
		// finally block deletes it along with everything inside.
		string dir = Path.Combine(Path.GetTempPath(), "soltavio-collect-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(dir, "sub"));
		foreach (string f in new[] { "a.png", "b.jpg", "notes.txt", "sub/c.png" })
			File.WriteAllText(Path.Combine(dir, f), f);
		try
		{
			Say("Collect(\"*.png|*.jpg\"):");
			// The pattern holds two masks separated by '|'. Paths are printed relative to dir with
			// forward slashes, so the output is the same on every OS.
			AssetUtil.Collect(dir, "*.png|*.jpg", (path, i, n) => { Say("  " + Path.GetRelativePath(dir, path).Replace('\\', '/') + " " + i + "/" + n); return true; });
			Say("Collect(\"*.png|*.jpg\") with a callback that says false at the first file:");
			// This callback returns false at the first file, to show whether Collect stops there.
			AssetUtil.Collect(dir, "*.png|*.jpg", (path, i, n) => { Say("  " + Path.GetRelativePath(dir, path).Replace('\\', '/') + " " + i + "/" + n + " -> false"); return false; });
		}
		finally { Directory.Delete(dir, true); }

		GameObject a = new GameObject("A");
		new GameObject("A1").transform.SetParent(a.transform);
		new GameObject("Hidden").hideFlags = HideFlags.HideAndDontSave;
		new GameObject("Inactive").SetActive(false);
		// There are five objects: A with child A1, a hidden one, an inactive one and one made
		// inside AssetScope. The two calls below differ only in their flag.
		using (EngineHost.AssetScope()) new GameObject("PrefabAsset");
		Say("GetAllObjectsInScene(false): " + string.Join(", ", AssetUtil.GetAllObjectsInScene(false).Select(g => g.name)));
		Say("GetAllObjectsInScene(true): " + string.Join(", ", AssetUtil.GetAllObjectsInScene(true).Select(g => g.name)));
		return _lines;
	}

	// 9. VRCursor.
	public static List<string> Cursor()
	{
		Begin("cursor");
		GameObject cursorObject = new GameObject("Cursor");
		cursorObject.transform.position = new Vector3(0, 0, 5);
		VRCursor cursor = cursorObject.AddComponent<VRCursor>();
		cursor.xSens = 0.01f;
		// The printed cursor position shows how VRCursor applies these two sensitivities to the
		// mouse position (300, 150).
		cursor.ySens = 0.02f;
		GameObject play = new GameObject("PlayButton");
		play.AddComponent<Button>().onClick.AddListener(() => Say("  PlayButton clicked"));
		// This Collider is the argument the trigger messages below carry.
		Collider collider = play.AddComponent<Collider>();

		EngineHost.SetMousePosition(new Vector3(300, 150, 0));
		EngineHost.Frame(0.02f);
		Say("mouse (300, 150), sensitivities 0.01/0.02: cursor at " + cursorObject.transform.position + ", VRInputModule.cursorPosition " + VRInputModule.cursorPosition);
		Say("click with no trigger entered:");
		// The same click is sent three times: before OnTriggerEnter, between enter and exit, and
		// after OnTriggerExit. The listener's line shows which of them reaches the button.
		EngineHost.SetMouseButton(0, true, false);
		EngineHost.Frame(0.02f);
		// SendMessage calls OnTriggerEnter on the cursor's components with this collider, doing by
		// hand what physics would do.
		cursorObject.SendMessage("OnTriggerEnter", collider);
		Say("OnTriggerEnter(PlayButton), click:");
		EngineHost.SetMouseButton(0, true, false);
		EngineHost.Frame(0.02f);
		cursorObject.SendMessage("OnTriggerExit", collider);
		Say("OnTriggerExit(PlayButton), click:");
		EngineHost.SetMouseButton(0, true, false);
		EngineHost.Frame(0.02f);
		return _lines;
	}

	// 10. SimpleCloudHandler.
	public static List<string> CloudReco()
	{
		Begin("cloud reco");
		GameObject go = new GameObject("CloudRecognition");
		CloudRecoBehaviour reco = go.AddComponent<CloudRecoBehaviour>();
		go.AddComponent<SimpleCloudHandler>();
		// One frame lets the components run their first update and OnGUI. GUI.Drawn lists the
		// labels OnGUI drew.
		EngineHost.Frame(0.02f);
		Say("first frame: CloudRecoEnabled " + reco.CloudRecoEnabled + "; OnGUI: " + string.Join(" | ", GUI.Drawn));
		reco.OnNewSearchResult(new TargetFinder.TargetSearchResult { MetaData = "poster-42" });
		EngineHost.Frame(0.02f);
		Say("result \"poster-42\": CloudRecoEnabled " + reco.CloudRecoEnabled + "; OnGUI: " + string.Join(" | ", GUI.Drawn));
		// The button is chosen by its label. Its effect is read after the next frame.
		GUI.Click("Restart Scanning");
		EngineHost.Frame(0.02f);
		Say("Restart Scanning clicked: CloudRecoEnabled " + reco.CloudRecoEnabled);
		EngineHost.Frame(0.02f);
		Say("next frame OnGUI: " + string.Join(" | ", GUI.Drawn));
		return _lines;
	}
}

/// <summary>
/// There is no Legendary value, so the "Legendary" grade in ItemsXml has no matching member.
/// </summary>
public enum eExGrade { Common, Rare, Epic }

/// <summary>
/// The field names match the element names in ItemsXml. reward has no element of its own, only
/// reward_1 and reward_2.
/// </summary>
public class ExItem : CTableDataBase
{
	public string name;
	public eExGrade grade;
	public int count;
	public float rate;
	public List<int> reward;
}

public class ExText : CTableDataBase
{
	public string text;
}

// CGameTableMgr as the code intends: the subclass loads the text table named for the language.
public class ExTableMgr : CGameTableMgr
{
	public CGameTable<ExText> texts = new CGameTable<ExText>();
	/// <summary>
	/// Holds the name used by the last LoadTextTable. It is set before loading, so the name shows
	/// even when nothing loads.
	/// </summary>
	public string loadedName;

	public override void LoadTextTable()
	{
		loadedName = GetTextTableName("Text");
		texts.LoadTable(LoadFromResource(loadedName));
	}

	/// <summary>
	/// The "Table/" prefix matches the paths registered in Languages.
	/// </summary>
	protected override TextAsset LoadFromResource(string fileName) { return Resources.Load<TextAsset>("Table/" + fileName); }
}

// CAssetBundleMgr with its path prefixes and its protected loaders opened.
public class ExAssetMgr : CAssetBundleMgr
{
	/// <summary>
	/// These keys index _assetPathTable and pick the path prefix that Awake adds.
	/// </summary>
	public const int Prefab = 0, Mat = 1;

	void Awake()
	{
		_assetPathTable.Add(Prefab, "Prefab/");
		_assetPathTable.Add(Mat, "Material/");
	}

	public void UseBundle(bool use) { _isUseAssetBundle = use; }
	public T Load<T>(int type, string name, string extraPath = "") where T : Object { return LoadAsset<T>(type, name, extraPath); }
	public GameObject Instance(int type, string name, string extraPath = "", Transform parent = null) { return LoadInstance(type, name, extraPath, parent); }
}

// An anim state that says what happens to it; a mark at 0.5 when asked.
public class ExAnimState<T> : TAnimState<T> where T : IController
{
	protected void Mark(float at)
	{
		// The event is named after the state, so Walk's mark is WalkMark. The callback prints the
		// mark's value next to the _normalizedTime at which it fired.
		AnimEventNotify e = AddEvent(Name + "Mark");
		e.AddFloatValue(at);
		e.OnAnimEvent = (n, v) => { if (!Example.Quiet) Example.Say("  mark " + n + " " + Example.F(v) + " fired at " + Example.F(_normalizedTime)); };
	}
	protected override void OnBegin() { if (!Example.Quiet) Example.Say("  " + Name + " Begin"); }
	protected override void OnEnd() { if (!Example.Quiet) Example.Say("  " + Name + " End"); }
	protected override void OnUpdate(float time) { if (!Example.Quiet) Example.Say("  t=" + Example.F(Time.time) + " " + Name + " Update " + Example.F(time)); }
}

public class ExAI : AIController
{
	/// <summary>
	/// Exposes the protected _layerCount and GetLayerWeight for printing.
	/// </summary>
	public int Layers { get { return _layerCount; } }
	public float Weight(int layer) { return GetLayerWeight(layer); }

	/// <summary>
	/// Controller.Awake's attribute scan finds these private nested classes because their ownerType
	/// is typeof(ExAI). Each state takes its name from the attribute string.
	/// </summary>
	[AnimState(typeof(ExAI), "Idle")] class Idle : ExAnimState<ExAI> { }
	[AnimState(typeof(ExAI), "Walk")] class Walk : ExAnimState<ExAI> { protected override void OnInit() { Mark(0.5f); } }
	[AnimState(typeof(ExAI), "Attack")] class Attack : ExAnimState<ExAI> { protected override void OnInit() { Mark(0.5f); } }
	[AnimState(typeof(ExAI), "Aim")] class Aim : ExAnimState<ExAI> { }
}

public class ExLegacy : LegacyController
{
	/// <summary>
	/// This empty override is all ExLegacy needs for its own update.
	/// </summary>
	protected override void OnUpdate() { }

	// The editor's rows; they must be in before Awake reads them.
	public void AddConfig(string clipName, string stateName, bool loop)
	{
		// Each row links a clip in the Animation component to a state name and a loop flag.
		_config.Add(new Config { clipName = clipName, stateName = stateName, loop = loop });
	}

	[AnimState(typeof(ExLegacy), "Idle")] class Idle : ExAnimState<ExLegacy> { }

	[AnimState(typeof(ExLegacy), "Hit")]
	class Hit : ExAnimState<ExLegacy>
	{
		protected override void OnUpdate(float time)
		{
			base.OnUpdate(time);
			// Once the time passed to OnUpdate goes above 0.9, Hit asks its owner to play Idle.
			// This is the switch that the Animators part prints after running seven frames.
			if (time > 0.9f) _owner.Play("Idle");
		}
	}
}
