/*
 * The game scene, registered under "game" through SceneAttribute. It subscribes to the start
 * marker trackables and the boss trackable. While GameLogic is in FindMarker, or has no state,
 * tracking changes become GameLogic.Detected with target 0 for start markers and 1 for the boss.
 * Other tracking changes become UnDetected. Update shows the info button only during FindMarker,
 * and the buttons switch to "info", start the FindMonster state or open options.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using Runner;
using SoltaVio;
using Vuforia;

[SceneAttribute("game")]
public class UIGame : SceneWithMonoBehaviour<UIGame>, ITrackableEventHandler
{
	[SerializeField]
	TrackableBehaviour[] _start;
    public TrackableBehaviour _boss;
	
	public GameLogic _gameLogic;

	public GameObject _resultGame;
	public GameObject _fail;
	public GameObject _game;
	public Button _info;

    public GameObject _gpsOffNotification;
    public Text _gpsInfoText;

    List<Coord> _timeSquarePolygon = new List<Coord>();

    public Button _optionBtn;
    public GameObject _option;

    void Start()
    {
        LocalPush.Init();
        _gpsOffNotification.SetActive(false);
        // Starts the device location service. The GPS-off notice begins hidden.
        Input.location.Start();
        if (_start != null)
        {
            for (int i = 0; i < _start.Length; i++)
            {
                _start[i].RegisterTrackableEventHandler(this);
            }
        }
        if (_boss != null)
        {
            _boss.RegisterTrackableEventHandler(this);
        }
    }

    public void OnBtnGpsOffQuit()
    {
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
        Application.Quit();
    }

    public void OnBtnGpsOffCancle()
    {
        _gpsOffNotification.SetActive(false);
    }

    public void OnBtnInfo()
    {
        SoltaVio.SceneMgr.ChangeScene("info");
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.IDLEUI);
        
    }

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus) {
		Debug.Log ("OnTrackableStateChanged");

		State activeState = _gameLogic.GetActiveState();
		// Requires an exact name match. A null state lets the event through.
		if (activeState != null && activeState.Name.CompareTo ("FindMarker") != 0)
			return;

		// Checked once for each start marker. A tracked start marker gives Detected(0), otherwise
		// a tracked boss gives Detected(1). With three start markers and only the boss tracked,
		// Detected(1) runs three times.
		if( newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED || newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED) {
			for(int i=0;i<_start.Length; i++) {
				if(_start[i].CurrentStatus == TrackableBehaviour.Status.TRACKED )
					Detected(0);
				else if(_boss.CurrentStatus == TrackableBehaviour.Status.TRACKED) {
					Detected(1);
				}
			}
        }
		else {
			// Once GameLogic has flagged a detection, losing tracking is ignored.
			if(_gameLogic._detected) return;

			UnDetected();
		}
	}	

	void Update () 
	{
	
		State activeState = _gameLogic.GetActiveState();
		if (activeState != null) {
			// Uses a substring match, unlike the exact compare in OnTrackableStateChanged.
			if( activeState.Name.Contains("FindMarker") ) {
				_info.gameObject.SetActive(true);
			}
			else {
				_info.gameObject.SetActive(false);
			}
		}
	}

	void Detected(int target)
	{
		_gameLogic.Detected(target);
	}
	
	void UnDetected()
	{
		_gameLogic.UnDetected ();
	}

	public void OnBtnStart()
	{
		_gameLogic.SetState( "FindMonster", false );
		// Set after switching to FindMonster.
		_gameLogic._stopDetected = true;
	}

    public void OnOptionBtn()
    {
        _option.GetComponent<UIOption>().OptionOn(_gameLogic);
        // Marks the game as not in play while the option panel is open.
        _gameLogic.SetIsInGame(false);
		MonoSingleton<CSoundEffectMgr>.instance.PlayEffectSound(eEffectSound.PAGETURN);
    }
}
