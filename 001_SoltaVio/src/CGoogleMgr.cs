using UnityEngine;
using UnityEngine.SceneManagement;

public class CGoogleMgr : MonoBehaviour 
{
	/// <summary>
	/// Prefab; a copy is instantiated, but the sessions are started and stopped on this field
	/// itself.
	/// </summary>
	public GoogleAnalyticsV4 _googleAnalystics;
	
	public static CGoogleMgr _instance;
	public int _stage;
	private int _level;

	public void Awake () 
	{
		// A duplicate destroys its own object but still goes on to instantiate analytics and start
		// a session.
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
		}

		// Create Google Analytics for tracking 
		Instantiate (_googleAnalystics);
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
