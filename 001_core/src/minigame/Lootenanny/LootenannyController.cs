using System.Collections.Generic;
using audio;
using UnityEngine;

namespace minigame.Lootenanny
{
	/// <summary>
	/// The Lootenanny scene's sounds of the players' items: each player's messaged audio players hear
	/// that player's items.
	/// </summary>
	public class LootenannyController : MonoBehaviour
	{
		[SerializeField] [Tooltip("By player index, the sounds that play on the alerts of that player's items.")]
		private List<AudioPlayerMessaged.ListOf> itemSFXPlayers;

		public void RegisterForItemSFX(LootenannyItem item, int playerIndex)
		{
			foreach (AudioPlayerMessaged sfx in itemSFXPlayers[playerIndex].list)
			{
				item.AddObserver(sfx);
			}
		}
	}
}
