using shared;


namespace player {
	/// <summary>
	/// Values follow declaration order; adding entries anywhere but the end shifts stored values.
	/// </summary>
	public enum PlayerVoiceIndex {

		// Menu
		Select,

		// Win/Lose minigame
		WinMG, LoseMG,

		// Win MG/Loaction
		OverallWin,

		// Win/Lose minor minigame
		WinMinor, LoseMinor,

		// Location
		Location, Confirm,

		// Minigame hurt
		HurtMinor, HurtMajor,

		// Minigame Wakeup
		WakeupLose, WakeupWin,

		// Scrap!
		Throw,

		// Actually use the ability now
		MonsterJaunt,
		Huh
	}
}
