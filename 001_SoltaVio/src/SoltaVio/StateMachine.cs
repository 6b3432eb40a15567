/*
 * Defines the base for code-driven states. StateAttribute tags a state class with its owner type
 * and name. State exposes public Begin, End, Update and Message wrappers that call protected hooks
 * for subclasses. TState binds a state to a typed owner; Init must run before the hooks use
 * _owner, and a change of state goes back through the owner.
 */
using System;
using UnityEngine;

namespace SoltaVio
{
    /// <summary>
    /// AllowMultiple lets one class register under several names or owners, and Inherited passes
    /// the tag on to subclasses.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class StateAttribute : Attribute
    {
        public Type ownerType;
        public Type stateType;
        public string stateName;

        public StateAttribute( Type ownerType, string stateName)
        {
            this.ownerType = ownerType;
            this.stateName = stateName;
        }
    }


    abstract public class State
    {
        protected string _stateName = "None";

        public float  Duration { get { return _duration; } set { _duration = value; } }
        protected float _duration = 0;

        public string Name { get { return _stateName; } }
        

        abstract public void Init(IController cont, string stateName);
        abstract public void SetState(string stateName, bool force = false);

        public virtual void Begin() { OnBegin(); }
        public virtual void End() { OnEnd(); }
        public virtual void Update(float time) { OnUpdate(time); }
        public virtual void Message(string msg, object[] obj) { OnMessage(msg, obj); }
        public virtual void InputAxis(float x, float y) { }

        protected virtual void OnInit() { }
        protected virtual void OnBegin() { }
        protected virtual void OnEnd() { }
        protected virtual void OnUpdate(float time) { }
        protected virtual void OnMessage(string msg, object[] obj) { }

    }

    abstract public class TState<T> :State where T : IController
    {
        protected T _owner;

        protected TState()  { }

        override public void Init(IController owner, string stateName)
        {
            // The cast throws if the owner is not a T; OnInit runs only after the owner and name
            // are set.
            _owner = (T)owner; _stateName = stateName; OnInit();
        }
        override public void SetState(string stateName, bool force= false)
        {
            if (_owner != null) _owner.SetState(stateName,force);
        }
    }
}
