// Stand-in for UnityEngine's ParticleSystem (the engine is not rebuilt): only the members the game calls.
// No particles: a system plays for its duration (for ever when it loops).
namespace UnityEngine
{
	public class ParticleSystem : Behaviour
	{
		[SerializeField] bool m_Loop = true;
		[SerializeField] float m_Duration = 5f;
		[SerializeField] float m_PlaybackSpeed = 1f;
		bool _playing;
		float _time;

		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public float duration { get { return m_Duration; } set { m_Duration = value; } }
		public float playbackSpeed { get { return m_PlaybackSpeed; } set { m_PlaybackSpeed = value; } }
		public bool isPlaying { get { return _playing; } }

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren)) { p._playing = true; p._time = 0; }
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren)) p._playing = false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		void Update()
		{
			if (!_playing || m_Loop) return;
			_time += Time.deltaTime * m_PlaybackSpeed;
			if (_time >= m_Duration) _playing = false;
		}

		// A deactivated system is stopped, as in Unity.
		void OnDisable() { _playing = false; }
	}
}
