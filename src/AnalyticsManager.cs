/*
 * Passes each analytics call on to every registered backend through a lazily created shared
 * instance; GoogleAnalytics is the only backend added here. Every Log method calls Initialize
 * first, so callers need no separate setup step.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsManager
{
	public static readonly string EventNewGame = "New Game";

	public bool Initialized { get; private set; }

	private static AnalyticsManager _instance;
	/// <summary>
	/// Created on first access; the public constructor can still make separate instances.
	/// </summary>
	public static AnalyticsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AnalyticsManager();
			}
			return _instance;
		}
	}

	private List<AbstractAnalytics> analytics = new List<AbstractAnalytics>();

	public AnalyticsManager()
	{
		Initialized = false;
	}

	public void Initialize()
	{
		// Runs once, because the flag is set before the serial check. With the dev serial the
		// backend list stays empty, and every later Log call does nothing.
		if (Initialized)
		{
			return;
		}
		Initialized = true;

		if (ConfigUtils.Serial == "dev")
		{
			return;
		}

		// Availability is checked only on this first run; a backend that becomes available later
		// is never added.
		if (GoogleAnalytics.IsAvailable)
		{
			analytics.Add(new GoogleAnalytics());
		}
	}

	public void LogScreen(string screenName)
	{
		Initialize();

		foreach (var a in analytics) 
		{
			a.LogScreen(screenName);
		}
	}

	public void LogNewGame()
	{
		Initialize();

		foreach (var a in analytics) 
		{
			a.LogNewGame();
		}
	}
	
	public void LogTutorialStep(string title)
	{
		Initialize();
		
		foreach (var a in analytics) 
		{
			a.LogTutorialStep(title);
		}
	}

	public void LogMissionEvent(string missionName, string eventName)
	{
		Initialize();

		foreach (var a in analytics) 
		{
			a.LogMissionEvent(missionName, eventName);
		}
	}

	public void LogGameLost(float gameTime)
	{
		Initialize();
		
		foreach (var a in analytics) 
		{
			a.LogGameLost(gameTime);
		}
	}

	public void LogSetTaskPriority(string taskName)
	{
		Initialize();

		foreach (var a in analytics) 
		{
			a.LogSetTaskPriority(taskName);
		}
	}

	public void LogDayComplete(int dayNumber)
	{
		Initialize();

		foreach (var a in analytics) 
		{
			a.LogDayComplete(dayNumber);
		}
	}

	public void LogSkillGained(string skill, int skillLevel)
	{
		Initialize();

		foreach (var a in analytics) 
		{
			a.LogSkillGained(skill, skillLevel);
		}
	}

	public void LogResearchedTech(string tech)
	{
		Initialize();
		
		foreach (var a in analytics) 
		{
			a.LogResearchedTech(tech);
		}
	}

	public void LogBuildingBuilt(string building)
	{
		Initialize();
		
		foreach (var a in analytics) 
		{
			a.LogBuildingBuilt(building);
		}
	}

	public void LogCraftedItem(CraftingType blueprint)
	{
		Initialize();
		
		foreach (var a in analytics) 
		{
			a.LogCraftedItem(blueprint);
		}
	}
}
