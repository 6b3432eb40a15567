/*
 * Anim state typed to its owner: Init casts the owner to T, throwing InvalidCastException on
 * mismatch, and SetState forwards to that owner.
 */
using UnityEngine;

namespace SoltaVio {
	public class TAnimState<T> : AnimState where T: IController
	{
		protected T _owner;

		#region IState

		public override void Init(IController owner, string stateName)
		{
			_owner = (T)owner;
			_stateName = stateName;
			_hashStateName = Animator.StringToHash (stateName);
			OnInit();
		}

		public override void SetState(string stateName, bool force)
		{
			if(null != _owner)
			{
				_owner.SetState(stateName,force);
			}
		}
		#endregion
	}
}
