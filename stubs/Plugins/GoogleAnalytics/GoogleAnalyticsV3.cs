// Stands in for the Google Analytics V3 plug-in's GoogleAnalyticsV3 component: while it is in the scene it is the
// tracker (instance). Each hit is written as one log line; nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	/// <summary>The tracker, set by the first GoogleAnalyticsV3 to wake; null until one is in the scene.</summary>
	public static GoogleAnalyticsV3 instance;

	private void Awake()
	{
		if (instance != null)
		{
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void LogScreen(AppViewHitBuilder builder)
	{
		Debug.Log(string.Format("Google Analytics screen view: screen '{0}'{1}", builder.screenName, builder.CustomDimensionsText()));
	}

	public void LogEvent(EventHitBuilder builder)
	{
		Debug.Log(string.Format("Google Analytics event: category '{0}', action '{1}', label '{2}', value {3}{4}",
			builder.eventCategory, builder.eventAction, builder.eventLabel, builder.eventValue, builder.CustomDimensionsText()));
	}
}
