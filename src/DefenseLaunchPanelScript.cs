using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Lists the survivors that pass a caller-supplied filter so the player can pick defenders, and
/// runs an optional done callback when the done button is pressed. Sorting uses combat skill, then
/// damage per time, then Uid. Each slab receives its selected state and a callback that reopens
/// this panel.
/// </summary>
public class DefenseLaunchPanelScript : ListWindowBaseScript<Survivor, MissionLaunchSlabScript>
{
	[SerializeField]
	private Button doneButton;
	[SerializeField]
	private Text errorText;
	
	private MissionLaunchSlabScript _slabPrefab;
	private Func<Survivor, bool> filter;
	private Action done;
	private List<Survivor> selectedSurvivors = new List<Survivor>();


	/// <summary>
	/// Reports that the panel cannot be closed; DoneClicked calls Close directly instead.
	/// </summary>
	public override bool CanClose => false;


	protected override MissionLaunchSlabScript SlabPrefab
	{
		get
		{
			if (_slabPrefab == null)
			{
				_slabPrefab = ResourceLoader<MissionLaunchSlabScript>.GetLoader(StringConstants.PrefabsDir)
					.GetResource("MissionLaunchSlabPrefab", false);
			}
			return _slabPrefab;
		}
	}


	protected override void OnEnable()
	{
		base.OnEnable();
	}


	public virtual void Initialize(IContainer<Survivor> survivors, Action done, Func<Survivor, bool> filter, string title)
	{
		base.Initialize(survivors, title);
		// Keys are applied in order: combat skill, then damage output, then Uid as a stable last
		// tie-break.
		ListComponent.Sorts = new List<Func<Survivor, double>>() {SkillSort, DpsSort, (x) => x.Uid };
		this.done = done;
		// Old listeners are removed so repeated Initialize calls do not run done more than once.
		doneButton.onClick.RemoveAllListeners();
		doneButton.onClick.AddListener(DoneClicked);
		doneButton.gameObject.SetActive(true);
		this.filter = filter;
		errorText.gameObject.SetActive(false);
	}


	protected void DoneClicked()
	{
		if (done != null)
		{
			done();
		}
		Close();
	}


	protected override bool ShouldShow(Survivor item)
	{
		// The filter is called without a null check, so Initialize must always be given one.
		return filter(item);
	}


	protected override object[] GetProperties(Survivor item)
	{
		// Slab properties: whether the survivor is selected, the action that reopens this panel,
		// and a fixed false flag.
		return new object[] { selectedSurvivors.Contains(item), (Action)GameManager.Instance.PanelManager.ReopenDefenseLaunch, false };
	}


	private double SkillSort(Survivor survivor)
	{
		var combatLevel = survivor.Skillset.GetSkillLevel("combat", false);
		// Inverted so a higher combat level gives a smaller key; if maxLevel were 10, level 7
		// gives 3 and level 2 gives 8.
		return SurvivorSkill.maxLevel - combatLevel;
	}


	private double DpsSort(Survivor survivor)
	{
		// Inverted the same way: damage 20 at attack speed 1.5 gives 100000 - 30 = 99970, below a
		// weaker survivor's key.
		return 100000d - (survivor.Damage * survivor.AttackSpeed);
	}
}
