/*
 * Generic singleton base for manager components. Instance finds an existing T in the scene or
 * creates a GameObject with one, and returns null outside play mode or after quitting. Awake keeps
 * the first instance and destroys later duplicates after copying their properties into it. Types
 * marked with GlobalManagerAttribute survive scene loads.
 */
using UnityEngine;

namespace SoltaVio
{
	public class GlobalManagerAttribute : System.Attribute 
	{
		public GlobalManagerAttribute() { }
	}

	public abstract class Manager : MonoBehaviour
	{

	}
	public abstract class TManager<T> : Manager where T : TManager<T>
	{
		protected static T _instance;
		/// <summary>
		/// Static per closed generic type, so quitting blocks Instance for each manager type
		/// separately.
		/// </summary>
		protected static bool _applicationQuit;

		public static T Instance
		{
			get
			{
				if (!Application.isPlaying || _applicationQuit)
					return null;

				if (_instance == null)
				{
					_instance = FindObjectOfType(typeof(T)) as T;
					if(_instance == null)
						Create();
				}
				return _instance;
			}
		}

		public static bool IsCreated()
		{
			return _instance == null ? false : true;
		}

		public static void Create()
		{
			GameObject obj = new GameObject(typeof(T).ToString());
			// AddComponent runs Awake and OnEnable at once on the new active object, which sets
			// _instance before Instance returns.
			obj.AddComponent<T>();
		}
		public virtual void OnEnable()
		{
			if (_instance == null)
				_instance = this as T;
		}

		protected abstract void OnAwake();

		void Awake()
		{
			// OnAwake runs before the duplicate check, so it also runs on a copy that is about to
			// be destroyed.
			OnAwake();
			if (_instance == null)
			{
				_instance = this as T;
			}
			else if (_instance != this)
			{
				// if there is already an instance of this but it's not THIS one, set this one's property and destroy this one.
				_instance.CopyProperties((this as T));
				DestroyImmediate(gameObject);
			}
			// The attribute is read from the surviving instance, so a kept global manager is
			// marked again each time a duplicate wakes.
			object[] attrs = _instance.GetType().GetCustomAttributes(typeof(GlobalManagerAttribute), false);
			GlobalManagerAttribute attr = attrs.Length > 0 ? attrs[0] as GlobalManagerAttribute : null;
			if (attr != null)
			{
				DontDestroyOnLoad(_instance.gameObject);
			}
		}

		protected virtual void CopyProperties(T instance) {  }

		void OnApplicationQuit()
		{
			_applicationQuit = true;
		}
	}
}
