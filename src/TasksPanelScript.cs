/// <summary>
/// Lists tasks in a window titled "Tasks", using a slab prefab that is loaded once and cached.
/// Clicking a row removes that task from GameState.Instance.tasks, passing true as the second
/// argument. Hovering a row shows its slab's button and unhovering hides it again. Initialize only
/// forwards the container and title to the base window.
/// </summary>
public class TasksPanelScript : ListWindowBaseScript<TaskBase, TaskSlabScript>
{
	private TaskSlabScript _slabPrefab;

	public TasksPanelScript()
		: base()
	{
	}

	public virtual void Initialize(IContainer<TaskBase> container)
	{
		base.Initialize(container, "Tasks");
	}

	protected override TaskSlabScript SlabPrefab
	{
		get
		{
			if (_slabPrefab == null)
			{
				_slabPrefab = ResourceLoader<TaskSlabScript>.GetLoader(StringConstants.PrefabsDir).
					GetResource("TaskSlabPrefab");
			}

			return _slabPrefab;
		}
	}

    protected override UnityEngine.Events.UnityAction GetOnClick(TaskBase item)
    {
        return delegate
        {
            GameState.Instance.tasks.RemoveTask(item, true);
        };
    }
    protected override UnityEngine.Events.UnityAction GetOnHover(TaskBase item)
    {
        return delegate
        {
            ListComponent.GetSlab(item).Button.gameObject.SetActive(true);
        };
    }
    protected override UnityEngine.Events.UnityAction GetOnUnhover(TaskBase item)
    {
        return delegate
        {
            ListComponent.GetSlab(item).Button.gameObject.SetActive(false);
        };
    }
}
