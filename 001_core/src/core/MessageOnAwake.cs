/*
 * On Awake, puts the configured id in front of the serialized message and sends it through the
 * game's Messenger.
 */
using UnityEngine;

namespace core {
	public class MessageOnAwake : MonoBehaviour {
		[SerializeField] string messageToSend;
		[SerializeField, Tooltip("This should be a unique identifier for this object. It will be appened to the start of each message.")]
		string id;

		public void Awake() {
			messageToSend = id + ": " + messageToSend;
			Game.Instance.Messenger.SendMessage(messageToSend);
		}

		public string Id => id;
	}
}
