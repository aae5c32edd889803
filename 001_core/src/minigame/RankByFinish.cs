using System.Collections.Generic;
using core;

namespace minigame
{
	/// <summary>
	/// Ranks the players of a minigame by the time each finished: the earliest first if isEarlierBetter, else the
	/// latest. Players that finish within tieSeconds of the one ranked before them share its rank. Once every player
	/// has finished, playerRankings holds each one's rank by player index (0 is the best) and onAllFinished is called.
	/// A player's second report is ignored.
	/// </summary>
	public class RankByFinish
	{
		public List<int> playerRankings { get; private set; }

		private readonly int numPlayers;
		private readonly bool isEarlierBetter;
		private readonly float tieSeconds;
		private readonly Callbacks.Void onAllFinished;
		private readonly Dictionary<int, float> finishTimes = new Dictionary<int, float>();

		public RankByFinish(int numPlayers, bool isEarlierBetter, float tieSeconds, Callbacks.Void onAllFinished)
		{
			this.numPlayers = numPlayers;
			this.isEarlierBetter = isEarlierBetter;
			this.tieSeconds = tieSeconds;
			this.onAllFinished = onAllFinished;
		}

		public void ReportFinish(int playerIndex, float time)
		{
			if (finishTimes.ContainsKey(playerIndex))
			{
				return;
			}
			finishTimes[playerIndex] = time;
			if (finishTimes.Count < numPlayers)
			{
				return;
			}

			var order = new List<int>(finishTimes.Keys);
			order.Sort((a, b) => isEarlierBetter ? finishTimes[a].CompareTo(finishTimes[b]) : finishTimes[b].CompareTo(finishTimes[a]));
			playerRankings = new List<int>(new int[numPlayers]);
			for (int i = 1; i < order.Count; i++)
			{
				bool isTied = System.Math.Abs(finishTimes[order[i]] - finishTimes[order[i - 1]]) <= tieSeconds;
				playerRankings[order[i]] = isTied ? playerRankings[order[i - 1]] : i;
			}
			onAllFinished();
		}
	}
}
