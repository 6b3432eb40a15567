using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace SoltaVio
{
	/// <summary>
	/// A MonoBehaviour that runs one named State at a time. The states are the classes whose
	/// StateAttribute (or AnimStateAttribute) names this controller's type as ownerType.
	/// </summary>
	public abstract class Controller : MonoBehaviour, IController
	{
		#region fields
		/// <summary>
		/// Target is this controller; AnimationController initializes its anim states from it.
		/// </summary>
		protected System.WeakReference _owner;
		protected Dictionary<string, State> _states = new Dictionary<string, State>();
		protected State _activeState;
		#endregion

		/// <summary>
		/// Registers the states from Unity's script assemblies ("Assembly-*") and this type's own
		/// assembly, then calls OnAwake.
		/// </summary>
		protected virtual void Awake()
		{
			_owner = new System.WeakReference(this);
			Type ownerType = GetType();
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!assembly.FullName.StartsWith("Assembly-") && assembly != ownerType.Assembly)
				{
					continue;
				}
				foreach (Type type in assembly.GetTypes())
				{
					foreach (StateAttribute a in type.GetCustomAttributes(typeof(StateAttribute), false))
					{
						if (a.ownerType == ownerType)
						{
							// No StateAttribute constructor sets stateType: it is the class found here.
							a.stateType = type;
							AddState(a);
						}
					}
				}
			}
			OnAwake();
		}

		protected virtual void OnAwake() { }

		protected virtual void OnEnable() { }

		/// <summary>Adds a state under a.stateName. A name already registered keeps its state.
		/// </summary>
		/// <returns>The new state, or null when the name was taken.</returns>
		internal virtual State AddState(StateAttribute a)
		{
			if (_states.ContainsKey(a.stateName))
			{
				return null;
			}
			State state = (State)Activator.CreateInstance(a.stateType, true);
			state.Init(this, a.stateName);
			_states.Add(a.stateName, state);
			return state;
		}

		/// <summary>
		/// Ends the active state and begins the named one. The active state's own name starts it
		/// over only with force; an unknown name is logged and changes nothing.
		/// </summary>
		public void SetState(string stateName, bool force = false)
		{
			State next;
			if (!_states.TryGetValue(stateName, out next))
			{
				Debug.Log("Controller::SetState=> no state " + stateName);
				return;
			}
			if (next == _activeState && !force)
			{
				return;
			}
			if (_activeState != null)
			{
				_activeState.End();
			}
			_activeState = next;
			_activeState.Begin();
		}

		public State GetActiveState()
		{
			return _activeState;
		}

		/// <summary>
		/// Hands the message to the active state, if there is one.
		/// </summary>
		public void Message(string msg, params object[] args)
		{
			if (_activeState != null)
			{
				_activeState.Message(msg, args);
			}
		}

		/// <summary>
		/// LateUpdate, because subclasses take Update and AnimationController takes FixedUpdate.
		/// </summary>
		void LateUpdate()
		{
			if (_activeState != null)
			{
				_activeState.Update(Time.deltaTime);
			}
		}
	}
}
