/*
 * Polls platform-specific named input axes and buttons each frame. It exposes stick, d-pad and
 * trigger values through public fields and turns button transitions into click, double-click,
 * press and up events. Awake picks the name prefix and creates one status record per button.
 * Update refreshes the axes, then runs a per-button state machine timed in seconds, and
 * OnInputEvent forwards each event to registered targets that implement IInputEvent. InputLock
 * stops button processing but not axis updates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CInputMgr : MonoBehaviour 
{
	[HideInInspector]
	public bool				bGameEndCompleate;
	[HideInInspector]
	public Vector2			_inputPosition;
	[HideInInspector]
	public Vector2			_inputRightPosition;
	[HideInInspector]
	public Vector2			_inputDPadPosition;
	[HideInInspector]
	public float			_onLeftTriggerValue;
	[HideInInspector]
	public float			_onRightTriggerValue;

	[HideInInspector]
	public bool				_useKeyboard;
	public bool				_blockControl;
	private bool			_inputLock;
	private bool			_newInputAxis;

	/// <summary>
	/// Prepended to every axis and button name, e.g. "Win:Joy 1:" + Fire1 gives "Win:Joy 1:Fire1";
	/// on platforms not listed in Awake it stays empty.
	/// </summary>
	private string _prefix = string.Empty;

	/// <summary>
	/// One status per button from Fire1 up to, but not including, MAX; _time counts seconds since
	/// the last reset and advances only while the state is not none.
	/// </summary>
	private Dictionary<eInputButton, InputStatus>	_buttonInputStatus;
	private HashSet<object>							_buttonInputObject;
	private IInputEvent								_inputEvent;

	protected class InputStatus
	{
		public float		_time;
		public eInputState	_state;

		public InputStatus(float time, eInputState state)
		{
			_time		= time;
			_state		= state;
		}
	}

	/// <summary>
	/// Thresholds in seconds for the state machine in Update.
	/// </summary>
	public	float _minClickTime = 0.1f;
	public	float _minDoubleclickTime = 0.15f;
	public	float _minPressTime = 2.0f;

    void Update()
	{
		PcControlMode();

		if ( _inputLock )
			return ;

		for (int i = 0; i < (int)eInputButton.MAX; i++)
		{
			if ( Input.GetButtonDown(_prefix + (eInputButton)i) )
			{
				if ( _buttonInputStatus[(eInputButton)i]._state == eInputState.none )
				{	
					_buttonInputStatus[(eInputButton)i]._state = eInputState.click;
					_buttonInputStatus[(eInputButton)i]._time = 0.0f;
				}
				else if ( _buttonInputStatus[(eInputButton)i]._state == eInputState.up &&
						_buttonInputStatus[(eInputButton)i]._time <= _minDoubleclickTime )
				{
					// A second press within _minDoubleclickTime (0.15 s by default) of the release
					// is reported at once as a double click.
					_buttonInputStatus[(eInputButton)i]._state = eInputState.doubleClick;
					OnInputEvent((eInputButton)i, eInputState.doubleClick);	
				}
			}
			else if ( Input.GetButtonUp(_prefix + (eInputButton)i) )
			{
				// Release after a click or a held press arms the up state and restarts the timer
				// so a double click can still follow; release after a double click returns
				// straight to none with no up event.
				if ( _buttonInputStatus[(eInputButton)i]._state != eInputState.doubleClick &&
					 _buttonInputStatus[(eInputButton)i]._state != eInputState.press &&
					 _buttonInputStatus[(eInputButton)i]._state != eInputState.none )
				{
					_buttonInputStatus[(eInputButton)i]._state = eInputState.up;
					_buttonInputStatus[(eInputButton)i]._time = 0.0f;
				}
				else
				{
					_buttonInputStatus[(eInputButton)i]._state = eInputState.none;
				}
			}
			else if ( Input.GetButton(_prefix + (eInputButton)i) )
			{
				// Held in delay for at least _minPressTime (2 s by default), a press event is
				// raised every frame, because the state stays delay.
				if ( _buttonInputStatus[(eInputButton)i]._state == eInputState.delay &&
					_buttonInputStatus[(eInputButton)i]._time >= _minPressTime )
				{
					OnInputEvent((eInputButton)i, eInputState.press);
				}
				else if ( _buttonInputStatus[(eInputButton)i]._state == eInputState.click && 
						_buttonInputStatus[(eInputButton)i]._time <= _minClickTime )
				{
					// The click fires on the first held frame after the press if no more than
					// _minClickTime has passed; e.g. a press at 0 s with the next frame at 0.016 s
					// gives a click, and the state moves to delay.
					_buttonInputStatus[(eInputButton)i]._state = eInputState.delay;
					OnInputEvent((eInputButton)i, eInputState.click);
				}
			}
			else
			{
				// When no re-press came within the double-click window, the up event is raised and
				// the button goes idle; e.g. after a release the event comes on the first idle
				// frame at least 0.15 s later.
				if ( _buttonInputStatus.ContainsKey((eInputButton)i) &&
						_buttonInputStatus[(eInputButton)i]._state == eInputState.up &&
						_buttonInputStatus[(eInputButton)i]._time >= _minDoubleclickTime)
				{
					_buttonInputStatus[(eInputButton)i]._state = eInputState.none;
					OnInputEvent((eInputButton)i, eInputState.up);
				}
			}
		}

		// Timers advance after the state checks, so a timer reset to 0 this frame already holds
		// this frame's deltaTime when it is read on the next frame.
		for (int i = 0; i < _buttonInputStatus.Count; i++)
		{
			eInputButton key = _buttonInputStatus.Keys.ToList()[i];
			if ( _buttonInputStatus[key]._state == eInputState.none )
				continue ;

			_buttonInputStatus[key]._time += Time.deltaTime;
		}
	}

	void Awake()
	{
		if (Application.platform == RuntimePlatform.WindowsPlayer ||
			Application.platform == RuntimePlatform.WindowsEditor) 
		{
			if (!_useKeyboard) 
			{
				_prefix = "Win:Joy 1:";
			} 
            else
            {
                _prefix = "Win:Key 1:";
            }
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			_prefix = "Android:Joy 1:";
		}
		else if (Application.platform == RuntimePlatform.OSXPlayer || 
			Application.platform == RuntimePlatform.OSXEditor ||
			Application.platform == RuntimePlatform.OSXDashboardPlayer ||
			Application.platform == RuntimePlatform.IPhonePlayer)
		{
			_prefix = "OSX:Joy 1:";
		}

		_buttonInputStatus		= new Dictionary<eInputButton, InputStatus>();

		for (int i = 0; i < (int)eInputButton.MAX; i++)
		{
			_buttonInputStatus.Add((eInputButton)i, new InputStatus(0.0f, eInputState.none));
		}

		// _newInputAxis is set only when the first reported joystick name matches one specific
		// controller name; GetAxis then reads that controller's stick and trigger axes under the
		// Android prefix.
		if (Input.GetJoystickNames() != null) 
		{
			if (Input.GetJoystickNames ().Length > 0) 
			{
				if (Input.GetJoystickNames () [0] == "Controller (Xbox One For Windows)") 
				{
					_newInputAxis = true;
				} 
				else 
				{
					_newInputAxis = false;
				}
			}
		}

		_buttonInputObject		= new HashSet<object>();
	}

	public void InputLock()
	{
		_inputLock = true;
	}

	public void InputUnlock()
	{
		_inputLock = false;
	}

	void PcControlMode()
	{
		Vector2 inputPosition = Vector2.zero;
		// Keyboard mode builds a digital vector from WASD, e.g. W and D held give (1, 1) and W
		// with S cancel to 0. Left Shift acts as a full left trigger, while the right stick, d-pad
		// and right trigger fields keep their last values.
		if (_useKeyboard)
		{
			int x = 0;
			int y = 0;

			if ( Input.GetKey( "w" ) )
				y++;

			if ( Input.GetKey( "s" ) )
				y--;

			if ( Input.GetKey( "a" ) )
				x--;

			if ( Input.GetKey( "d" ) )
				x++;

			inputPosition = new Vector2( x, y );

			if ( Input.GetKey( KeyCode.LeftShift ) )
			{
				_onLeftTriggerValue = 1.0f;
			}
			else
			{
				_onLeftTriggerValue = 0.0f;
			}
		}
		else
		{
			inputPosition = new Vector2( Input.GetAxis( _prefix + eInputAxis.Left_X_Axis ), Input.GetAxis( _prefix + eInputAxis.Left_Y_Axis )) ; 
			_inputRightPosition = new Vector2( Input.GetAxis( _prefix + eInputAxis.Right_X_Axis ), Input.GetAxis( _prefix + eInputAxis.Right_Y_Axis )) ; 
			_inputDPadPosition = new Vector2( Input.GetAxis( _prefix + eInputAxis.D_X_Axis ), Input.GetAxis( _prefix + eInputAxis.D_Y_Axis )) ; 

			_onLeftTriggerValue = Input.GetAxis(_prefix + eInputAxis.LT);
			_onRightTriggerValue = Input.GetAxis(_prefix + eInputAxis.RT);
		}
		_inputPosition = inputPosition;
	}

	/// <summary>
	/// Targets are held in a set, so registering the same object twice returns false; only targets
	/// that implement IInputEvent receive events.
	/// </summary>
	public bool SetInputEvent(object target)
	{
		if ( _buttonInputObject.Contains(target) )
		{
			return false;
		}

		_buttonInputObject.Add(target);
		CheckInputEvent();

		return true;
	}

	public bool RemoveInputEvent(object target)
	{
		CheckInputEvent();

		if ( _buttonInputObject.Contains(target) )
		{
			return _buttonInputObject.Remove(target);
		}

		return true;
	}

	public bool NullCheckInputEvent()
	{
		// Clears _inputEvent unless it is a registered target; the result is always true.
		if ( !_buttonInputObject.Contains(_inputEvent))
		{
			_inputEvent = null;
		}
		
		return true;
	}

	void CheckInputEvent()
	{
	}

	void OnInputEvent(eInputButton button, eInputState state)
	{
		_inputEvent = null;

		// Dispatch iterates over a copy, so a handler can add or remove targets without breaking
		// enumeration of the set.
		List<object> targets = _buttonInputObject.ToList();
		for ( int i = 0; i < targets.Count; i++)
		{
			object target = targets[i];
			IInputEvent inputEvent = target as IInputEvent;
			if ( inputEvent != null )
			{
				inputEvent.OnButtonEvent(button, state);
			}
		}
	}

	public bool GetButtonDown(eInputButton button, System.Type type = null)
	{
		// A repeat-while-held check separate from the events: on the press frame it resets the
		// shared timer only if the button is not idle, and on later held frames it returns true,
		// resetting the timer, each time at least _minClickTime has built up.
		if ( Input.GetButton(_prefix + button.ToString()) )
		{
			if ( Input.GetButtonDown(_prefix + button.ToString()) )
			{	
				if ( _buttonInputStatus[button]._state != eInputState.none )
				{
					_buttonInputStatus[button]._time = 0.0f;
					_buttonInputStatus[button]._state = eInputState.click;
				}
			}
			else if ( Input.GetButtonUp(_prefix + button.ToString()) )
			{
				return false;
			}
			else if (_minClickTime <= _buttonInputStatus[button]._time )
			{
				_buttonInputStatus[button]._time = 0.0f;
				return true;
			}
		}

		return false;
	}

	public bool GetButtonDoubleClick(eInputButton button, System.Type type = null)
	{
		if ( type == null )
			return false;

		return false;
	}

	public bool GetButtonPress(eInputButton button, System.Type type = null)
	{
		if ( type == null )
			return false;

		return false;
	}

	public float GetAxis(eInputAxis axis)
	{
		if ( _newInputAxis == true )
		{
			// With the flagged controller, stick and trigger axes use the Android prefix while the
			// d-pad keeps the platform prefix.
			if ( axis != eInputAxis.D_X_Axis && axis != eInputAxis.D_Y_Axis )
			{
				return Input.GetAxis("Android:Joy 1:" + axis.ToString());
			}
		}

		return Input.GetAxis(_prefix + axis.ToString());
	}

	public bool GetButtonUp(eInputButton button)
	{
		return Input.GetButtonUp(_prefix + button.ToString());
	}
}

public enum eInputAxis
{
	Horizontal, Vericla,
	Left_X_Axis , Left_Y_Axis,
	Right_X_Axis, Right_Y_Axis,
	D_X_Axis, D_Y_Axis,
	LT, RT,
} 

public enum eInputButton
{
	Fire1 , Fire2 , Fire3, Jump,
	R3, L3, 
	LB, RB, Start, Back,
	MAX
}

public enum eInputState
{
	none,
	click,
	doubleClick,
	press,
	delay,
	up,

}
