using System.Collections;
using shared;
using UnityEngine;

namespace minigame.BobsledRunGame
{
	/// <summary>
	/// Told by the track's kill planes when something falls into them: a racer is put back, after a
	/// delay, at the furthest checkpoint it passed (TrackHighestCollidedCheckpoint), at rest and facing
	/// along the checkpoint, and its IActOnRespawn components are told.
	/// </summary>
	public class RespawnToCheckpoints : MonoBehaviour, IHaveCollisionProxy
	{
		[SerializeField]
		private float respawnDelay = 1f;

		public void HandleCollisionEnter(GameObject other, string args)
		{
			// The collider that fell in may be a part of the racer: the racer is its rigidbody.
			var racer = other.transform;
			while (racer.GetComponent<Rigidbody>() == null && racer.parent != null)
			{
				racer = racer.parent;
			}

			var tracker = racer.GetComponent<TrackHighestCollidedCheckpoint>();
			if (tracker == null || tracker.HighestCollidedCheckpoint == null)
			{
				return;
			}

			var player = racer.GetComponent<BobsledRunPlayer>();
			if (player != null)
			{
				player.OnHitKillPlane();
			}

			this.StartCoroutine(this.Respawn(racer.gameObject, tracker.HighestCollidedCheckpoint));
		}

		public void HandleCollisionExit(GameObject other, string args)
		{
		}

		private IEnumerator Respawn(GameObject racer, BobsledRunCheckpoint checkpoint)
		{
			yield return new WaitForSeconds(this.respawnDelay);

			racer.transform.position = checkpoint.transform.position;
			racer.transform.rotation = checkpoint.transform.rotation;
			var body = racer.GetComponent<Rigidbody>();
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
			foreach (var actOnRespawn in racer.GetComponents<IActOnRespawn>())
			{
				actOnRespawn.OnRespawn(checkpoint);
			}

			foreach (var actOnRespawn in racer.GetComponents<IActOnRespawn>())
			{
				actOnRespawn.OnRespawnComplete();
			}
		}
	}
}
