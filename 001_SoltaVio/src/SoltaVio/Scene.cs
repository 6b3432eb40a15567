/*
 * Scene framework: Scene defines a lifecycle driven through an IContext, and AssetLoadInfo
 * describes one asset or scene load request. TScene<T> binds a scene name to the MonoBehaviour T
 * living in that Unity scene. Its constructor registers itself as SceneWithMonoBehaviour<T>'s
 * static scene and looks up an optional static Load(IContext) on T. SetContext must be called
 * before Load, Enable or Disable, since those go through the context.
 */
using System;
using UnityEngine;
using System.Reflection;

namespace SoltaVio
{
	public interface IScene
	{
		object UserData { get; }
		string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited=true)]
	public class SceneAttribute : Attribute
	{
		public string sceneName;
		public SceneAttribute(string sceneName)
		{
			this.sceneName = sceneName;
		}
	}

	public class AssetLoadInfo
	{
		public enum TYPE
		{
			NONE,
			SCENE,
			RESOURCE,
			BUNDLE,
		};
		public delegate void Callback ( AssetLoadInfo info );
		public TYPE type;
		public string path;
		public bool streaming;
		public bool addtive = true;
		public ThreadPriority priority;
		public object userData;
		public bool changeInfo;
		public UnityEngine.Object asset;
		public Callback func;
		public AsyncOperation async;
		/// <summary>
		/// userData, async and changeInfo always start empty here and are filled in later by
		/// whoever processes the request.
		/// </summary>
		public AssetLoadInfo ( TYPE type, string path, bool streaming = false, bool addtive = true, ThreadPriority priority = ThreadPriority.High, Callback func = null )
		{
			this.type = type;
			this.path = path;
			this.streaming = streaming;
			this.addtive = addtive;
			this.priority = priority;
			this.func = func;
			this.userData = null;
			this.async = null;
			this.changeInfo = false;
		}
	}

	public abstract class Scene : IScene
	{
		protected object _userData;
		protected bool _addtive;

		public object UserData { get { return _userData; } }

		public abstract string Name { get; }
		public abstract void Disable();
		public abstract void Enable();
		public abstract void LoadComplete();
		public abstract void Update();
		public abstract void SetContext(Scene.IContext context);

		public virtual void Load(bool addtive, object userData)
		{
			_addtive = addtive;
			_userData = userData;
		}

		public virtual void UnLoad()
		{
			_userData = null;
		}

		public interface IContext
		{
			void LoadScene(string sceneName, bool addtive = false);
			void UnLoadScene(string sceneName);
			void EnableScene(string sceneName, bool enable);
			void LoadAsset(AssetLoadInfo info);
			void LoadAsset(AssetLoadInfo[] list);
			void SetScene(Scene scene);
		}

		public interface ILoadingView
		{
			void SetPercentage(float value);
			void Show(bool enable);
			void AttachTo(Transform tm);
		}
	}


	public class TScene<T> : Scene where T : MonoBehaviour
	{
		protected Scene.IContext _context;
		private T target;
		private MethodInfo load;
		private string sceneName = string.Empty;

		public TScene(string sceneName)
		{
			Debug.Log(sceneName);
			this.sceneName = sceneName;
			// T must also derive from SceneWithMonoBehaviour<T>, or MakeGenericType throws because
			// of that class's constraint.
			var gscType = typeof(SceneWithMonoBehaviour<>);
			var genericType = gscType.MakeGenericType(typeof(T));
			var fieldInfo = genericType.GetField("_scene", BindingFlags.NonPublic | BindingFlags.Static);
			// Writes this object into the static _scene field, so every T component sees this
			// scene's Name and UserData.
			fieldInfo.SetValue(null, this);

			try
			{
				// load stays null when T has no such static method, and Load then skips the call.
				load = typeof(T).GetMethod("Load", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new System.Type[] { typeof(IContext) }, null);
			}
			catch(System.Exception e)
			{
				Debug.Log(e);
			}
		}

		public T Target
		{
			get { return target; }
		}

		public override string Name { get { return sceneName; } }

		public override void SetContext(Scene.IContext context)
		{
			_context = context;
			// target is found only if T is already in a loaded scene; otherwise the context is not
			// told about this scene yet.
			target = GameObject.FindObjectOfType<T>();
			if (target != null)
			{
				_context.SetScene(this);
			}
		}

		public void LoadScene(string sceneName, bool addtive = false)
		{
			_context.LoadScene(sceneName, addtive);
		}

		public void UnLoadScene(string sceneName)
		{
			_context.UnLoadScene(sceneName);
		}


		public override void Update()
		{
		}

		/// <summary>
		/// Loads the Unity scene when no target is known, otherwise just reactivates it, then calls
		/// T's static Load with the context.
		/// </summary>
		public override void Load(bool addtive = false, object userData = null)
		{
			base.Load(addtive, userData);
			if (target == null)
			{
				LoadScene(sceneName, addtive);
			}
			else
			{
				target.gameObject.SetActive(true);
			}

			if(load != null)
				load.Invoke(null, new object[] { _context });
		}

		/// <summary>
		/// An additive scene is unloaded through the context. Otherwise the target is deactivated
		/// and forgotten, so the next Load loads the scene again.
		/// </summary>
		public override void UnLoad()
		{
			base.UnLoad();
			if (_addtive)
			{
				UnLoadScene(sceneName);
			}
			else
			{
				if (target != null)
				{
					target.gameObject.SetActive(false);
					target = null;
				}
			}
		}

		public override void LoadComplete()
		{
			if (target != null)
			{
				target.gameObject.SetActive(true);
			}
		}

		public override void Enable()
		{
			_context.EnableScene(sceneName, true);
		}

		public override void Disable()
		{
			_context.EnableScene(sceneName, false);
		}
	}
}
