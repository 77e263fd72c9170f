// Stands in for Steamworks.NET's id types and callback structs (AppId_t, CGameID, EResult, UserStatsReceived_t,
// UserStatsStored_t, UserAchievementStored_t), as the in-memory Steam client fills them.
namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;

		public AppId_t(uint value)
		{
			m_AppId = value;
		}
	}

	/// <summary>A game id; for a plain Steam app it is the app id.</summary>
	public struct CGameID
	{
		public ulong m_GameID;

		public CGameID(AppId_t nAppID)
		{
			m_GameID = nAppID.m_AppId;
		}

		public static explicit operator ulong(CGameID that)
		{
			return that.m_GameID;
		}
	}

	public enum EResult
	{
		k_EResultOK = 1,
		k_EResultInvalidParam = 8
	}

	/// <summary>The answer to SteamUserStats.RequestCurrentStats.</summary>
	public struct UserStatsReceived_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	/// <summary>The answer to SteamUserStats.StoreStats.</summary>
	public struct UserStatsStored_t
	{
		public ulong m_nGameID;
		public EResult m_eResult;
	}

	/// <summary>Sent by SteamUserStats.StoreStats for each achievement unlocked since the last store.</summary>
	public struct UserAchievementStored_t
	{
		public ulong m_nGameID;
		public string m_rgchAchievementName;
		/// <summary>Progress so far; 0 with m_nMaxProgress 0 means the achievement was unlocked.</summary>
		public uint m_nCurProgress;
		public uint m_nMaxProgress;
	}
}
