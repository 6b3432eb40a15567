// Stand-in for UnityEngine's legacy Animation, AnimationState, AnimationClip and WrapMode (the engine is not
// rebuilt): only the members the game calls. Clips carry a length; a state's time runs in Update.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2 }

	// The host makes clips: new AnimationClip { name = "Idle", length = 1f, wrapMode = WrapMode.Loop }.
	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		readonly AnimationClip _clip;
		internal AnimationState(AnimationClip clip)
		{
			_clip = clip;
			wrapMode = clip.wrapMode;
		}
		public bool enabled { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return _clip.length; } }
		public float normalizedTime
		{
			get { return length > 0 ? time / length : 1f; }
		}
	}

	public class Animation : Behaviour
	{
		[Serializable]
		class Entry
		{
			public string name;
			public AnimationClip clip;
		}

		[SerializeField] AnimationClip m_Clip;
		[SerializeField] List<Entry> m_Clips = new List<Entry>();
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

		// The default clip, played by Play().
		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		public void AddClip(AnimationClip clip, string newName)
		{
			m_Clips.RemoveAll(e => e.name == newName);
			_states.Remove(newName);
			m_Clips.Add(new Entry { name = newName, clip = clip });
		}

		public AnimationClip GetClip(string name)
		{
			Entry e = m_Clips.Find(x => x.name == name);
			return e != null ? e.clip : null;
		}

		public AnimationState this[string name] { get { return State(name); } }

		AnimationState State(string name)
		{
			AnimationState s;
			if (name == null) return null;
			if (_states.TryGetValue(name, out s)) return s;
			AnimationClip c = GetClip(name);
			if (c == null && m_Clip != null && m_Clip.name == name) c = m_Clip;
			if (c == null) return null;
			return _states[name] = new AnimationState(c);
		}

		public bool Play()
		{
			if (m_Clip == null) return false;
			Entry e = m_Clips.Find(x => x.clip == m_Clip);
			return Play(e != null ? e.name : m_Clip.name);
		}

		// Stops the other states; a state that is already playing goes on without rewinding, as in Unity.
		public bool Play(string animation)
		{
			AnimationState s = State(animation);
			if (s == null) return false;
			foreach (AnimationState o in _states.Values)
				if (o != s) { o.enabled = false; o.time = 0; }
			s.enabled = true;
			return true;
		}

		public bool IsPlaying(string name)
		{
			AnimationState s;
			return _states.TryGetValue(name, out s) && s.enabled;
		}

		public bool isPlaying
		{
			get { foreach (AnimationState s in _states.Values) if (s.enabled) return true; return false; }
		}

		// A looping state goes on; any other stops at its length.
		void Update()
		{
			foreach (AnimationState s in _states.Values)
			{
				if (!s.enabled) continue;
				s.time += Time.deltaTime * s.speed;
				if (s.time < s.length || s.wrapMode == WrapMode.Loop) continue;
				s.enabled = false; s.time = 0;
			}
		}
	}
}
