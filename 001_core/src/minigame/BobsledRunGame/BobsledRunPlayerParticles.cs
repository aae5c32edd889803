/*
 * Plays the sled's spray particles only while a short downward ray finds GroundTag ground, aiming
 * them opposite the velocity and scaling their size with speed. BobsledRunPlayer calls DoesEqual
 * to spare this system when it clears particles on respawn.
 */
using UnityEngine;
using shared;
using shared.move;
using UnityEngine.Serialization;

namespace minigame.BobsledRunGame
{
	public class BobsledRunPlayerParticles : MonoBehaviour
	{
		[SerializeField]
		private Rigidbody playerRigidbody;
		[SerializeField, FormerlySerializedAs("particleSystem")]
		private ParticleSystem myParticleSystem;

		public bool DoesEqual(ParticleSystem particles)
		{
			return this.myParticleSystem == particles;
		}

		public void LateUpdate()
		{
			// Every layer except DefaultPlayer, so player colliders don't block the 1 unit ray.
			var ignorePlayers = ~LayerMask.GetMask("DefaultPlayer");
			RaycastHit hit;
			var isOnGround = Physics.Raycast(this.playerRigidbody.transform.position, -this.playerRigidbody.transform.up, out hit, 1f, ignorePlayers)
			                 && (hit.collider.GetComponent<GroundTag>() != null);

			if (isOnGround && this.myParticleSystem.isStopped)
			{
				this.myParticleSystem.Play(true);
			} else if (!isOnGround && this.myParticleSystem.isPlaying)
			{
				this.myParticleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);
			}

			if (this.playerRigidbody.velocity.magnitude > 0.001)
			{
				this.myParticleSystem.transform.rotation = Quaternion.LookRotation(-this.playerRigidbody.velocity, this.playerRigidbody.transform.up);
				var main = this.myParticleSystem.main;
				// Speed over 40, clamped: 20 gives 0.5, and 40 or more gives 1.
				main.startSizeMultiplier = Mathf.Clamp01(this.playerRigidbody.velocity.magnitude / 40f);
			}
		}
	}
}
