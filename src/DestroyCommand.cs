/// <summary>
/// Tile menu command that removes a destructible object or building from the map.
/// </summary>
public class DestroyCommand : ContextCommandBase
{
	private RegionObject obj;

	public DestroyCommand(RegionObject obj)
		: base()
	{
		this.obj = obj;
		Id = "destroy";
		Description = obj.Name;
	}

	public override string Id { get; protected set; }

	public override string DisplayName { get { return "Destroy " + obj.Name; } protected set { } }

	public override string Sprite { get { return "action_destroy"; } protected set { } }

	public override bool IsAvailable(ISelectable selectedEntity)
	{
		return !obj.IsDestoyed && obj.Task == null;
	}

	public override string GetUnavailableReason(ISelectable selectedEntity)
	{
		return IsAvailable(selectedEntity) ? null : "Object is busy";
	}

	public override void ContextCommandSelected(ISelectable selectedEntity)
	{
		// Whoever uses the object (sleeping in a bed, crafting at a station) has to find another.
		TaskBase user = obj.AssignedTask;
		if (user != null && user.AssignedTo != null)
		{
			TaskManager.UnassignTask(user, user.AssignedTo);
		}
		obj.DestroyObject();
		// The map changed, so survivors' paths and tasks are worked out again.
		GameManager.Instance.TasksChanged();
	}
}
