/// <summary>
/// Tile menu command that cancels the tile's task.
/// </summary>
public class CancelTaskCommand : ContextCommandBase
{
	private TaskBase task;

	public CancelTaskCommand(TaskBase task)
		: base()
	{
		this.task = task;
		Id = "cancel-task";
		Description = task.Label;
	}

	public override string Id { get; protected set; }

	public override string DisplayName { get { return "Cancel " + task.Label; } protected set { } }

	public override string Sprite { get { return "action_cancel"; } protected set { } }

	public override bool IsAvailable(ISelectable selectedEntity)
	{
		// The command stays offered only while the task's uid still has an entry in
		// GameState.allObjects, since GetTask returns null for a uid with no entry.
		return GameState.Instance.allObjects.GetTask(task.Uid) != null;
	}

	public override void ContextCommandSelected(ISelectable selectedEntity)
	{
		// Same removal the Actions panel's cancel uses; CraftingManager.CancelCraft relies on this
		// call to cancel a crafting task and refund its costs.
		GameState.Instance.tasks.RemoveTask(task, true);
	}
}
