using System;
using UnityEngine;

namespace player.init
{
	/// <summary>
	/// The animator of a player's hand: the bool of the current state's name is set, the others cleared.
	/// </summary>
	public class PlayerHandAnimator : MonoBehaviour
	{
		public enum AnimationState
		{
			Idle,
			CanGrab,
			IsHolding
		}

		public void SetState(AnimationState state)
		{
			Animator animator = GetComponent<Animator>();
			foreach (AnimationState each in Enum.GetValues(typeof(AnimationState)))
			{
				animator.SetBool(each.ToString(), each == state);
			}
		}
	}
}
