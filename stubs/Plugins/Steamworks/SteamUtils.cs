// Stands in for Steamworks.NET's SteamUtils: facts about the running app from the in-memory Steam client.
namespace Steamworks
{
	public static class SteamUtils
	{
		/// <summary>The app id the in-memory client reports: Steam's public test app, since no real app is running.</summary>
		public static AppId_t GetAppID()
		{
			return new AppId_t(480);
		}
	}
}
