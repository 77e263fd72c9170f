using UnityEngine;

/// <summary>
/// Tile menu command that puts one selected survivor on the tile's task, overriding the automatic
/// assignment (the task stays theirs until done, unless they get hungry or tired).
/// </summary>
public class AssignTaskCommand : ContextCommandBase
{
	private Survivor survivor;
	private TaskBase task;

	public AssignTaskCommand(Survivor survivor, TaskBase task)
		: base()
	{
		this.survivor = survivor;
		this.task = task;
		Id = "assign-task";
		Description = task.Label;
	}

	public override string Id { get; protected set; }

	public override string DisplayName { get { return string.Format("{0}: {1}", survivor.Name, task.Label); } protected set { } }

	public override string Sprite { get { return task.Sprite; } protected set { } }

	public override bool IsAvailable(ISelectable selectedEntity)
	{
		return GameState.Instance.allObjects.GetTask(task.Uid) != null && task.CanPerformTask(survivor);
	}

	public override string GetUnavailableReason(ISelectable selectedEntity)
	{
		return IsAvailable(selectedEntity) ? null : survivor.Name + " can't do this task";
	}

	public override void ContextCommandSelected(ISelectable selectedEntity)
	{
		TaskAssignment assignment = new TaskAssignment(survivor, task, null);
		if (!assignment.IsDoable)
		{
			NotificationCenter.ErrorLog(string.Format("{0} can't reach {1}", survivor.Name, task.Label), survivor.MapPosition);
			return;
		}

		survivor.ClearOrders();
		GameState.Instance.tasks.AssignTask(task, survivor, assignment.PerformPosition, assignment.UsedRegionObject, true);
		GameManager.Instance.SoundManager.PlayInteractionClip("combat_command");
	}
}
