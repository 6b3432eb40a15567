/*
 * Base for animation controllers. It keeps animation states keyed by the Animator hash of their
 * names, one active-state slot and state hash per layer, and one coroutine task per layer for
 * blending layer weights. Prepare must run before any per-layer call, because it sizes those lists
 * and the hash array. Subclasses supply playback, speed, layer weight access and the FixedUpdate
 * that feeds active states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVio
{
	/// <summary>动画的控制类
	/// </summary>
	public abstract class AnimationController : Controller
	{
		#region fields
		/// <summary>
		/// A second state whose name gives the same hash is never added.
		/// </summary>
		protected Dictionary<int, AnimState> _animStates = new Dictionary<int, AnimState>();
		protected List<AnimState> _activeAnimState = new List<AnimState>();
		protected int[] _animHash;
		protected List<CoroutineTask> _layerWeightTask = new List<CoroutineTask>();
		protected int _layerCount;
		#endregion

		#region properties
		public abstract float AnimSpeed { get; set;}
		#endregion

		public abstract void Play(string name);

		/// <summary>
		/// Every layer starts with an empty active slot and an idle weight task.
		/// </summary>
		protected void Prepare(int layerCount)
		{
			_layerCount = layerCount;
			_activeAnimState.Clear();
			_layerWeightTask.Clear();
			_animHash = new int[_layerCount];

			for (int i = 0; i < _layerCount; i++)
			{
				_activeAnimState.Add(null);
				_layerWeightTask.Add(new CoroutineTask());
			}
		}

		/// <summary>Adds a state.
		/// </summary>
		/// <returns>添加的IState对象</returns>
		/// <param name="a">State</param>
		internal override State AddState(StateAttribute a)
		{
			// Anim state attributes go to AddAnimState; all others use Controller's handling.
			if(a is AnimStateAttribute)//判断是不是AnimStateAttribute
			{
				return AddAnimState(a.stateType,a.stateName);
			}
			return base.AddState(a);
		}

		#region 动画状态
		/// <summary>Adds an animation state.
		/// </summary>
		/// <param name="t">State type.</param>
		/// <param name="stateName">State name.</param>
		public State AddAnimState(System.Type t, string stateName)
		{
			int nameHash = Animator.StringToHash(stateName);
			// A name already registered returns null.
			if (!_animStates.ContainsKey(nameHash))
			{
				AnimState state = null;
				try
				{
					// If t is not an AnimState the cast gives null, Init then throws, and the
					// exception is logged and null returned.
					state = System.Activator.CreateInstance(t) as AnimState;
					state.Init(_owner.Target as IController, t.Name);
					_animStates.Add(nameHash, state);
					return state;
				}
				catch (System.Exception e)
				{
					Debug.Log("AnimationController::AddAnimState=>" +e + "-" + t.Name);
				}
				return null;
			}
			return null;
		}

		public string GetActiveAnimName(int layer)
		{
			// Indexes at or past Prepare's layer count throw.
			if (_activeAnimState[layer] == null)
			{
				return "None";
			}
			return _activeAnimState[layer].Name;
		}

		public AnimState GetActiveAnimState(int layer)
		{
			return _activeAnimState[layer];
		}
		public int GetActiveAnimStateHash(int layer)
		{
			return _animHash[layer];
		}
		#endregion
		#region Layer

		protected abstract void SetLayerWeight(int layer, float weight);
		protected abstract float GetLayerWeight(int layer);

		protected abstract void FixedUpdate();

		/// <summary>
		/// A smoother of 0 ends a running blend and sets the weight at once; otherwise the weight reaches the target in
		/// about 1/smoother seconds.
		/// </summary>
		public void SetAnimLayerWeight(int layer, float targetWeight, float smoother = 0.0f)
		{
			if( smoother == 0.0f )
			{
				_layerWeightTask[layer].Stop();
				SetLayerWeight(layer, targetWeight); 
			}
			else
			{
				// Blending restarts from the current weight, even mid-blend.
				float fromWeight = GetLayerWeight(layer);

                CoroutineTask coroutineTask = _layerWeightTask[layer];
                coroutineTask.Stop();
                coroutineTask.Start(this, UpdateAnimLayerWeight(layer, fromWeight, targetWeight, smoother));
			}
		}
		
		IEnumerator UpdateAnimLayerWeight(int layer, float fromWeight, float targetWeight, float smoother)
		{
			float t = 0.0f;
			while(true)
			{
				// Example: smoother 2 at 60 fps adds about 0.033 per frame, so t reaches 1 in
				// about 0.5 s; Lerp clamps t at 1, so the weight lands exactly on targetWeight and
				// the loop ends.
				t += Time.deltaTime * smoother;
				float weight = Mathf.Lerp(fromWeight, targetWeight, t);
				SetLayerWeight(layer, weight); 
				
				if(targetWeight == weight) break;
				
				yield return null;
			}
		}

		#endregion
	}
}
