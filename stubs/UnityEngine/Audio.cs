// Stand-in for UnityEngine's AudioSource and AudioClip (the engine is not rebuilt): only the members the game
// calls. Nothing is heard: a source plays its clip for the clip's length (for ever when it loops).
namespace UnityEngine
{
	// The host makes clips: new AudioClip { name = "Hit", length = 0.5f }.
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_PlayOnAwake = true;
		bool _playing;
		float _time;

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_Loop; } set { m_Loop = value; } }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		public bool isPlaying { get { return _playing; } }

		public void Play()
		{
			_playing = m_Clip != null;
			_time = 0;
		}

		public void Stop() { _playing = false; }

		void OnEnable() { if (m_PlayOnAwake) Play(); }
		void OnDisable() { _playing = false; }

		// Sound plays in real time, whatever the time scale.
		void Update()
		{
			if (!_playing || m_Loop) return;
			_time += Time.unscaledDeltaTime;
			if (_time >= m_Clip.length) _playing = false;
		}
	}
}
