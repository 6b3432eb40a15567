using UnityEngine;
using UnityEngine.SceneManagement;

public class CGoogleMgr : MonoBehaviour 
{
	/// <summary>
	/// Prefab; a copy is instantiated and kept here, and the sessions run on that copy.
	/// </summary>
	public GoogleAnalyticsV4 _googleAnalystics;
	
	public static CGoogleMgr _instance;
	public int _stage;
	private int _level;

	public void Awake () 
	{
		// A duplicate destroys its own object and stops there.
		if ( _instance == null ) 
		{
			//if not, set instance to this
			_instance = this;
		}
		//If instance already exists and it's not this:
		else if ( _instance != this ) 
		{
			//Then destroy this. This enforces our singleton pattern.
			Destroy( gameObject ); 
			return;
		}

		// Create Google Analytics for tracking 
		_googleAnalystics = Instantiate (_googleAnalystics);
		_googleAnalystics.StartSession ();
	}

	public void InitGame()
	{
		if ( _instance != null ) 
		{
			_instance._googleAnalystics.LogScreen ("LoginScreen");
		}
	}
	
	public void OnApplicationQuit()
	{ 
		_googleAnalystics.StopSession ();
	}
}
