/*
 * Sends game analytics as Google Analytics V3 hits through the shared GoogleAnalyticsV3 instance,
 * tagging each hit with the configured serial as custom dimension 1. Screen views go straight to
 * LogScreen. Every other method maps its game data onto an event's category, action, label and
 * numeric value through LogEvent.
 */
using System;
using UnityEngine;

public class GoogleAnalytics : AbstractAnalytics
{
	/// <summary>
	/// AnalyticsManager checks this before creating this backend, since every method here goes
	/// through GoogleAnalyticsV3.instance.
	/// </summary>
	public static bool IsAvailable
	{
		get 
		{
			return GoogleAnalyticsV3.instance != null;
		}
	}
	
	static int DIMENSION_SERIAL = 1;
	
	static string EventCategoryMilestone = "Milestone";
	static string EventCategoryNewGame = "New Game";
	static string EventCategoryGameLost = "Game Lost";
	static string EventCategoryEvent = "Event";
	
	public GoogleAnalytics() { }
	
	public override void LogScreen(string screenName)
	{
		GoogleAnalyticsV3.instance.LogScreen(new AppViewHitBuilder().SetScreenName(screenName).
		                                   		 SetCustomDimension(DIMENSION_SERIAL, ConfigUtils.Serial));
	}
	
	public override void LogNewGame()
	{
		// Sends one event per difficulty setting, with the setting name as the action and its
		// chosen level as the label.
		foreach (GameDifficulty.DifficultySetting setting in Enum.GetValues(typeof(GameDifficulty.DifficultySetting)))
		{
			string level = GameState.Instance.difficulty.GetDifficultyLevel(setting);
			
			LogEvent(EventCategoryNewGame, setting.ToString(), level, 1);
		}
	}
	
	public override void LogTutorialStep(string title)
	{
		// The event value is the current game time in whole-number form, showing when in play each
		// step was reached.
		LogEvent(EventCategoryMilestone, "Tutorial Step", title, Convert.ToInt64(GameManager.Instance.TimeManager.GameTime));
	}

	public override void LogMissionEvent(string missionName, string eventName)
	{
		// The label repeats the mission name before the event name, so mission Rescue with event
		// Started gives the label "Rescue Started".
		LogEvent(EventCategoryEvent, missionName, string.Format("{0} {1}", missionName, eventName), 1);
	}
	
	public override void LogGameLost(float gameTime)
	{
		foreach (GameDifficulty.DifficultySetting setting in Enum.GetValues(typeof(GameDifficulty.DifficultySetting)))
		{
			string level = GameState.Instance.difficulty.GetDifficultyLevel(setting);
			
			LogEvent(EventCategoryGameLost, setting.ToString(), level, 1);
		}
	}
	
	public override void LogSetTaskPriority(string taskName)
	{
		LogEvent(EventCategoryEvent, "Set Task Priority", taskName, 1);
	}

	public override void LogDayComplete(int dayNumber)
	{
		// Day 4 becomes the label "Day 4", with a value of 1.
		LogEvent(EventCategoryMilestone, "Game Day Complete", string.Format("Day {0}", dayNumber), 1);
	}
	
	public override void LogSkillGained(string skill, int level)
	{
		// The level goes in the event value, not the label.
		LogEvent(EventCategoryEvent, "Skill Gained", skill, level);
	}
	
	public override void LogResearchedTech(string tech)
	{
		LogEvent(EventCategoryEvent, "Researched", tech, Convert.ToInt64(GameManager.Instance.TimeManager.GameTime));
	}
	
	public override void LogBuildingBuilt(string building)
	{
		LogEvent(EventCategoryEvent, "Built", building, Convert.ToInt64(GameManager.Instance.TimeManager.GameTime));
	}

	public override void LogCraftedItem(CraftingType blueprint)
	{
		LogEvent(EventCategoryEvent, "Craft", blueprint.Id, Convert.ToInt64(GameManager.Instance.TimeManager.GameTime));
	}

	/// <summary>
	/// Category, action and label are strings and the value is a long, matching the fields an event
	/// hit carries; the serial dimension is added to every event.
	/// </summary>
	private void LogEvent(string category, string action, string label, long value)
	{
		GoogleAnalyticsV3.instance.LogEvent(new EventHitBuilder().SetEventCategory(category).
		                                           				 SetEventAction(action).
		                                                     	 SetEventLabel(label).
		                                                     	 SetEventValue(value).
		                                             			 SetCustomDimension(DIMENSION_SERIAL, ConfigUtils.Serial));
	}
}
