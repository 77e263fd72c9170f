/*
 * A priorities window for one survivor, titled with that survivor's name. Rows can be dragged to
 * change task-group priority, and clicking a row enables or disables the group. While the window
 * is enabled it listens for combatant selection and switches to any other survivor that gets
 * selected. firstAdjustment makes the first reorder or toggle after each enable send one analytics
 * event.
 */
using System;
using System.Linq;

public class TaskPriorityPanelScript : ListWindowBaseScript<SurvivorTaskGroup, TaskPrioritySlabScript>
{
    private TaskPrioritySlabScript _slabPrefab;

    private MyContainer<SurvivorTaskGroup> container;
    private Survivor survivor;
    /// <summary>
    /// Set back to true in OnEnable; the first change after that logs analytics and clears it.
    /// </summary>
    private bool firstAdjustment = true;

    public TaskPriorityPanelScript()
        : base()
    {
    }

    public virtual void Initialize(Survivor survivor)
    {
        this.survivor = survivor;
        // Rebuilt from the survivor's current priority order each time, including when selection
        // switches the survivor.
        container = new MyContainer<SurvivorTaskGroup>(survivor.AllTaskGroupIdsByPriority.Cast<string>().Select((string groupId) => new SurvivorTaskGroup(survivor, new ActionGroupTask(groupId))));
        base.Initialize(container, "Priorities - " + survivor.Name);

        RefreshDisplay();
    }

    protected override TaskPrioritySlabScript SlabPrefab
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

    protected override void OnEnable()
    {
        base.OnEnable();
        // The subscription lasts only while the panel is enabled, so a hidden panel ignores
        // selection changes.
        EventDispatch.onCombatantSelection += CombatantSelected;
        firstAdjustment = true;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventDispatch.onCombatantSelection -= CombatantSelected;
    }

    protected override bool AreChildrenReorderable()
    {
        return true;
    }

    protected override void ItemReordered(SurvivorTaskGroup item, int newIndex)
    {
        base.ItemReordered(item, newIndex);
        // The index is passed as is, so the top row gets priority 0.
        survivor.SetTaskPriority(item.taskGroup.Type.Id, newIndex);
        // Example: after opening, a drag logs once; any later drag or click logs nothing until the
        // panel is enabled again.
        if (firstAdjustment)
        {
            AnalyticsManager.Instance.LogSetTaskPriority(item.taskGroup.Id);
        }
        firstAdjustment = false;
    }

    protected override UnityEngine.Events.UnityAction GetOnClick(SurvivorTaskGroup item)
    {
        return delegate
        {
            survivor.ToggleEnableTask(item.taskGroup.Type.Id);
            ListComponent.GetSlab(item).ToggleActive();
            GameManager.Instance.SoundManager.PlayInteractionClip(GetClickSound(item));
            if (firstAdjustment)
            {
                AnalyticsManager.Instance.LogSetTaskPriority(item.taskGroup.Id);
            }
            firstAdjustment = false;
        };
    }

    protected override UnityEngine.Events.UnityAction GetOnHover(SurvivorTaskGroup item)
    {
        return delegate
        {
            ListComponent.GetSlab(item).Button.gameObject.SetActive(true);
        };
    }
    protected override UnityEngine.Events.UnityAction GetOnUnhover(SurvivorTaskGroup item)
    {
        return delegate
        {
            ListComponent.GetSlab(item).Button.gameObject.SetActive(false);
        };
    }

    private void CombatantSelected(ICombatant combatant, bool selected)
    {
        if (!(combatant is Survivor))
        {
            return;
        }

        Survivor combatSurv = combatant as Survivor;

        // Non-survivors, deselections and reselecting the current survivor are ignored.
        if (combatSurv != survivor && selected)
        {
            Initialize(combatSurv);
        }
    }
}
