// The content Unity would load for the game, as blank placeholders built in code: the four scenes, the
// prefabs loaded by path, the monster prefabs and the layer names (see shared/HOST.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SoltaVio;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Object = UnityEngine.Object;

public static class Content
{
	/// <summary>
	/// Instance fields of any visibility. It is always combined with DeclaredOnly while walking
	/// base types, because inherited private fields are only returned by the type that declares
	/// them.
	/// </summary>
	const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// The scene or prefab being built: objects by the field name they stand for, and its roots.
	static Dictionary<string, Object> _cache = new Dictionary<string, Object>();
	/// <summary>
	/// Parentless objects made during a scene build; Scene activates them once the whole build has
	/// finished.
	/// </summary>
	static List<GameObject> _roots = new List<GameObject>();
	/// <summary>
	/// True only while Prefab runs, so a prefab's parentless root stays active and is not recorded
	/// in _roots.
	/// </summary>
	static bool _asset;
	/// <summary>
	/// Prefabs built once in Register and handed to scenes later: the analytics component to
	/// CGoogleMgr, the coupon row to the info list, and the boss and monsters to GameLogic.
	/// Register must therefore run before any scene builder.
	/// </summary>
	static GameObject _analytics, _couponRow, _boss;
	static List<GameObject> _monsters = new List<GameObject>();

	/// <summary>
	/// Builds the prefabs first, then registers the scene builders, because Launcher, Game and Info
	/// read the prefab fields set here.
	/// </summary>
	public static void Register()
	{
		LayerMask.SetLayerName(8, "Monster");
		LayerMask.SetLayerName(9, "UI(3D)Persp");
		using (EngineHost.AssetScope())
		{
			EngineHost.RegisterResource(UIPopup.PrefabResourceName, Prefab(Popup));
			EngineHost.RegisterResource(UIIndigator.PrefabResourceName, Prefab(Indicator));
			_analytics = Prefab(() => Add<GoogleAnalyticsV4>(Obj("GoogleAnalyticsV4", null)).gameObject);
			_couponRow = Prefab(CouponRow);
			// Four ordinary monster prefabs in this order, each a separate Prefab call with its
			// own cache; the boss differs only in its flag.
			_monsters = new[] { "Raccoon", "Cat", "Dog", "Monkey" }.Select(n => Prefab(() => Monster(n, false))).ToList();
			_boss = Prefab(() => Monster("Boss", true));
		}
		// Each scene is registered as a lambda, so every load runs its builder again on a fresh
		// cache and root list.
		EngineHost.RegisterScene("launcher", () => Scene(Launcher));
		EngineHost.RegisterScene("tutorial", () => Scene(Tutorial));
		EngineHost.RegisterScene("game", () => Scene(Game));
		EngineHost.RegisterScene("info", () => Scene(Info));
	}

	#region helpers
	/// <summary>
	/// A fresh cache keeps Fill from resolving a field to an object left by an earlier build. The
	/// finally block clears _asset even when the builder throws.
	/// </summary>
	static GameObject Prefab(Func<GameObject> build)
	{
		_cache = new Dictionary<string, Object>();
		_asset = true;
		try { return build(); }
		finally { _asset = false; }
	}

	// As Unity loads a scene: roots made inactive, fields filled, then the roots activated.
	static void Scene(Action build)
	{
		// Fill resolves fields by name through the cache, so a new one keeps each scene wired only
		// to its own objects.
		_cache = new Dictionary<string, Object>();
		_roots = new List<GameObject>();
		build();
		// Roots were made inactive in Obj, so the scripts are only activated once every field has
		// been filled and every listener wired.
		foreach (GameObject root in _roots) root.SetActive(true);
	}

	// A new object named after the field it stands for; a scene's root starts inactive.
	static GameObject Obj(string name, Transform parent, params Type[] components)
	{
		// A RectTransform has to replace the Transform when the object is created, so it goes to
		// the constructor and is skipped in the loop below.
		GameObject go = components.Contains(typeof(RectTransform)) ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		// With worldPositionStays false, the child keeps its local position, rotation and scale.
		// In a prefab build, a parentless object stays active and is not recorded as a root.
		if (parent != null) go.transform.SetParent(parent, false);
		else if (!_asset) { go.SetActive(false); _roots.Add(go); }
		// A later object of the same name replaces the earlier one. For example, Game makes a
		// marker named _boss and later a button named _boss, and the cache then holds the button.
		_cache[name] = go;
		// Components are added through Add, so game components get their fields filled the moment
		// they are attached.
		foreach (Type t in components) if (t != typeof(RectTransform)) Add(go, t);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component { return (T)Add(go, typeof(T)); }

	/// <summary>
	/// GetComponent comes first, so asking for a type the object already has returns that component
	/// instead of adding a second one.
	/// </summary>
	static Component Add(GameObject go, Type type)
	{
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		// Only types from the game's assembly are filled; engine and library components are left
		// as they were created.
		if (type.Assembly == typeof(UILauncher).Assembly) Fill(c);
		return c;
	}

	// Every null serialized field of an object kind gets the scene's object of that name, made when there is none.
	static void Fill(Component c)
	{
		// Walks from the concrete type up to, but not including, MonoBehaviour. This way fields
		// declared on game base classes such as LegacyController are filled too.
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
			{
				// Follows the serialization rules: a field must be public or marked
				// SerializeField, and must not be NonSerialized or HideInInspector. A field that
				// is already non-null is kept, so values-type fields (never null) and anything
				// assigned earlier stay as they are.
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector)) || f.GetValue(c) != null) continue;
				Type ft = f.FieldType;
				// Arrays, lists and strings are left alone, which is why the builders assign the
				// array fields by hand, for example with Many.
				if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
				Object found;
				GameObject go;
				// A cached entry may be a GameObject or a component, such as a cached Animation;
				// either one yields its object. Otherwise a child named after the field is made
				// under the component, with an Image for a GameObject field. For a component
				// field, Add on the next line attaches the field's type, which recursively fills a
				// game component's own fields. This is how GameLogic gets its nested
				// _findStartMark and _reward.
				if (_cache.TryGetValue(f.Name, out found)) go = found as GameObject ?? ((Component)found).gameObject;
				else go = Obj(f.Name, c.transform, typeof(RectTransform), ft == typeof(GameObject) ? typeof(Image) : typeof(Transform));
				f.SetValue(c, ft == typeof(GameObject) ? go : (object)(go.GetComponent(ft) ?? Add(go, ft)));
			}
	}

	/// <summary>
	/// Searches every type up to object, so private fields of base classes are found too. A name
	/// that no type declares throws MissingFieldException.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	// name0, name1, ... under the parent, each with the component.
	static T[] Many<T>(string name, Component parent, int count, params Type[] more) where T : Component
	{
		// The objects are named name0, name1 and so on under parent. These names match no field,
		// so the returned array is the only thing that refers to them in order.
		return Enumerable.Range(0, count).Select(i => Add<T>(Obj(name + i, parent.transform, more))).ToArray();
	}

	/// <summary>
	/// The button is cached under its name, so if it is made before its owner's Add, the owner's
	/// field of that name gets this button at this place in the hierarchy.
	/// </summary>
	static Button Btn(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		Button b = Add<Button>(Obj(name, parent, typeof(RectTransform)));
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	static void On(Button b, UnityEngine.Events.UnityAction onClick) { b.onClick.AddListener(onClick); }

	// Clips that play once, the first one the default.
	static Animation Anim(GameObject go, params string[] clips)
	{
		Animation a = Add<Animation>(go);
		// Every clip lasts 0.4 s and plays once. The first clip becomes the default, so at least
		// one name must be given, or clips[0] throws.
		foreach (string n in clips) a.AddClip(new AnimationClip { name = n, length = 0.4f, wrapMode = WrapMode.Once }, n);
		a.clip = a.GetClip(clips[0]);
		return a;
	}

	// A clip for every effect, on the scene's one sound manager.
	static void Sounds()
	{
		// One entry per eEffectSound value, named after that value with a 1 s clip. Each scene
		// builds its own manager.
		CSoundEffectMgr mgr = Add<CSoundEffectMgr>(Obj("CSoundEffectMgr", null));
		mgr._soundEffectSet = Enum.GetValues(typeof(eEffectSound)).Cast<eEffectSound>().Select(e => new CSoundEffectMgr.SoundEffectSet
			{ _soundName = e, _audioClip = new AudioClip { name = e.ToString(), length = 1f } }).ToArray();
	}

	static void Quit()
	{
		// The menu and buttons are made before UIQuit is added, so Fill wires its fields to them.
		// The listeners come afterwards because they need the component instance.
		GameObject root = Obj("UIQuit", null);
		Transform menu = Obj("_quitMenu", root.transform, typeof(RectTransform), typeof(Image)).transform;
		Btn("_okBtn", menu, null);
		Btn("_cancleBtn", menu, null);
		UIQuit quit = Add<UIQuit>(root);
		On(quit._okBtn, quit.OnQuitBtn);
		On(quit._cancleBtn, quit.OnQuitCancleBtn);
	}

	static void Facebook()
	{
		CFacebookMgr fb = Add<CFacebookMgr>(Obj("CFacebookMgr", null));
		// AddRange appends to lists the component already holds after AddComponent; Fill skips
		// list fields.
		fb._readPermissionList.AddRange(new[] { "public_profile", "email" });
		fb._publishPermissionList.Add("publish_actions");
	}
	#endregion

	#region prefabs
	static GameObject Popup()
	{
		// _title, _text and both buttons exist before UIPopup is added, so its fields of those
		// names are filled with these objects.
		GameObject root = Obj("UIPopup", null, typeof(RectTransform), typeof(Image));
		Obj("_title", root.transform, typeof(RectTransform), typeof(Text));
		Obj("_text", root.transform, typeof(RectTransform), typeof(Text));
		foreach (string b in new[] { "_btnOK", "_btnCancel" })
			Obj("Text", Btn(b, root.transform, null).transform, typeof(RectTransform), typeof(Text));
		Add<UIPopup>(root);
		return root;
	}

	static GameObject Indicator()
	{
		// A single "Loading" clip, which is also the default.
		GameObject root = Obj("Progress_bar_01", null, typeof(RectTransform), typeof(Image));
		Anim(root, "Loading");
		Add<UIIndigator>(root);
		return root;
	}

	static GameObject CouponRow()
	{
		GameObject root = Obj("Coupon", null, typeof(RectTransform), typeof(Image), typeof(Button));
		Coupon coupon = Add<Coupon>(root);
		// Assigned after Add, because Fill leaves array fields empty; four child images under the
		// row.
		coupon._couponTypeImage = Many<Image>("_couponTypeImage", coupon, 4, typeof(RectTransform)).Select(i => i.gameObject).ToArray();
		return root;
	}

	// EnemyAIController with Idle (looping) and Hit (once) clips and their config rows, a hit effect and sound, a collider.
	static GameObject Monster(string name, bool boss)
	{
		// This is built inside Prefab, so the parentless root stays active.
		GameObject root = Obj(name, null);
		Animation anim = Add<Animation>(root);
		// Idle is a 1 s looping clip and the default; Hit is a 0.5 s clip that plays once. Their
		// names match the config rows added below.
		anim.AddClip(new AnimationClip { name = "Idle", length = 1f, wrapMode = WrapMode.Loop }, "Idle");
		anim.AddClip(new AnimationClip { name = "Hit", length = 0.5f, wrapMode = WrapMode.Once }, "Hit");
		anim.clip = anim.GetClip("Idle");
		Add<Collider>(root).radius = 1f;
		// Named _hitSound so the controller's field of that name resolves to this child.
		// playOnAwake is off so the clip does not play when the monster appears.
		AudioSource hit = Add<AudioSource>(Obj("_hitSound", root.transform));
		hit.playOnAwake = false;
		hit.clip = new AudioClip { name = "Hit", length = 0.5f };
		Add<ParticleSystem>(Obj("_hitEffect", root.transform)).loop = false;
		Obj("_idle", root.transform, boss ? typeof(Image) : typeof(Transform));	// the boss's two looks
		// The _hit look starts hidden, leaving _idle showing.
		Obj("_hit", root.transform, boss ? typeof(Image) : typeof(Transform)).SetActive(false);
		// Seeding the cache before Add makes a field named _animation resolve to the root's own
		// Animation instead of a new child.
		_cache["_animation"] = root;
		// Added after all the children exist, so Fill finds them by name in the cache.
		EnemyAIController ai = Add<EnemyAIController>(root);
		ai._isBoss = boss;
		// _config is read from LegacyController by reflection. Its generic argument gives the row
		// type, which is created even if its constructor is non-public, and its fields are set
		// through Set. The list itself must already exist on the controller, since Fill does not
		// create lists.
		FieldInfo config = typeof(LegacyController).GetField("_config", Fields);
		Type row = config.FieldType.GetGenericArguments()[0];
		var rows = (System.Collections.IList)config.GetValue(ai);
		foreach (string[] r in new[] { new[] { "Idle", "true" }, new[] { "Hit", "false" } })
		{
			object cfg = Activator.CreateInstance(row, true);
			Set(cfg, "clipName", r[0]);
			Set(cfg, "stateName", r[0]);
			Set(cfg, "loop", r[1] == "true");
			rows.Add(cfg);
		}
		return root;
	}
	#endregion

	#region scenes
	static void Launcher()
	{
		// The children named after fields are created before the components are added, so Fill
		// places each field at the position chosen here. Listeners are wired once the components
		// exist.
		GameObject root = Obj("UILauncher", null, typeof(RectTransform));
		Transform t = root.transform;
		Transform notice = Obj("_notice", t, typeof(RectTransform), typeof(Image)).transform;
		foreach (string n in new[] { "_todayCheckOffBtn", "_exitBtn" }) Btn(n, notice, null);
		Obj("_todayCheckOn", notice, typeof(RectTransform), typeof(Image));
		Obj("_rawImage", notice, typeof(RectTransform), typeof(RawImage), typeof(Button));
		Transform page = Obj("_agreementPage", t, typeof(RectTransform), typeof(Image)).transform;
		Transform location = Obj("_locationService", page, typeof(RectTransform), typeof(Image)).transform;
		Btn("_permissionBackBtn", location, null);
		Transform service = Obj("_servicePermission", page, typeof(RectTransform), typeof(Image)).transform;
		Btn("_serviceBackBtn", service, null);
		Obj("_locationText", location, typeof(RectTransform), typeof(Text));
		// Both detail pages start hidden.
		location.gameObject.SetActive(false);
		service.gameObject.SetActive(false);

		// Added before UIAgreementPage, so the launcher's fields take the objects made above
		// first.
		UILauncher ui = Add<UILauncher>(root);
		UIAgreementPage agree = Add<UIAgreementPage>(page.gameObject);
		agree._firstCheckOn.SetActive(false);
		agree._secondCheckOn.SetActive(false);
		// Array fields are set by hand, with two titles and two contents.
		agree._permissionTitles = Many<Text>("_permissionTitles", agree, 2, typeof(RectTransform));
		agree._permissionContents = Many<Text>("_permissionContents", agree, 2, typeof(RectTransform));
		Btn("_btnFirstCheck", page, agree.OnFirstPermission);
		Btn("_btnSecondCheck", page, agree.OnSecondPermission);
		Btn("_btnAllAgree", page, agree.OnAllAgreement);
		On(agree._moreInfoLocation, agree.OnMoreLocationBtn);
		On(agree._moreInfoService, agree.OnMoreServiceBtn);
		On(agree._permissionBackBtn, agree.OnPermissionBackBtn);
		On(agree._serviceBackBtn, agree.OnServiceBackBtn);
		// Two listeners on the same button. A UnityEvent calls them in the order they were added:
		// the agreement page first, then the launcher.
		On(agree._agreementBtn, agree.OnAgreementBtn);
		On(agree._agreementBtn, ui.OnAgreementBtn);
		// Components added after this with a field named _uiLauncher resolve to the launcher root
		// rather than a new child.
		_cache["_uiLauncher"] = root;
		UINotice uiNotice = Add<UINotice>(notice.gameObject);
		On(uiNotice._exitBtn, () => ui.OnNoticeBackBtn());
		On(uiNotice._todayCheckOffBtn, ui.OnNoticeTodayCheckBtn);
		// _rawImage was created with a Button, so GetComponent finds one.
		On(uiNotice._rawImage.GetComponent<Button>(), uiNotice.OnImageBtn);
		On(ui._btnTouchStart, ui.OnTouchStart);
		On(ui._btnFacebook, ui.OnFBLogin);
		On(ui._btnGuest, ui.OnBtnGuest);

		Facebook();
		// Uses the analytics prefab from Register, which must therefore have run already.
		Add<CGoogleMgr>(Obj("CGoogleMgr", null))._googleAnalystics = _analytics.GetComponent<GoogleAnalyticsV4>();
		Sounds();
		Quit();
	}

	static void Tutorial()
	{
		GameObject root = Obj("UITutorial", null, typeof(RectTransform));
		UITutorial ui = Add<UITutorial>(root);
		// Five page indicators, and five pages under the scroll snap object that Fill made for
		// _horizontal.
		ui._onImages = Many<Image>("_onImages", ui, 5, typeof(RectTransform));
		for (int i = 0; i < 5; i++) Obj("Page" + i, ui._horizontal.transform, typeof(RectTransform));
		// A page change is forwarded by name to OnChangedValue on the root.
		ui._horizontal.OnSelectionPageChangedEvent.AddListener(page => root.SendMessage("OnChangedValue"));
		On(ui._buttonStart, ui.OnBtnStart);
		// Skip and start share the same handler.
		On(ui._buttonSkip, ui.OnBtnStart);
		On(ui._buttonClose, ui.OnBtnClose);
		Sounds();
	}

	static void Game()
	{
		// Host's look command and the Collider and Camera lines of its show output find the camera
		// by the Player tag.
		GameObject camera = Obj("Camera", null, typeof(Camera));
		camera.tag = "Player";
		GameObject markers = Obj("Markers", null);
		// Two markers, _start0 and _start1. They reach UIGame only through the Set call after its
		// Add.
		TrackableBehaviour[] start = Many<TrackableBehaviour>("_start", markers.transform, 2);
		Obj("_boss", markers.transform, typeof(TrackableBehaviour));

		GameObject logicRoot = Obj("GameLogic", null);
		GameObject root = Obj("UIGame", null, typeof(RectTransform));
		Obj("_gpsInfoText", Obj("_gpsOffNotification", root.transform, typeof(RectTransform), typeof(Image)).transform, typeof(RectTransform), typeof(Text));
		GameObject option = Obj("_option", root.transform, typeof(RectTransform), typeof(Image));
		option.SetActive(false);
		// Components added later with a field named _gameLogic resolve to the logic root.
		_cache["_gameLogic"] = logicRoot;
		GameObject animated = Obj("_anim", Obj("_startView", logicRoot.transform).transform, typeof(Animator), typeof(AnimCallback));
		// A field named _animCallback resolves to _anim, where GetComponent finds the
		// AnimCallback.
		_cache["_animCallback"] = animated;
		Animator animator = animated.GetComponent<Animator>();
		// An idle loop and a 2 s run state whose event at normalized time 1, the end of the run,
		// calls Complate with "run".
		animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "StartView", layers = { new RuntimeAnimatorController.Layer { states = {
			new RuntimeAnimatorController.State { name = "idle", loop = true },
			new RuntimeAnimatorController.State { name = "run", length = 2f, events = {
				new RuntimeAnimatorController.Event { normalizedTime = 1f, functionName = "Complate", stringParameter = "run" } } } } } } };
		Obj("_tmArrow", Obj("_raider", logicRoot.transform, typeof(RectTransform)).transform, typeof(RectTransform), typeof(Image));
		// Added after the start view, raider and UI roots exist, so Fill and its recursion into
		// nested components use them.
		GameLogic logic = Add<GameLogic>(logicRoot);
		// Assigned after Add, so this value replaces anything Fill gave the field.
		logic._boss = _boss;
		// Appends to a list the component already holds.
		logic._monster.AddRange(_monsters);
		// Two levels with the same values.
		logic._level = new[] { new GameLogic.Level { probability = 60, probabilityTime = 1 }, new GameLogic.Level { probability = 60, probabilityTime = 1 } };
		UIGame ui = Add<UIGame>(root);
		// Set by reflection, since it is assigned through a field name rather than a member
		// access.
		Set(ui, "_start", start);

		// FindStartMark was made and filled by the recursive Fill inside Add<GameLogic>.
		FindStartMark mark = logic._findStartMark;
		// A button named _boss under the marker prompt; it uses the same handler as the start
		// button.
		mark._boss = Btn("_boss", mark.transform, ui.OnBtnStart).gameObject;
		mark._7f.SetActive(false);	// the first stage's marker prompt shows 4F
		On(mark._btnStart, ui.OnBtnStart);
		FindMonster find = logic._findMonster;
		find._steps = Many<ParticleSystem>("_steps", find, 4);
		logic._counter._text = Add<Text>(Obj("_text", logic._counter.transform, typeof(RectTransform)));
		// Fill gave the GameObject field _box an Image, so GetComponent<Image> finds a parent for
		// the four reward images.
		logic._reward._rewardCoupon = Many<Image>("_rewardCoupon", logic._reward._box.GetComponent<Image>(), 4, typeof(RectTransform)).Select(i => i.gameObject).ToArray();
		Anim(logic._reward._confirmStamp, "Stamp");
		On(logic._reward._btnGet, logic._reward.OnBtnGet);
		On(logic._reward._confirmBtn, logic._reward.OnConfirmReward);
		On(logic._reward._replayBtn, logic._reward.OnAgainGame);
		logic._killCount._images = Many<Image>("_images", logic._killCount, 3, typeof(RectTransform));
		logic._aim._images = Many<Image>("_images", logic._aim, 2, typeof(RectTransform));
		// Each aim image gets its own one-clip "Aim" animation.
		foreach (Image image in logic._aim._images) Anim(image.gameObject, "Aim");
		StartView view = logic._startView;
		view.transform.position = new Vector3(0, -100, 0);	// the intro's 3D view, out of the way of the aim's ray
		// Three origin transforms under _anim, passed as a List through reflection.
		Set(view, "_origin", Enumerable.Range(0, 3).Select(i => Obj("_origin" + i, animated.transform).transform).ToList());
		logic._aim._touch.text = "TOUCH";
		ui._gpsInfoText.text = "GPS is off.";
		logic._bossInfo.SetActive(false);	// nothing in the code shows these two
		logic._resultGame.SetActive(false);
		On(logic._regameBtn, logic.OnRegameBtn);
		// Fill made these GameObject fields with only an Image, so a Button is added here before
		// it is wired.
		On(Add<Button>(logic._lead7f), logic.OnLead7fSign);
		On(Add<Button>(logic._optionRegame), logic.OnAgainGameBtn);

		On(ui._info, ui.OnBtnInfo);
		On(ui._optionBtn, ui.OnOptionBtn);
		Btn("_btnGpsOffQuit", ui._gpsOffNotification.transform, ui.OnBtnGpsOffQuit);
		Btn("_btnGpsOffCancle", ui._gpsOffNotification.transform, ui.OnBtnGpsOffCancle);

		GameObject location = Obj("_location", option.transform, typeof(RectTransform), typeof(Image));
		// Cached before UILocationPage and UIOption are added, so their field of this name gets
		// this Animation.
		_cache["_locationAnim"] = Anim(location, "Go_location", "Hide_location");
		Add<UILocationPage>(location);
		GameObject introduce = Obj("_introduce", option.transform, typeof(RectTransform), typeof(Image));
		// The intro page starts hidden.
		introduce.SetActive(false);
		_cache["_introduceAnim"] = Anim(introduce, "Go_introVR", "Hide_introVR");
		UIIntroduceVR intro = Add<UIIntroduceVR>(introduce);
		intro._onImages = Many<Image>("_onImages", intro, 3, typeof(RectTransform));
		// Three pages for the intro's scroll snap, matching its three indicator images.
		for (int i = 0; i < 3; i++) Obj("Page" + i, intro._horizontal.transform, typeof(RectTransform));
		intro._horizontal.OnSelectionPageChangedEvent.AddListener(page => intro.OnChangeValue());
		Btn("_btnIntroduceBack", introduce.transform, intro.OnBackBtn);
		// Cached before UIOption is added, for the same reason.
		_cache["_optionAnim"] = Anim(option, "Swipe_option", "Hide_Option");
		UIOption uiOption = Add<UIOption>(option);
		On(uiOption._backBtn, uiOption.OnBackBtn);
		On(uiOption._introduceBtn, uiOption.OnIntroduceBtn);
		On(uiOption._locationBtn, uiOption.OnLocationBtn);
		// The exit button that Fill made under the option page is moved into the location page.
		uiOption._locationExitBtn.transform.SetParent(location.transform, false);
		On(uiOption._locationExitBtn, uiOption.OnBackBtn);
		On(uiOption._soundOn, uiOption.VolumeMaxMute);
		On(uiOption._soundOff, uiOption.VolumeMaxMute);
		// Set before the listener is added, so this initial value does not call OnSoundBar.
		uiOption._sound.value = 1f;
		uiOption._sound.onValueChanged.AddListener(v => uiOption.OnSoundBar());

		Sounds();
		Quit();
	}

	static void Info()
	{
		GameObject root = Obj("UIInfo", null, typeof(RectTransform));
		// One "GO_mypage" clip, cached for a field named _myPageAnim.
		_cache["_myPageAnim"] = Anim(root, "GO_mypage");
		Transform list = Obj("_couponList", root.transform, typeof(RectTransform), typeof(Image)).transform;
		Transform viewport = Obj("Viewport", list, typeof(RectTransform)).transform;
		Obj("_content", viewport, typeof(RectTransform));
		// Both prefab names point at the coupon row prefab. They must be seeded before the
		// UIListView is attached on the next line, because Fill runs at that moment.
		_cache["_itemPrefab"] = _couponRow;
		_cache["_prefabCoupon"] = _couponRow;
		// Its fields such as _content resolve to the viewport content made just above.
		Obj("_listView", list, typeof(RectTransform), typeof(UIListView));
		GameObject page = Obj("_couponPage", root.transform, typeof(RectTransform), typeof(Image));
		_cache["_couponPageAnim"] = Anim(page, "Go_Coupon", "Hide_Coupon");
		Obj("_barcode", page.transform, typeof(RectTransform), typeof(RawImage), typeof(UIBarcode));
		// Components added after this with a field named _uiInfo resolve to the info root.
		_cache["_uiInfo"] = root;
		UICouponPage couponPage = Add<UICouponPage>(page);
		On(couponPage._backBtn, couponPage.OnBackBtn);
		// Added last, so every object above is already in the cache when Fill runs.
		UIInfo ui = Add<UIInfo>(root);
		ui._textCouponInfo.text = "No coupons yet.";
		ui._textCouponInfo.gameObject.SetActive(false);	// shown by RefreshCoupon when there are none
		On(ui._btnFacebookLogin, ui.OnBtnFacebook);
		On(ui._btnFacebookLogout, ui.OnBtnFacebookLogout);
		On(ui._btnTutorial, ui.OnBtnTutorial);
		// Made after Add, so this button hangs directly under the root, wired to OnBtnBack.
		Btn("_btnBack", root.transform, ui.OnBtnBack);

		Facebook();
		Sounds();
	}
	#endregion
}
