#define USE_STEAM_WORKS
using UnityEngine;

#if USE_STEAM_WORKS
using Steamworks;
#endif

public class SteamAchievements
{
	#if USE_STEAM_WORKS
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;

	private CGameID gameID;
	#endif

	public SteamAchievements()
	{
		#if USE_STEAM_WORKS
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

		if (SteamManager.Initialized)
		{
			gameID = new CGameID(SteamUtils.GetAppID());
			Debug.Log("Steam Initialized");

			SteamUserStats.RequestCurrentStats();
		}
		#endif
	}
	
	public void SetAchievement(string achievementId)
	{
		#if USE_STEAM_WORKS
		if (SteamManager.Initialized)
		{
			SteamUserStats.SetAchievement(achievementId);
			SteamUserStats.StoreStats();
		}
		else
		{
		}
		#endif
	}

	#if USE_STEAM_WORKS
	private void OnUserStatsReceived(UserStatsReceived_t callback)
	{
		if ((ulong)gameID != callback.m_nGameID) return;
		if (callback.m_eResult != EResult.k_EResultOK)
		{
			Debug.LogWarning("RequestStats - failed, " + callback.m_eResult);
		    return;
		}
	}

    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
		if ((ulong)gameID != pCallback.m_nGameID)
		    return;

		if (pCallback.m_eResult == EResult.k_EResultOK)
		{
		}
		else if (pCallback.m_eResult == EResult.k_EResultInvalidParam)
		{
			Debug.LogWarning("StoreStats - some failed to validate");
		}
		else
		{
			Debug.LogWarning("StoreStats - failed, " + pCallback.m_eResult);
		}
    }

	private void OnAchievementStored(UserAchievementStored_t callback)
	{
		if ((ulong)gameID != callback.m_nGameID) return;
		if (callback.m_nMaxProgress == 0) return;

		Debug.LogWarning("Achievement '" + callback.m_rgchAchievementName + "' progress callback, (" + callback.m_nCurProgress + "," + callback.m_nMaxProgress + ")");
	}
	#endif
}
