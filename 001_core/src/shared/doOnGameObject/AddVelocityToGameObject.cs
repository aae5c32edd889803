using UnityEngine;

namespace shared.doOnGameObject
{
	/// <summary>
	/// Adds the velocity to the game object's rigidbody.
	/// </summary>
	public class AddVelocityToGameObject : IDoOnGameObject
	{
		private readonly Vector3 velocity;

		public AddVelocityToGameObject(Vector3 velocity)
		{
			this.velocity = velocity;
		}

		public void DoOnGameObject(GameObject go)
		{
			var body = go.GetComponent<Rigidbody>();
			body.velocity += velocity;
		}
	}
}
