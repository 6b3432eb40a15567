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
			OnUpdate();
		}
		#endregion
	}
}
