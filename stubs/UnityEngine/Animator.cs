// Stand-in for UnityEngine's Animator, AnimatorStateInfo and RuntimeAnimatorController (the engine is not
// rebuilt): only the members the game calls. No transitions or parameters: states change by Play only.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	// What the editor's controller asset holds, filled by the host: layers of states, the first state of a
	// layer being its default, and clip events at a normalized time that call a function on the object, e.g.
	// new RuntimeAnimatorController { layers = { new RuntimeAnimatorController.Layer { states = {
	//     new RuntimeAnimatorController.State { name = "run", length = 1f, events = {
	//         new RuntimeAnimatorController.Event { normalizedTime = 1f, functionName = "Complate" } } } } } } }
	public class RuntimeAnimatorController : Object
	{
		[Serializable]
		public class Event
		{
			public float normalizedTime;
			public string functionName;
			public string stringParameter;
		}

		[Serializable]
		public class State
		{
			public string name;
			public float length = 1f;
			public bool loop;
			public List<Event> events = new List<Event>();
		}

		[Serializable]
		public class Layer
		{
			public List<State> states = new List<State>();
		}

		public List<Layer> layers = new List<Layer>();
	}

	public struct AnimatorStateInfo
	{
		public int shortNameHash { get; internal set; }
		public float normalizedTime { get; internal set; }
		public bool loop { get; internal set; }
	}

	public class Animator : Behaviour
	{
		class LayerPlay
		{
			public RuntimeAnimatorController.State state;
			public float time;      // seconds in the state; keeps growing past its length, as normalizedTime does
			public float weight;
			public bool entered;    // the state has just begun: an event at its start time is due too
		}

		[SerializeField] RuntimeAnimatorController m_Controller;
		LayerPlay[] _layers;
		bool _stopped;

		public float speed { get; set; } = 1f;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return m_Controller; }
			set { m_Controller = value; _layers = null; }
		}

		public int layerCount { get { return Layers().Length; } }

		// Each layer starts in its first state; layer 0 weighs 1, the others 0.
		LayerPlay[] Layers()
		{
			if (_layers != null) return _layers;
			int n = m_Controller != null ? m_Controller.layers.Count : 0;
			_layers = new LayerPlay[n];
			for (int i = 0; i < n; i++)
			{
				List<RuntimeAnimatorController.State> states = m_Controller.layers[i].states;
				_layers[i] = new LayerPlay { state = states.Count > 0 ? states[0] : null, weight = i == 0 ? 1f : 0f, entered = true };
			}
			return _layers;
		}

		// The CRC-32 of the name.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
			}
			return (int)~crc;
		}

		public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }

		// Layer -1: the first layer that holds the state. With no normalizedTime the state that is already
		// playing goes on, another starts at 0.
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			LayerPlay[] layers = Layers();
			for (int i = 0; i < layers.Length; i++)
			{
				if (layer >= 0 && i != layer) continue;
				RuntimeAnimatorController.State s = m_Controller.layers[i].states.Find(x => StringToHash(x.name) == stateNameHash);
				if (s == null) continue;
				bool restart = !float.IsNegativeInfinity(normalizedTime) || layers[i].state != s;
				if (restart) layers[i].time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * s.length;
				layers[i].entered |= restart;
				layers[i].state = s;
				_stopped = false;
				return;
			}
			Debug.LogWarning("Animator.Play: state " + stateNameHash + " not found on " + name);
		}

		public void Stop() { _stopped = true; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerPlay l = Layers()[layerIndex];
			if (l.state == null) return default(AnimatorStateInfo);
			return new AnimatorStateInfo
			{
				shortNameHash = StringToHash(l.state.name),
				normalizedTime = l.state.length > 0 ? l.time / l.state.length : 0f,
				loop = l.state.loop
			};
		}

		// Play switches at once, so there is never a next state: shortNameHash 0.
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return default(AnimatorStateInfo); }

		public void SetLayerWeight(int layerIndex, float weight) { Layers()[layerIndex].weight = weight; }
		public float GetLayerWeight(int layerIndex) { return Layers()[layerIndex].weight; }

		// Parameters drive transitions, which the stand-in does not have.
		public void SetBool(int id, bool value) { }
		public void SetFloat(int id, float value) { }
		public void SetInteger(int id, int value) { }

		// Time runs by Time.deltaTime * speed; a clip event whose time the state passes this frame is sent to
		// the object (every cycle for a looping state).
		void Update()
		{
			if (_stopped) return;
			foreach (LayerPlay l in Layers())
			{
				RuntimeAnimatorController.State s = l.state;
				if (s == null) continue;
				float from = s.length > 0 ? l.time / s.length : 0f;
				l.time += Time.deltaTime * speed;
				float to = s.length > 0 ? l.time / s.length : 0f;
				bool entered = l.entered;
				l.entered = false;
				foreach (RuntimeAnimatorController.Event e in s.events)
				{
					for (float t = s.loop ? (float)Math.Floor(from) + e.normalizedTime : e.normalizedTime; t <= to; t += 1)
					{
						if (t > from || (entered && t == from)) gameObject.SendMessage(e.functionName, e.stringParameter);
						if (!s.loop) break;
					}
				}
			}
		}
	}
}
