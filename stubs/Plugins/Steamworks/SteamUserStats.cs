// Stands in for Steamworks.NET's SteamUserStats: the in-memory Steam client's achievements for this run (each one
// stored is one log line). Like Steam, it accepts achievement changes only once the current stats have been
// received, and answers requests with callbacks (see SteamAPI.RunCallbacks).
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static readonly HashSet<string> achieved = new HashSet<string>();
		/// <summary>Achievements set since the last StoreStats, in the order they were set.</summary>
		private static readonly List<string> unstored = new List<string>();
		private static bool statsReceived;

		private static ulong GameID { get { return (ulong)new CGameID(SteamUtils.GetAppID()); } }

		/// <summary>Asks for the user's stats and achievements; a UserStatsReceived_t answers on a later frame.</summary>
		public static bool RequestCurrentStats()
		{
			SteamAPI.Queue(new UserStatsReceived_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK }, () => statsReceived = true);
			return true;
		}

		/// <summary>Unlocks an achievement locally; StoreStats sends it. False before the current stats are received.</summary>
		public static bool SetAchievement(string pchName)
		{
			if (!statsReceived || string.IsNullOrEmpty(pchName))
			{
				return false;
			}
			if (achieved.Add(pchName))
			{
				unstored.Add(pchName);
			}
			return true;
		}

		/// <summary>Whether the achievement is unlocked, in <paramref name="pbAchieved"/>. False before the current stats are received.</summary>
		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			pbAchieved = achieved.Contains(pchName);
			return statsReceived;
		}

		/// <summary>
		/// Sends the changes: a UserAchievementStored_t (and a log line) for each newly unlocked achievement, then a
		/// UserStatsStored_t, on a later frame. False before the current stats are received.
		/// </summary>
		public static bool StoreStats()
		{
			if (!statsReceived)
			{
				return false;
			}
			foreach (string name in unstored)
			{
				UnityEngine.Debug.Log("Steam achievement stored: " + name);
				SteamAPI.Queue(new UserAchievementStored_t { m_nGameID = GameID, m_rgchAchievementName = name, m_nCurProgress = 0, m_nMaxProgress = 0 });
			}
			unstored.Clear();
			SteamAPI.Queue(new UserStatsStored_t { m_nGameID = GameID, m_eResult = EResult.k_EResultOK });
			return true;
		}

		/// <summary>Clears the stats, and the achievements too when asked. False before the current stats are received.</summary>
		public static bool ResetAllStats(bool bAchievementsToo)
		{
			if (!statsReceived)
			{
				return false;
			}
			if (bAchievementsToo)
			{
				achieved.Clear();
				unstored.Clear();
			}
			return true;
		}
	}
}
