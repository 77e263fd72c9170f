using System;
using UnityEngine;

/// <summary>
/// Performs the survivor's assigned task: first walks to the task's position (a pushed travel
/// state), then works on it each tick until the task is done, taken away or unreachable.
/// </summary>
[Serializable]
public class SurvivorStatePerformTask : State<Survivor>
{
	private long taskUid;
	private bool travelled;

	public SurvivorStatePerformTask(Survivor survivor, TaskBase task)
		: base(survivor)
	{
		taskUid = task.Uid;
	}

	/// <summary>
	/// Null once the task has been removed.
	/// </summary>
	public TaskBase Task
	{
		get { return GameState.Instance.allObjects.GetTask(taskUid); }
	}

	public override void Execute(float deltaTime)
	{
		TaskBase task = Task;
		if (!IsOwnTask(task))
		{
			Obj.StateMachine.RemoveActiveState();
			return;
		}

		if (!task.IsStarted)
		{
			task.TaskStarted();
		}

		// The difficulty's work rate speeds work, not eating, sleeping or healing.
		float work = task.GroupId == ConfigConstants.TaskGroupNeeds ? deltaTime : deltaTime * ConfigUtils.DifficultyWorkSpeed;
		task.PerformWork(Obj, work);

		// A completed task is removed and an unassigned one belongs to someone else now.
		if (!IsOwnTask(Task))
		{
			Obj.StateMachine.RemoveActiveState();
		}
	}

	public override void OnStateEnter(State<Survivor> fromState)
	{
		base.OnStateEnter(fromState);

		TaskBase task = Task;
		if (!IsOwnTask(task))
		{
			Obj.StateMachine.RemoveActiveState();
			return;
		}

		MapPosition target = task.PerformPosition;
		if (target == null)
		{
			TaskAssignment assignment = new TaskAssignment(Obj, task, null);
			target = assignment.IsDoable ? assignment.PerformPosition : null;
		}

		if (target == null || !IsInReach(target, task.PerformDistance))
		{
			// The walk is tried once; coming back without reaching the task means it cannot be
			// reached, so it is given back for reassignment.
			if (target == null || travelled)
			{
				Debug.LogWarningFormat("{0} can't reach task {1}", Obj.Name, task.Label);
				TaskManager.UnassignTask(task, Obj);
				Obj.StateMachine.RemoveActiveState();
				return;
			}
			travelled = true;
			Obj.StateMachine.ChangeStateAdditive(new SurvivorStateTravel(Obj, target, task.PerformDistance));
			return;
		}

		task.TaskStarted();
	}

	public override void OnStateExit(State<Survivor> toState)
	{
		base.OnStateExit(toState);

		// Leaving while the task is still ours (a move order, a walk back to a passable tile)
		// stops the work; it starts again when the survivor returns to it.
		TaskBase task = Task;
		if (IsOwnTask(task) && task.IsStarted)
		{
			task.WorkStopped();
		}
	}

	protected override Survivor GetObject(string id)
	{
		return GameState.Instance.allObjects.GetSurvivor(long.Parse(id));
	}

	private bool IsOwnTask(TaskBase task)
	{
		return task != null && task.AssignedTo == Obj && Obj.Task == task;
	}

	private bool IsInReach(MapPosition target, int distance)
	{
		// Same measure as the path search: straight steps count 100, diagonal ones 141.
		return Utils.GetDistanceMultiplied(Obj.MapPosition, target, 141) <= distance * 100;
	}
}
