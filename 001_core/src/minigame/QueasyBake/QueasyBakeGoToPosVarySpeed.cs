using input.ai;
using UnityEngine;

namespace minigame.QueasyBake
{
	/// <summary>
	/// Steers to a position at a speed set by the cake under the object: 0.6 over raw cake, so that it
	/// bakes on the way, 0.8 over underbaked cake and full speed elsewhere. It ends within tolerance
	/// on x and z, or when the timeout runs out, and then calls onDone.
	/// </summary>
	public class QueasyBakeGoToPosVarySpeed : State
	{
		Transform myTransform;
		QueasyBakeCake cake;
		Vector3 targetPosition;
		float tolerance;
		TravelAtLeastDistance.ThingToDo onDone;
		float timeout;

		public QueasyBakeGoToPosVarySpeed(Transform current, QueasyBakeCake cake, Vector3 targetPosition, float tolerance, TravelAtLeastDistance.ThingToDo onDone, float timeout)
		{
			this.myTransform = current;
			this.cake = cake;
			this.targetPosition = targetPosition;
			this.tolerance = tolerance;
			this.onDone = onDone;
			this.timeout = timeout;
		}

		public override bool OnUpdate(float dt, out State[] nextStates)
		{
			base.OnUpdate(dt, out nextStates);

			Vector3 toTarget = (targetPosition - myTransform.position).MultiplyBy(1f, 0f, 1f);
			// As in GoToPosAndDoThing, only a positive timeout runs out.
			bool isTimedOut = timeout > 0f && timeout - dt <= 0f;
			timeout -= dt;
			if (toTarget.magnitude <= tolerance || isTimedOut)
			{
				horizontalInput = 0f;
				verticalInput = 0f;
				if (onDone != null)
				{
					onDone(this);
				}
				return true;
			}

			QueasyBakeCake.ScoreBand? band = QueasyBakeCake.GetCakePositionBurn(cake, myTransform.position);
			float speed = band == QueasyBakeCake.ScoreBand.Raw ? 0.6f : band == QueasyBakeCake.ScoreBand.Underbaked ? 0.8f : 1f;
			horizontalInput = toTarget.normalized.x * speed;
			verticalInput = toTarget.normalized.z * speed;
			return false;
		}
	}
}
