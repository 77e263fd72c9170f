/*
 * Lists one survivor's task groups in priority order as a slab inside another list, with a header
 * slab for the survivor. Initialize wraps each id from AllTaskGroupIdsByPriority in a
 * SurvivorTaskGroup and hands the resulting container to the base list. Dragging a row sets that
 * group's priority. Clicking a row enables or disables the group, and hovering shows the row's
 * button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class SurvivorPrioritiesSlabScript : AutoListComponentScript<SurvivorTaskGroup, TaskPrioritySlabScript>,
	ISlab
{
	[SerializeField]
	private SurvivorSlabScript survivorSlab;

	private TaskPrioritySlabScript _slabPrefab;

	private MyContainer<SurvivorTaskGroup> container;
	private Survivor survivor;

	public SurvivorPrioritiesSlabScript()
		: base()
	{
	}

	public override TaskPrioritySlabScript SlabPrefab
	{
		get
		{
			if (_slabPrefab == null)
			{
				_slabPrefab = ResourceLoader<TaskPrioritySlabScript>.GetLoader(StringConstants.PrefabsDir).
				     GetResource("TaskPrioritySlabPrefab");
			}

			return _slabPrefab;
		}
	}

	public bool Enabled
	{
		get;
		set;
	}

	public void Refresh()
	{
		RefreshDisplay();
	}

	public void Initialize(object obj, UnityActions actions, object[] properties)
	{
		// Only a Survivor can be shown; any other object logs an error and the slab stays
		// uninitialized.
		if (!(obj is Survivor))
		{
			Debug.LogError("obj is not Survivor but " + obj.GetType());
			return;
		}

		Initialize(obj as Survivor);
	}

	public virtual void Initialize(Survivor survivor)
	{
		this.survivor = survivor;

		// A new container is built on each call, so the order always follows the survivor's
		// current priorities.
		container = new MyContainer<SurvivorTaskGroup>(survivor.AllTaskGroupIdsByPriority.Cast<string>().Select((string groupId) => new SurvivorTaskGroup(survivor, new ActionGroupTask(groupId))));
		base.Initialize(container);

		List<ICombatant> selectedCombatants = GameManager.Instance.SelectionManager.SelectedCombatants;

		// The header gets false plus whether this survivor is the one and only selected combatant.
		survivorSlab.Initialize(survivor, properties: new object[] { false, selectedCombatants.Count == 1 && selectedCombatants[0] == survivor });
		RefreshDisplay();
	}

    protected override bool AreChildrenReorderable()
    {
        return true;
    }

    protected override void ItemReordered(SurvivorTaskGroup item, int newIndex)
    {
        base.ItemReordered(item, newIndex);

        Debug.Log("New Index: " + newIndex);

        // The zero-based index is shifted by one, so dropping a row at the top gives it priority
        // 1.
        survivor.SetTaskPriority(item.taskGroup.Type.Id, newIndex + 1);
    }

    protected override UnityAction GetOnClick(SurvivorTaskGroup item)
    {
        return delegate
        {
            // The click enables or disables the group, flips the row's active look and plays that
            // item's click sound.
            survivor.ToggleEnableTask(item.taskGroup.Type.Id);
            GetSlab(item).ToggleActive();
            GameManager.Instance.SoundManager.PlayInteractionClip(GetClickSound(item));
        };
    }

    protected override UnityAction GetOnHover(SurvivorTaskGroup item)
    {
        return delegate
        {
            GetSlab(item).Button.gameObject.SetActive(true);
        };
    }
    protected override UnityAction GetOnUnhover(SurvivorTaskGroup item)
    {
        return delegate
        {
            GetSlab(item).Button.gameObject.SetActive(false);
        };
    }

    protected override bool ShouldShow(SurvivorTaskGroup item)
    {
        // The "needs" group stays in the container but never gets a row.
        return item.Id != "needs";
    }
}
