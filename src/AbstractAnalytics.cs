/// <summary>
/// Abstract sink for gameplay analytics in which each method reports one kind of event, from screen
/// views and new games to crafting, and a concrete subclass decides where the events go.
/// </summary>
public abstract class AbstractAnalytics
{
	public abstract void LogScreen(string screenName);
	public abstract void LogNewGame();
	public abstract void LogTutorialStep(string title);
	public abstract void LogMissionEvent(string missionName, string eventName);
	public abstract void LogGameLost(float gameTime);
	public abstract void LogSetTaskPriority(string taskName);
	public abstract void LogDayComplete(int dayNumber);
	public abstract void LogSkillGained(string skill, int level);
    public abstract void LogResearchedTech(string tech);
    public abstract void LogBuildingBuilt(string building);
	public abstract void LogCraftedItem(CraftingType blueprint);
}
