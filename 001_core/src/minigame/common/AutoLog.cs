using System.Collections.Generic;
using System.Text;
using core;

namespace minigame.common
{
	/// <summary>
	/// A minigame's result log: the players' finish times, in the order they came, written to the game's log by Output.
	/// </summary>
	public class AutoLog
	{
		private readonly string gameName;
		private readonly List<string> finishes = new List<string>();

		public AutoLog(string gameName)
		{
			this.gameName = gameName;
		}

		public void ReportPlayerFinish(int playerIndex, float time)
		{
			finishes.Add(string.Format("player {0} finished at {1:0.00}s", playerIndex, time));
		}

		public void Output()
		{
			var output = new StringBuilder(gameName).Append(" results:");
			foreach (var finish in finishes)
			{
				output.Append("\n  ").Append(finish);
			}
			Logger.Log(output.ToString());
		}
	}
}
