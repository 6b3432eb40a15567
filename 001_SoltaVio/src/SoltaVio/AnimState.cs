using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVio
{
	/// <summary>
	/// Fires a named event at set normalized times, once per loop of the animation.
	/// </summary>
	public class AnimEventNotify
	{
		public delegate void AnimEvent( string eventName , float value );
		public string eventName;
		public AnimEvent OnAnimEvent;

		int CurStep = 0;
		float elapsedTime = 0.0f;
		List<float> valueFloat = new List<float>();

		/// <summary>Update the specified normalizedTime for loop.
		/// </summary>
		/// <param name="normalizedTime">Normalized time.</param>
		public void Update( float normalizedTime )
		{
			// Counts whole loops: at normalized time 2.3 the base moves from 1.0 to 2.0 and the
			// steps start over.
			if ( elapsedTime + 1.0f < normalizedTime )
			{
				elapsedTime += 1.0f;
				CurStep = 0;
			}

			// Fires at most one event per call, so several marks passed in one frame fire on later
			// frames.
			if ( CurStep < valueFloat.Count && valueFloat[ CurStep ] + elapsedTime < normalizedTime )
			{
				OnAnimEvent( eventName , valueFloat[ CurStep ] );
				CurStep++;
			}
		}

		/// <summary>Reset the Event.
		/// </summary>
		/// <remarks>When the animation repeadly, reset can reuse the event.</remarks>
		public void Reset()
		{
			CurStep = 0;
			elapsedTime = 0.0f;
		}

		/// <summary> Add the time of the event .
		/// </summary>
		/// <param name="value">The normalizedTime of the animation.(0.0~1.0f)</param>
		public void AddFloatValue( float value )
		{
			// Kept sorted so the step index walks the marks in time order.
			valueFloat.Add( value );
			valueFloat.Sort();
		}
		/// <summary> the specified value is contantined in Floats.
		/// </summary>
		/// <param name="value">Value.</param>
		public bool ContainsValue( float value )
		{
			return valueFloat.Contains( value );
		}
	}

    public abstract class AnimState : State
    {
        #region animation

        public float _length;
        public float _normalizedTime;

        #endregion

        /// <summary>hashName
        /// </summary>
        protected int _hashStateName;
        protected bool _active = false;

        protected List<AnimEventNotify> _animEvents = new List<AnimEventNotify>();
		/// <summary>
		/// Gets the hash name.
		/// </summary>
		/// <value>The hashName</value>
        public int nameHash
        {
            get { return _hashStateName; }
        }
        /// <summary>
        /// the State is Playing
        /// </summary>
        public bool Active
        {
            get { return _active; }
        }
        public override void Begin()
        {
            _active = true;
            OnBegin();
            for ( int i = _animEvents.Count , j = 0 ; j < i ; j++ )
            {
                _animEvents[ j ].Reset();
            }
        }

        /// <param name="time">Time.</param>
        public override void Update( float time )
        {

        }
        /// <summary>
        /// Updates the state with the animation's normalized time.
        /// </summary>
        /// <param name="normalizedTime">Time.</param>
        public void Update( float normalizedTime , bool loop )
        {
            // Wraps the time into [0, 1.001); a drop below the last value means a new cycle has
            // started.
            float time = normalizedTime % 1.001f;
            if ( ! loop && _normalizedTime > time ) // normalizedTime more than 1.0f,and not loop.state should End
            {
                // A non-looping state restarts through End and Begin, which also resets its
                // events.
                End();
                Begin();
            }
            _normalizedTime = time;

            for ( int i = _animEvents.Count , j = 0 ; j < i ; j++ )
            {
                _animEvents[ j ].Update( normalizedTime );
            }
            OnUpdate( time );
        }
        /// <summary>
        /// 结束当前State
        /// </summary>
        public override void End()
        {
            OnEnd();
            _active = false;
            _normalizedTime = 0.0f;
        }

		/// <summary>
		/// Adds an AnimEvent.
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="eventName">Event name.</param>
        public AnimEventNotify AddEvent( string eventName )
        {
            AnimEventNotify e = GetEvent( eventName );
            if ( e != null )
            {
                return e;
            }
            e = new AnimEventNotify();
            e.eventName = eventName;
            _animEvents.Add( e );
            return e;
        }

		/// <summary>
		/// Gets the event.
		/// </summary>
		/// <returns>The event.</returns>
		/// <param name="eventName">AnimEvent name.</param>
        AnimEventNotify GetEvent( string eventName )
        {
            for ( int i = 0 ; i < _animEvents.Count ; i++ )
            {
                if ( _animEvents[ i ].eventName == eventName )
                {
                    return _animEvents[ i ];
                }
            }
            return null;
        }
    }
}
