// Stand-in for UnityEngine.Events' UnityAction and UnityEvent (the engine is not rebuilt): only the members the
// game and the host call. Listeners are runtime ones: a clone made by Instantiate starts without them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> _calls;

		public void AddListener(UnityAction call) { (_calls = _calls ?? new List<UnityAction>()).Add(call); }
		public void RemoveAllListeners() { _calls = null; }

		// A listener may add or remove listeners: the ones present at the call are invoked.
		public void Invoke()
		{
			if (_calls == null) return;
			foreach (UnityAction call in _calls.ToArray()) call();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		[NonSerialized] List<UnityAction<T0>> _calls;

		public void AddListener(UnityAction<T0> call) { (_calls = _calls ?? new List<UnityAction<T0>>()).Add(call); }

		public void Invoke(T0 arg0)
		{
			if (_calls == null) return;
			foreach (UnityAction<T0> call in _calls.ToArray()) call(arg0);
		}
	}
}
