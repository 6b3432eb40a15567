/*
 * A single loading indicator shared through static methods. ShowIndigator creates it from a
 * Resources prefab on first use, plays its Animation and keeps it across scene loads. Later calls
 * only reactivate it. HideIndigator deactivates it. IsPlayUI reports whether the animation is
 * still playing, and SceneMgr polls it before loading.
 */
using UnityEngine;

public class UIIndigator : MonoBehaviour
{
	public static string PrefabResourceName = "UI/Prefab/Progress_bar_01";
	protected static UIIndigator _instance;
		
	void Awake()
	{
		// An indicator already in a scene registers itself, and the last one to run Awake becomes
		// the shared instance.
		_instance = this;
	}
	public static void ShowIndigator()
	{
		if (_instance == null) {
			GameObject prefab = Resources.Load<GameObject> (PrefabResourceName);
			if (prefab == null) {
				Debug.LogError ("UIProgressBar => no prefab");
				return;
			}
			_instance = GameObject.Instantiate (prefab).GetComponent<UIIndigator> ();  
			// The animation is started only on creation. Reactivating through ShowIndigator does
			// not call Play again.
			_instance.gameObject.GetComponent<Animation>().Play();
			DontDestroyOnLoad (_instance.gameObject);
		}
		_instance.gameObject.SetActive (true);
	}
	
	public static void HideIndigator()
	{
		if (_instance == null)
			return;
		_instance.gameObject.SetActive (false);
	}

	public static bool IsPlayUI(){
		Animation anim = _instance.gameObject.GetComponent<Animation>();
		// Returns false when no Animation component exists or it has stopped.
		if(anim == null || !anim.isPlaying){
			return false;
		}
		return true;
	}
}
