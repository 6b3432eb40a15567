using UnityEngine;

/// <summary>
/// The scene's one T: the loaded instance when there is one, else a new GameObject carrying a T.
/// A destroyed instance is looked up again, and so is an inactive one (a scene pushed over its
/// scene holds the live T); it is kept while none is live.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null || !_instance.gameObject.activeInHierarchy)
			{
				T live = FindObjectOfType<T>();
				if (live != null)
				{
					_instance = live;
				}
				else if (_instance == null)
				{
					_instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return _instance;
		}
	}
}
