namespace player
{
	/// <summary>
	/// A seat of a board as the save keeps it: the character played there and who controls it.
	/// </summary>
	public class PlayerData
	{
		public int PlayerIndex { get; set; }

		public string Character { get; set; }

		public PlayerProfile.PlayerType InputType { get; set; }
	}
}
