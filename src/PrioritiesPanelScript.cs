/*
 * Lists survivors with their priorities and lets the user sort them by a chosen skill. Before any
 * skill is chosen, the only key is SelectedSurvivorSort. Choosing a skill in the sort widget
 * installs two keys, the skill key first and the selection key second. The selection key puts the
 * single selected survivor ahead of the others, which are ordered by Uid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Displays the survivors' priorities, sortable by skill.
/// </summary>
public class PrioritiesPanelScript : ListWindowBaseScript<Survivor, SurvivorPrioritiesSlabScript>
{
    [SerializeField]
    private SkillSortListScript sort;

    public void Initialize(IContainer<Survivor> survivors)
    {
        base.Initialize(survivors, "Priorities");
        // The widget offers every skill type, and it calls Sort when the user picks one.
        sort.Initialize(SkillType.ItemTypes.Select(x => EntityTypeGetter<SkillType>.GetEntityType(x)), null, true, Sort);
        ListComponent.Sort = SelectedSurvivorSort;
    }

    private SurvivorPrioritiesSlabScript _slabPrefab;

    protected override SurvivorPrioritiesSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<SurvivorPrioritiesSlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("SurvivorPrioritiesSlabPrefab", false);
            }
            return _slabPrefab;
        }
    }

    private void Sort(SkillType skill, bool ascending)
    {
        ListComponent.Sorts = new List<Func<Survivor, double>>
        {
            SortMethod, SelectedSurvivorSort
        };
        RefreshDisplay();
    }

    private double SortMethod(Survivor survivor)
    {
        var skill = survivor.Skillset.GetSkillLevel(sort.ActiveSort.Id, false);
        // Descending order is made by inverting the level, so a smaller key means a higher skill.
        // For example, with maxLevel 10, skill 9 gives 1 and skill 7 gives 3.
        return sort.ActiveSortAscending ? skill : SurvivorSkill.maxLevel - skill;
    }

    private double SelectedSurvivorSort(Survivor survivor)
    {
        var selectedCombatants = GameManager.Instance.SelectionManager.SelectedCombatants;

        // This returns -1 only when exactly one combatant is selected and it is this survivor, so
        // that survivor comes before any survivor whose Uid is zero or more.
        if (selectedCombatants.Count == 1 && selectedCombatants[0] == survivor)
            return -1;
        return survivor.Uid;
    }
}
