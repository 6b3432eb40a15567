// Stand-in for Unity's player loop (the engine is not rebuilt): message dispatch by reflection,
// coroutines, Instantiate's cloning, Destroy, scenes and the frame; EngineHost is the stand-in's own
// door for the program that plays Unity's part (host/, example/, tests/).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>An IEnumerator whose MoveNext is keepWaiting, so a coroutine waits on it as on a nested one.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeTime;
		internal int resumeFrame;
		internal bool done;
	}

	internal sealed class SceneData
	{
		public string name;
		public bool loaded;
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void Reset() { deltaTime = unscaledDeltaTime = time = 0f; timeScale = 1f; frameCount = 0; }
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> _all = new List<GameObject>();
		internal static readonly Dictionary<string, Action> _builders = new Dictionary<string, Action>();
		internal static readonly List<SceneData> _scenes = new List<SceneData>();
		internal static readonly SceneData _dontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
		internal static SceneData _activeScene, _buildScene;
		internal static int _assetDepth, _generation;
		internal static readonly ConcurrentQueue<KeyValuePair<int, Action>> _posted = new ConcurrentQueue<KeyValuePair<int, Action>>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<AsyncOperation, Action>> _pendingLoads = new List<KeyValuePair<AsyncOperation, Action>>();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();
		static bool _quitSent;

		#region objects
		internal static void Register(GameObject go)
		{
			go._isAsset = _assetDepth > 0;
			if (!go._isAsset) go._scene = _buildScene ?? ActiveScene();
			_all.Add(go);
		}

		internal static bool IsLive(GameObject go)
		{
			return (object)go != null && !go._destroyed && !go._isAsset && !go._building && go.activeInHierarchy;
		}

		internal static SceneData SceneOf(GameObject go) { return go._transform.root.gameObject._scene; }

		internal static List<GameObject> LiveObjects() { return _all.Where(IsLive).ToList(); }

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			var objects = _all.Where(g => includeInactive ? !g._destroyed : IsLive(g)).ToList();
			if (typeof(GameObject).IsAssignableFrom(type)) return objects.Cast<Object>();
			return objects.SelectMany(g => g._components).Where(c => type.IsInstanceOfType(c) && !c._destroyed).Cast<Object>().ToList();
		}

		internal static List<Component> InChildren(GameObject go, Type type, bool includeInactive)
		{
			var found = new List<Component>();
			if (!includeInactive && !go._activeSelf) return found;
			found.AddRange(go._components.Where(c => type.IsInstanceOfType(c) && !c._destroyed));
			foreach (Transform child in go._transform._children.ToList())
				found.AddRange(InChildren(child.gameObject, type, includeInactive));
			return found;
		}

		static List<GameObject> Subtree(GameObject go)
		{
			var list = new List<GameObject> { go };
			foreach (Transform child in go._transform._children.ToList()) list.AddRange(Subtree(child.gameObject));
			return list;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go._transform is RectTransform)) SwapToRect(go);
				return go._transform;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (go.GetComponent(req.m_Type0) == null) AddComponent(go, req.m_Type0);

			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = go;
			foreach (FieldInfo f in SerializedFields(type))
			{
				if (f.GetValue(c) != null) continue;
				if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (IsList(f.FieldType)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
			go._components.Add(c);
			Behaviour b = c as Behaviour;
			if (b != null && IsLive(go))
			{
				Awake(b);
				if (b.enabled && IsLive(go)) Enable(b);
			}
			return c;
		}

		static void SwapToRect(GameObject go)
		{
			Transform old = go._transform;
			var rect = new RectTransform { _gameObject = go, _parent = old._parent };
			rect.CopyLocal(old);
			rect._children.AddRange(old._children);
			foreach (Transform child in rect._children) child._parent = rect;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rect;
			go._components[go._components.IndexOf(old)] = rect;
			go._transform = rect;
		}
		#endregion

		#region messages
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + argc;
			MethodInfo found;
			if (_methods.TryGetValue(key, out found)) return found;
			// The most derived declaration of the name wins, private ones included.
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc);
				if (found != null) break;
			}
			_methods[key] = found;
			return found;
		}

		static object Call(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static object Invoke(Object target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			return m == null ? null : Call(m, target, new object[0]);
		}

		internal static void SendMessage(GameObject go, string name, object value)
		{
			foreach (Behaviour b in go._components.OfType<Behaviour>().ToList())
			{
				// A message that no component receives is silently dropped here, unlike Unity,
				// whose default SendMessageOptions.RequireReceiver logs an error.
				MethodInfo m = FindMethod(b.GetType(), name, 1) ?? FindMethod(b.GetType(), name, 0);
				if (m != null && !b._destroyed) Call(m, b, m.GetParameters().Length == 1 ? new[] { value } : new object[0]);
			}
		}

		static void Awake(Behaviour b) { if (b._awoken) return; b._awoken = true; Invoke(b, "Awake"); }
		static void Enable(Behaviour b) { if (b._onEnabled || b._destroyed) return; b._onEnabled = true; Invoke(b, "OnEnable"); }
		static void Disable(Behaviour b) { if (!b._onEnabled) return; b._onEnabled = false; Invoke(b, "OnDisable"); }

		internal static void Activate(GameObject go)
		{
			if (!IsLive(go)) return;
			foreach (Behaviour b in go._components.OfType<Behaviour>().ToList())
			{
				if (!IsLive(go)) return;
				Awake(b);
				if (b.enabled && IsLive(go)) Enable(b);
			}
			foreach (Transform child in go._transform._children.ToList()) Activate(child.gameObject);
		}

		internal static void Deactivate(GameObject go)
		{
			var subtree = Subtree(go);
			foreach (GameObject g in subtree)
				foreach (Behaviour b in g._components.OfType<Behaviour>().ToList()) Disable(b);
			// A deactivated object's coroutines stop, as in Unity.
			StopCoroutines(c => subtree.Contains(c.owner._gameObject));
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b._gameObject == null || !IsLive(b._gameObject)) return;
			if (b.enabled) { Awake(b); Enable(b); }
			else Disable(b);
		}

		static List<Behaviour> Behaviours()
		{
			return _all.Where(g => !g._isAsset).SelectMany(g => g._components).OfType<Behaviour>().ToList();
		}

		static bool Runs(Behaviour b) { return !b._destroyed && b.enabled && IsLive(b._gameObject); }

		static void Broadcast(string message)
		{
			foreach (Behaviour b in Behaviours())
				if (b._started && Runs(b)) Invoke(b, message);
		}
		#endregion

		#region coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!IsLive(owner._gameObject))
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, methodName = methodName };
			c.stack.Push(routine);
			_coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, object value)
		{
			MethodInfo m = FindMethod(owner.GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(owner.GetType(), methodName, value == null ? 1 : 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = Call(m, owner, m.GetParameters().Length == 1 ? new[] { value } : new object[0]) as IEnumerator;
			return StartCoroutine(owner, routine, methodName);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			StopCoroutines(c => c.owner == (object)owner && match(c));
		}

		static void StopCoroutines(Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in _coroutines.Where(match).ToList()) Finish(c);
		}

		static void Finish(Coroutine c) { c.done = true; _coroutines.Remove(c); }

		/// <summary>Runs the coroutine up to its next yield; a nested IEnumerator (a CustomYieldInstruction too) runs inside it.</summary>
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (c.stack.Count == 0) { Finish(c); return; }
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); Finish(c); return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator && y != e) { c.stack.Push((IEnumerator)y); continue; }
				c.wait = y;
				c.resumeFrame = Time.frameCount + 1;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) c.resumeTime = Time.time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c)
		{
			if (Time.frameCount < c.resumeFrame) return false;
			if (c.wait is WaitForSeconds) return Time.time >= c.resumeTime;
			if (c.wait is AsyncOperation) return ((AsyncOperation)c.wait).isDone;
			if (c.wait is Coroutine) return ((Coroutine)c.wait).done;
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToList())
			{
				if (c.done) continue;
				if (c.owner._destroyed || !IsLive(c.owner._gameObject)) { Finish(c); continue; }
				if (Ready(c)) Step(c);
			}
		}
		#endregion

		#region instantiate and destroy
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				Object copy = original.ShallowCopy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(go ?? comp.gameObject, map, parent, worldPositionStays);
			return go != null ? root : (Object)map[comp];
		}

		static GameObject CloneTree(GameObject original, Dictionary<object, object> map, Transform parent, bool worldPositionStays)
		{
			var clones = new List<GameObject>();
			var components = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObject(original, null, map, clones, components);
			root.name = original.name + "(Clone)";
			foreach (var pair in components) CopySerialized(pair.Key, pair.Value, map);

			if (parent != null)
			{
				Transform tm = root._transform;
				Vector3 pos = tm.localPosition; Quaternion rot = tm.localRotation;
				tm._parent = parent;
				parent._children.Add(tm);
				if (worldPositionStays) { tm.position = pos; tm.rotation = rot; }
			}
			foreach (GameObject g in clones) g._building = false;
			Activate(root);
			return root;
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> clones, List<KeyValuePair<Component, Component>> components)
		{
			GameObject g = src._transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			g._building = true;
			g._activeSelf = src._activeSelf;
			g.layer = src.layer;
			g.tag = src.tag;
			g.hideFlags = src.hideFlags;
			g._transform.CopyLocal(src._transform);
			map[src] = g;
			map[src._transform] = g._transform;
			clones.Add(g);
			if (parent != null) { g._transform._parent = parent; parent._children.Add(g._transform); }
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = g;
				g._components.Add(copy);
				map[c] = copy;
				components.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src._transform._children)
				CloneObject(child.gameObject, g._transform, map, clones, components);
			return g;
		}

		/// <summary>Public or [SerializeField] instance fields, not [NonSerialized], of a kind Unity serializes.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			FieldInfo[] fields;
			if (_fields.TryGetValue(type, out fields)) return fields;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType)));
			return _fields[type] = list.ToArray();
		}

		static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (IsList(t)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsValueType) return !t.IsGenericType;
			return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopySerialized(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			object mapped;
			if (value is Object) return map.TryGetValue(value, out mapped) ? mapped : value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && IsList(value.GetType()))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			object instance = Activator.CreateInstance(value.GetType(), true);
			CopySerialized(value, instance, map);
			return instance;
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			// Destroying a Transform here destroys its whole GameObject, unlike Unity, which
			// refuses to destroy a Transform and logs an error.
			if (go == null && comp is Transform) go = comp.gameObject;
			if (go != null)
			{
				var subtree = Subtree(go);
				var behaviours = subtree.SelectMany(g => g._components).OfType<Behaviour>().ToList();
				foreach (Behaviour b in behaviours) Disable(b);
				foreach (Behaviour b in behaviours) if (b._awoken) Invoke(b, "OnDestroy");
				StopCoroutines(c => subtree.Contains(c.owner._gameObject));
				foreach (GameObject g in subtree)
				{
					g._destroyed = true;
					foreach (Component c in g._components) c._destroyed = true;
					_all.Remove(g);
				}
				if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
			}
			else if (comp != null)
			{
				Behaviour b = comp as Behaviour;
				if (b != null) { Disable(b); if (b._awoken) Invoke(b, "OnDestroy"); }
				StopCoroutines(c => c.owner == (object)comp);
				comp._gameObject._components.Remove(comp);
				comp._destroyed = true;
			}
			else obj._destroyed = true;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go._transform.root.gameObject._scene = _dontDestroy;
		}
		#endregion

		#region scenes
		internal static SceneData ActiveScene()
		{
			if (_activeScene == null)
			{
				_activeScene = new SceneData { name = "", loaded = true };
				_scenes.Add(_activeScene);
			}
			return _activeScene;
		}

		internal static IEnumerable<GameObject> Roots(SceneData scene)
		{
			return _all.Where(g => g._transform._parent == null && !g._isAsset && g._scene == scene).ToList();
		}

		internal static void LoadScene(string name, bool additive)
		{
			Action build;
			if (!_builders.TryGetValue(name, out build))
				throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			if (!additive)
				foreach (SceneData s in _scenes.ToList()) UnloadScene(s);
			var scene = new SceneData { name = name };
			_scenes.Add(scene);
			if (!additive) _activeScene = scene;
			SceneData previous = _buildScene;
			_buildScene = scene;
			// The scene is built at once inside this call, unlike Unity's synchronous
			// SceneManager.LoadScene, which completes the load in the next frame.
			try { build(); }
			finally { _buildScene = previous; }
			scene.loaded = true;
		}

		internal static AsyncOperation LoadSceneAsync(string name, bool additive)
		{
			var op = new AsyncOperation();
			_pendingLoads.Add(new KeyValuePair<AsyncOperation, Action>(op, () => LoadScene(name, additive)));
			return op;
		}

		internal static void UnloadScene(SceneData scene)
		{
			foreach (GameObject root in Roots(scene)) DestroyNow(root);
			scene.loaded = false;
			_scenes.Remove(scene);
			if (_activeScene == scene) _activeScene = null;
		}
		#endregion

		internal static void Frame(float dt)
		{
			Time.unscaledDeltaTime = dt;
			// deltaTime is dt times timeScale with no upper bound here, unlike Unity, which clamps
			// it to Time.maximumDeltaTime.
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.frameCount++;

			KeyValuePair<int, Action> posted;
			int count = _posted.Count;
			while (count-- > 0 && _posted.TryDequeue(out posted))
				if (posted.Key == _generation) Safe(posted.Value);

			foreach (var load in _pendingLoads.ToList())
			{
				_pendingLoads.Remove(load);
				Safe(load.Value);
				load.Key.isDone = true;
			}

			foreach (Behaviour b in Behaviours())
			{
				if (b._started || !Runs(b)) continue;
				b._started = true;
				IEnumerator routine = Invoke(b, "Start") as IEnumerator;
				if (routine != null && b is MonoBehaviour) StartCoroutine((MonoBehaviour)b, routine, null);
			}
			// FixedUpdate runs exactly once per frame with the frame's own deltaTime here, unlike
			// Unity, which runs it zero or more times per frame on a fixed timestep.
			Broadcast("FixedUpdate");
			Broadcast("Update");
			RunCoroutines();
			Broadcast("LateUpdate");
			// OnGUI is called once per frame here, unlike Unity, which calls it once for each GUI
			// event, often several times in a frame.
			Broadcast("OnGUI");

			foreach (var entry in _destroyQueue.ToList())
			{
				if (entry.Value > Time.time) continue;
				_destroyQueue.Remove(entry);
				DestroyNow(entry.Key);
			}
			Input.EndFrame();
			if (EngineHost.QuitRequested && !_quitSent)
			{
				_quitSent = true;
				foreach (Behaviour b in Behaviours()) if (!b._destroyed && b._awoken) Invoke(b, "OnApplicationQuit");
			}
		}

		static void Safe(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Reset()
		{
			foreach (GameObject g in _all) { g._destroyed = true; foreach (Component c in g._components) c._destroyed = true; }
			_all.Clear(); _builders.Clear(); _scenes.Clear(); _coroutines.Clear(); _destroyQueue.Clear(); _pendingLoads.Clear();
			_activeScene = _buildScene = null;
			_assetDepth = 0;
			_generation++;
			_quitSent = false;
		}
	}

	/// <summary>
	/// The stand-in's own door for the program that plays Unity's part: content, frames, input and
	/// output. Not part of Unity's API.
	/// </summary>
	public static class EngineHost
	{
		public static event Action<string> Output;
		public static bool Echo { get; set; }
		public static bool QuitRequested { get; internal set; }
		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static string PrefsFile { get; set; } = Environment.GetEnvironmentVariable("SOLTAVIO_PREFS");
		/// <summary>WWW requests not yet answered.</summary>
		public static int RequestsInFlight { get { return System.Threading.Volatile.Read(ref WWW._inFlight); } }

		internal static void Write(string line)
		{
			Output?.Invoke(line);
			if (Echo) Console.WriteLine(line);
		}

		public static void RegisterScene(string name, Action build) { Engine._builders[name] = build; }
		public static void RegisterResource(string path, Object asset) { Resources._assets[path] = asset; }

		/// <summary>GameObjects made inside the scope are assets (prefabs): no messages, no scene.</summary>
		public static IDisposable AssetScope() { Engine._assetDepth++; return new Scope(); }
		sealed class Scope : IDisposable { bool _done; public void Dispose() { if (!_done) Engine._assetDepth--; _done = true; } }

		public static void RunRuntimeInitializeMethods(Assembly assembly)
		{
			foreach (Type type in assembly.GetTypes())
				foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && !type.ContainsGenericParameters)
						m.Invoke(null, null);
		}

		public static void Frame(float dt) { Engine.Frame(dt); }

		/// <summary>Runs the action on the main loop at the start of the next frame (for results from other threads).</summary>
		public static void Post(Action action) { Engine._posted.Enqueue(new KeyValuePair<int, Action>(Engine._generation, action)); }

		/// <summary>Drops every object, scene, resource, coroutine and input, and reloads PlayerPrefs.</summary>
		public static void Reset()
		{
			Engine.Reset();
			Resources._assets.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Load();
			QuitRequested = false;
			Platform = RuntimePlatform.LinuxPlayer;
			Output = null;
		}

		public static void Tap() { Input._mouseUp[0] = true; Input._touches.Add(new Touch { phase = TouchPhase.Ended }); }
		public static void SetMouseButton(int button, bool down, bool up) { Input._mouseDown[button] = down; Input._mouseUp[button] = up; }
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
		public static void KeyDown(KeyCode key) { Input._keysDown.Add(Input.KeyName(key)); }
		public static void SetKey(string name, bool held) { if (held) Input._keysHeld.Add(name); else Input._keysHeld.Remove(name); }
		public static void SetButton(string name, bool down, bool held, bool up) { Input._buttons[name] = new[] { down, held, up }; }
		public static void SetAxis(string name, float value) { Input._axes[name] = value; }
	}
}
