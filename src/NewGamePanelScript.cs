/*
 * Sets up the new-game window: three preset difficulty toggles, a custom toggle that opens an
 * editor on the current difficulty, a seed field and a tutorials toggle. The start button passes
 * the current difficulty, the seed text and the tutorial flag to the given callback. Normal is
 * selected by default. The seed comes from config unless it is empty or "0", in which case a
 * time-based seed is generated.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel displaying difficulty selection before starting a new game
/// </summary>
public class NewGamePanelScript : WindowPanelBaseScript
{
	[SerializeField]
	private NewGameDifficultyScript normalDifficulty;
	[SerializeField]
	private NewGameDifficultyScript easyDifficulty;
	[SerializeField]
	private NewGameDifficultyScript casualDifficulty;
	[SerializeField]
	private NewGameDifficultyScript customDifficultyButton;
	[SerializeField]
	private CustomDifficultyPanelScript customDifficultyPanel;
	[SerializeField]
	private Button startButton;
	[SerializeField]
	private InputField seed;
	[SerializeField]
	private Button randomize;
	[SerializeField]
	private Toggle enableTutorials;

	private GameDifficulty difficulty;

	public void Initialize(Action<GameDifficulty, string, bool> startCallback)
	{
		Initialize("Select Difficulty");

		// Each callback acts only when its toggle turns on; a toggle turning off leaves the
		// difficulty as it was.
		normalDifficulty.onValueChanged = val => { if (val) DifficultySelected(ConfigConstants.DifficultyNormal); };
		easyDifficulty.onValueChanged = val => { if (val) DifficultySelected(ConfigConstants.DifficultyEasy); };
		casualDifficulty.onValueChanged = val => { if (val) DifficultySelected(ConfigConstants.DifficultyCasual); };
		customDifficultyButton.onValueChanged = val => { if (val) CustomizeDifficulty(); };

		// Setting isOn to a value it already holds raises no change event, so the explicit
		// DifficultySelected call below makes sure normal is set either way.
		normalDifficulty.Selected = true;
		easyDifficulty.Selected = false;
		casualDifficulty.Selected = false;
		customDifficultyButton.Selected = false;

		DifficultySelected(ConfigConstants.DifficultyNormal);

		startButton.onClick.RemoveAllListeners();
		startButton.onClick.AddListener(() =>
		{
			startCallback(difficulty, seed.text, enableTutorials.isOn);
		});

		seed.text = ConfigUtils.GeneralConfig.GetValue("config.seed");

		if (string.IsNullOrEmpty(seed.text) || seed.text == "0")
		{
			RandomizeSeed();
		}

		randomize.onClick.RemoveAllListeners();
		randomize.onClick.AddListener(() => RandomizeSeed());
	}

	private void DifficultySelected(string difficulty)
	{
		this.difficulty = new GameDifficulty(difficulty);
	}

	private void RandomizeSeed()
	{
		// Ticks modulo int.MaxValue always fits an int; for example, 2147483650 ticks give 3.
		seed.text = Convert.ToInt32(DateTime.Now.Ticks % int.MaxValue).ToString();
	}

	private void CustomizeDifficulty() 
	{
		// The editor receives the current difficulty object, which is whichever preset was last
		// chosen.
		customDifficultyPanel.Initialize(difficulty);
		customDifficultyPanel.Open();
	}
}
