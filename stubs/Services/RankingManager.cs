// Leaderboard service stand-in (not the phone's game service): a local player signs in, and each
// board keeps the best (lowest) time per stage and level. Showing a board prints it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayRecord
{
	public class RankingManager : MonoBehaviour
	{
		bool connected;
		readonly Dictionary<string, int> best = new Dictionary<string, int>();

		public bool IsConnected() { return connected; }
		public void SignIn(string id, Action<bool> onDone)
		{
			connected = true;
			onDone(true);
		}
		public void SubmitScore(int ms, int stage, int level, Action<bool> onDone)
		{
			string board = stage + "-" + level;
			int old;
			if (ms > 0 && (!best.TryGetValue(board, out old) || ms < old)) best[board] = ms;
			onDone(true);
		}
		public void ShowLeaderboard(int stage, int level, int scope = 0)
		{
			int ms;
			string time = best.TryGetValue(stage + "-" + level, out ms) ? string.Format("{0}:{1:00}.{2:000}", ms / 60000, ms / 1000 % 60, ms % 1000) : "no time yet";
			Console.WriteLine("[leaderboard] stage " + stage + " level " + level + ": 1. local player " + time);
		}
	}
}
