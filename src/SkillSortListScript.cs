using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of skill buttons that sorts a list by skill. Clicking a skill sorts by it; clicking the
/// active skill again reverses the order.
/// </summary>
public class SkillSortListScript : MonoBehaviour
{
    [SerializeField]
    private Button skillButtonPrefab;

    [SerializeField]
    private Transform buttonParent;

    private bool defaultAscending;
    private Action<SkillType, bool> onSort;

    /// <summary>
    /// Null until a skill has been chosen.
    /// </summary>
    public SkillType ActiveSort { get; private set; }

    public bool ActiveSortAscending { get; private set; }

    /// <summary>
    /// activeSort (may be null) is the skill sorted by at first; a newly chosen skill starts in the
    /// ascending order given here. onSort is called on each click, not for the initial state.
    /// </summary>
    public void Initialize(IEnumerable<SkillType> skills, SkillType activeSort, bool ascending, Action<SkillType, bool> onSort)
    {
        ActiveSort = activeSort;
        ActiveSortAscending = ascending;
        defaultAscending = ascending;
        this.onSort = onSort;

        Utils.RemoveAllChildren(buttonParent);
        foreach (SkillType skill in skills)
        {
            var skillCopy = skill;
            Button button = Utils.AddSlab(buttonParent, skillButtonPrefab);
            button.GetComponentInChildren<Text>().text = skill.Name;
            button.SetOnClick(() => SkillClicked(skillCopy));
        }
    }

    private void SkillClicked(SkillType skill)
    {
        if (skill == ActiveSort)
        {
            ActiveSortAscending = !ActiveSortAscending;
        }
        else
        {
            ActiveSort = skill;
            ActiveSortAscending = defaultAscending;
        }
        onSort(ActiveSort, ActiveSortAscending);
    }
}
