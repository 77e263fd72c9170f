/*
 * Lets the player pick survivors for a mission and checks the pick against a chain of rules. On
 * confirm it pays the travel food and hands the selection to a callback. Clicking a slab toggles
 * that survivor in the selection, refreshes the list and reruns the checks; the checks also rerun
 * on inventory changes while the panel is enabled. The done button is shown only while the error
 * text is empty. The food cost per survivor scales with distance through configured thresholds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Panel displaying survivors in a mission to select from
/// </summary>
public class MissionLaunchPanelScript : ListWindowBaseScript<Survivor, MissionLaunchSlabScript>
{
	[SerializeField]
	private Button doneButton;
	[SerializeField]
	private Text errorText;
	[SerializeField]
	private InventoryAutoListScript foodCostsList;

	private MissionLaunchSlabScript _slabPrefab;
	private Func<Survivor, bool> filter;
	private List<Survivor> selectedSurvivors = new List<Survivor>();
	private float distance;
	private Action<List<Survivor>> doneAction;

	/// <summary>
	/// The configured base limit plus the effect manager's value for the same kind of key, rounded
	/// to an int and read fresh on each access.
	/// </summary>
	private static int MaxSurvivorsInMission
	{
		get
		{
			return int.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.MaxSurvivorsInMissionPath)) + Mathf.RoundToInt(GameState.Instance.effectManager.GetAbsoluteValue(ConfigConstants.MaxSurvivorsInMission));
		}
	}

	protected override MissionLaunchSlabScript SlabPrefab
	{
		get
		{
			if (_slabPrefab == null)
			{
				_slabPrefab = ResourceLoader<MissionLaunchSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("MissionLaunchSlabPrefab", false);
			}
			return _slabPrefab;
		}
	}

	/// <summary>
	/// Parsed from config on every access. The keys are distance thresholds stored as strings, and
	/// the values are the cost per unit of distance.
	/// </summary>
	private static Dictionary<string, float> FoodCostDivisors
	{
		get
		{
			return ConfigUtils.ParseDictionary<float>(ConfigUtils.GeneralConfig.GetConfig(ConfigConstants.TravelFoodCost), ConfigConstants.TravelFoodCostDivisors);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		CheckErrors();
		GameState.Instance.inventory.onChanged += CheckErrors;
		GameState.Instance.inventory.onRefreshed += CheckErrors;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameState.Instance.inventory.onChanged -= CheckErrors;
		GameState.Instance.inventory.onRefreshed -= CheckErrors;
	}

	public virtual void Initialize(IContainer<Survivor> survivors, float distance, Action<List<Survivor>> done, Func<Survivor, bool> filter, string title)
	{
		this.doneAction = done;
		this.filter = filter;
		this.distance = distance;

		Initialize(survivors, title);
		// The selection is reset after the base Initialize, so a reopened panel starts with nobody
		// chosen.
		selectedSurvivors = new List<Survivor>();

		// SkillSort and DpsSort turn a higher combat level or damage output into a smaller key;
		// the third key orders by Uid.
		ListComponent.Sorts = new List<Func<Survivor, double>>{ SkillSort, DpsSort, (x => (double)x.Uid) };

		doneButton.onClick.RemoveAllListeners();
		doneButton.onClick.AddListener(() => DoneClicked());
		doneButton.gameObject.SetActive(false);

		foodCostsList.getProperties = item => new object[] { false };

		CheckErrors();
	}

	protected override UnityAction GetOnClick(Survivor item)
	{
		return () =>
		{
			if (selectedSurvivors.Contains(item))
			{
				selectedSurvivors.Remove(item);
			}
			else
			{
				selectedSurvivors.Add(item);
			}

			ListComponent.ContainerChanged();
			CheckErrors();
		};
	}

	protected override bool ShouldShow(Survivor item)
	{
		return filter(item);
	}

	protected override object[] GetProperties(Survivor item)
	{
		return new object[] { selectedSurvivors.Contains(item), new Action(GameManager.Instance.PanelManager.ReopenMissionLaunch), true };
	}

	private void CheckErrors()
	{
		SetErrorText();
		doneButton.gameObject.SetActive(string.IsNullOrEmpty(errorText.text));
	}

	/// <summary>
	/// Rules are tried in order and the first failure sets the message: none selected, over the
	/// limit, as many as the base region holds, a survivor without a weapon, then not enough
	/// nutrition. For example, with 3 survivors at base, picking all 3 fails even under a higher
	/// limit. The food cost list is shown only when every rule passes.
	/// </summary>
	private void SetErrorText()
	{
		foodCostsList.gameObject.SetActive(false);

		if (selectedSurvivors.Count == 0)
		{
			errorText.text = TextConstants.NoSurvivorsSelected;
		}
		else if (selectedSurvivors.Count > MaxSurvivorsInMission)
		{
			errorText.text = string.Format(TextConstants.TooManySurvivorsSelected, MaxSurvivorsInMission);
		}
		else if (selectedSurvivors.Count >= GameState.Instance.regions.BaseRegion.survivors.Count)
		{
			errorText.text = TextConstants.AllSurvivorsSelected;
		}
		else if (selectedSurvivors.Exists(s => s.Weapon == null))
		{
			errorText.text = TextConstants.SurvivorWithoutWeaponSelected;
		}
		else if (!HasEnoughFood())
		{
			errorText.text = TextConstants.NotEnoughFoodForTravel;
		}
		else
		{
			foodCostsList.gameObject.SetActive(true);
			foodCostsList.Initialize(GameState.Instance.inventory.GetItemsWithProperty(ConfigConstants.PropertyNutrition, GetFoodCosts(), true));
			foodCostsList.RefreshDisplay();
			errorText.text = string.Empty;
		}
	}

	private bool HasEnoughFood()
	{
		float foodCosts = GetFoodCosts();
		return GameState.Instance.inventory.SumProperty(ConfigConstants.PropertyNutrition) >= foodCosts;
	}

	private float GetFoodCosts()
	{
		return selectedSurvivors.Count * GetFoodCostPerParticipant();
	}

	/// <summary>
	/// Thresholds are sorted and walked from the largest down, and the first key not above the
	/// distance wins. With keys 0 and 10 mapping to 0.5 and 0.2, distance 12 costs 12 * 0.2 = 2.4
	/// and distance 5 costs 2.5. A distance below every key costs 0, and two keys that parse to the
	/// same number make Add throw.
	/// </summary>
	private float GetFoodCostPerParticipant()
	{
		SortedDictionary<long, float> sortedDictionary = new SortedDictionary<long, float>();
		foreach (KeyValuePair<string, float> pair in FoodCostDivisors)
		{
			sortedDictionary.Add(long.Parse(pair.Key), pair.Value);
		}

		foreach (KeyValuePair<long, float> pair in sortedDictionary.Reverse())
		{
			if (distance < pair.Key)
			{
				continue;
			}

			return distance * pair.Value;
		}

		return 0;
	}

	private void DoneClicked()
	{
		// If this query returns null, it is repeated with false so that food is still removed
		// before the callback runs.
		Inventory toRemove = GameState.Instance.inventory.GetItemsWithProperty(ConfigConstants.PropertyNutrition, GetFoodCosts(), true);
		if (toRemove == null)
		{
			Debug.LogError("Done clicked but not enough food");
			toRemove = GameState.Instance.inventory.GetItemsWithProperty(ConfigConstants.PropertyNutrition, GetFoodCosts(), false);
		}

		GameState.Instance.inventory.RemoveItems(toRemove, false);

		doneAction(selectedSurvivors);
		Close();
	}

	/// <summary>
	/// The maximum level minus the combat level; with a maximum of 10, level 7 gives 3 and level 2
	/// gives 8.
	/// </summary>
	private double SkillSort(Survivor survivor)
	{
		int skillValue = survivor.Skillset.GetSkillLevel("combat", false);
		return SurvivorSkill.maxLevel - skillValue;
	}

	private double DpsSort(Survivor survivor)
	{
		// For example, 20 damage at attack speed 1.5 gives 100000 - 30 = 99970.
		return 100000d - survivor.Damage * survivor.AttackSpeed;
	}
}
