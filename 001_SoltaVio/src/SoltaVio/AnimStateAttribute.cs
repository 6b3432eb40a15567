/*
 * Class attribute naming an owner type and state name; AnimationController.AddState turns these
 * into animation states.
 */
using UnityEngine;

namespace SoltaVio
{
	/// <summary>动态装载动画State
	/// </summary>
	[System.AttributeUsage( System.AttributeTargets.Class , AllowMultiple = true , Inherited = false )]
	public class AnimStateAttribute : StateAttribute
	{
		public AnimStateAttribute( System.Type ownerType , string stateName )
			: base(ownerType , stateName )
		{
		}
	}

}
