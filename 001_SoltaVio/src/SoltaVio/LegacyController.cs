using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVio
{
	[RequireComponent(typeof(Animation))]
	public abstract class LegacyController : AnimationController
	{
		#region animation
		[SerializeField]
		protected Animation _animation = null;

		[Serializable]
		protected class Config
		{
			[NonSerialized]
			[HideInInspector]
			public AnimationClip clip = null;
			public string clipName = string.Empty;
			public string stateName = string.Empty;
			public bool loop = true;
		}

		[SerializeField]
		protected List<Config> _config = new List<Config>();
		/// <summary>
		/// Keyed by state name; a duplicate name in the config throws in Awake.
		/// </summary>
		protected Dictionary<string, Config> _dic = new Dictionary<string, Config>();
		protected AnimationState _state;
		protected Config _playing;

		/// <summary>
		/// The playing clip's speed; 1 while nothing plays, and a value set then is dropped.
		/// </summary>
		public override float AnimSpeed { get { return _state != null ? _state.speed : 1.0f; } set { if (_state != null) { _state.speed = value; } } }

		protected override void Awake()
		{
			base.Awake();
			if (_animation == null)
			{
				_animation = this.GetComponentInChildren<Animation>();
				if (_animation == null)
				{
					_animation = this.gameObject.AddComponent<Animation>();
				}
			}

			if (_animation != null)
			{
				for (int i = 0; i < _config.Count; i++)
				{
					_config[i].clip = _animation.GetClip(_config[i].clipName);
					_dic.Add(_config[i].stateName, _config[i]);
				}
				// Legacy animation uses a single layer.
				Prepare(1);
			}
		}

		public override void Play(string stateName)
		{
			if (_animation != null)
			{
				Config cfg = null;
				try
				{
					if (_dic.TryGetValue(stateName, out cfg))
					{
						_animation.clip = cfg.clip;
						// The state switch happens only when the clip actually started.
						if (_animation.Play(cfg.clipName))
						{
							int nameHash = Animator.StringToHash(stateName);
							if (_activeAnimState[0] != null)
							{
								_activeAnimState[0].End();
							}
							AnimState cur = null;
							// A clip with no registered AnimState leaves the slot holding the
							// state that has just ended.
							if (_animStates.TryGetValue(nameHash, out cur))
							{
								_activeAnimState[0] = cur;
								_activeAnimState[0].Begin();
							}
							_state = _animation[cfg.clipName];
							_playing = cfg;
						}
					}
				}
				catch (Exception e)
				{
					Debug.Log(e);
				}
			}
		}
		#endregion

		#region IController

		protected abstract void OnUpdate();
		protected override void FixedUpdate()
		{
			// Feeds the one layer from the playing clip, as MecanimController does from its Animator.
			// An ended state left in the slot (a clip with no AnimState) is not fed.
			if (_state != null && _activeAnimState[0] != null && _activeAnimState[0].Active)
			{
				_activeAnimState[0].Update(_state.normalizedTime, _playing.loop);
			}
			OnUpdate();
		}

		// Legacy animation has one layer: its weight is the playing clip's.
		protected override void SetLayerWeight(int layer, float weight) { if (_state != null) { _state.weight = weight; } }
		protected override float GetLayerWeight(int layer) { return _state != null ? _state.weight : 0.0f; }
		#endregion
	}
}
