using System;
using UnityEngine;

// The scripted scenario the game is played in ("MainScenario", held by the EventOrchestrator). It gives the player the
// current mission: a short description kept in the current mission panel, and a popup with the full text that the
// panel's help button and the toolbar's Mission button open. The texts come from the Texts file under
// scenario.<id lower-case>.description, .title and .text.
[Serializable]
public class Scenario
{
	private string id;

	// Whether the current mission panel of the loaded scene has been given the mission. Not saved: a loaded game has a
	// new scene whose panel is set up again.
	[NonSerialized] private bool panelInitialized;

	public Scenario(string id)
	{
		this.id = id;
	}

	private string TextKey
	{
		get { return "scenario." + id.ToLower(); }
	}

	// One line describing the current mission, shown in the current mission panel.
	public string MissionDescription
	{
		get { return TextUtils.GetText(TextKey + ".description"); }
	}

	public string MissionTitle
	{
		get { return TextUtils.GetText(TextKey + ".title"); }
	}

	public string MissionText
	{
		get { return TextUtils.GetText(TextKey + ".text"); }
	}

	// Shows the current mission in a popup.
	public void ShowMission()
	{
		NotificationCenter.PopNotification(MissionTitle, MissionText, null, false, null);
	}

	// Runs every orchestrator tick: once a scene is up, hands the mission to its current mission panel and opens it.
	public void OrchestrateScenario()
	{
		if (panelInitialized)
		{
			return;
		}

		panelInitialized = true;
		CurrentMissionPanelScript panel = UnityEngine.Object.FindObjectOfType<CurrentMissionPanelScript>();
		if (panel == null)
		{
			Debug.LogWarning("No current mission panel for scenario " + id);
			return;
		}

		panel.Initialize(MissionDescription, MissionTitle, MissionText);
		panel.Open();
	}

	public void OnGameLoaded()
	{
		panelInitialized = false;
	}
}
