/*
 * Keeps a list of receivers without duplicates and passes each non-empty message to them from last
 * to first. Null receivers are removed during the loop, and walking backwards keeps a removal from
 * skipping the next entry.
 */
using System.Collections.Generic;

namespace core {
	public class Messenger {
		public void Register(IReceiveMessages receiver) {
			if (!receivers.Contains(receiver)) {
				receivers.Add(receiver);
			}
		}

		public void Unregister(IReceiveMessages receiver) {
			receivers.Remove(receiver);
		}

		public void SendMessage(string message) {
			if (string.IsNullOrEmpty(message))
				return;

			for (int i = receivers.Count - 1; i >= 0; i--) {
				if (receivers[i]==null) {
					receivers.RemoveAt(i);
					continue;
				}

				receivers[i].GiveMessage(message);
			}
		}

		List<IReceiveMessages> receivers = new List<IReceiveMessages>();
	}
}
