using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds every task of the game (GameState.tasks). It creates the tasks, removes them, and hands
/// them to the base survivors in assignment passes run through TaskAssignmentCalculator. It is not
/// saved: the tasks live in AllObjects and are collected again in OnGameLoaded.
/// </summary>
public class TaskManager : IContainer<TaskBase>
{
	public static event Action<Region, TaskBase> onTaskAdded;
	public static event Action<Region, TaskBase> onTaskRemoved;
	public static event Action<Region, TaskBase, Survivor> onTaskAssigned;
	public static event Action<Region, TaskBase, Survivor> onTaskUnassigned;

	public event Action onChanged;
	public event Action onRefreshed;
	public event Action onDestroyed;

	private List<TaskBase> tasks = new List<TaskBase>();

	// Shared by the generic and the build pass of one assignment, so objects claimed in the first
	// pass are not handed out again in the second.
	private TaskAssignmentCalculator calculator;

	private bool tasksUpdated;

	public TaskManager()
	{
	}

	public IEnumerable<TaskBase> Contents
	{
		get { return tasks; }
	}

	/// <summary>
	/// Collects the saved tasks from AllObjects. Crafting tasks are made again by the crafting
	/// manager from its saved orders, so the saved ones are dropped.
	/// </summary>
	public void OnGameLoaded()
	{
		foreach (TaskBase task in GameState.Instance.allObjects.AllTasks.OrderBy(x => x.Uid).ToList())
		{
			if (tasks.Contains(task))
			{
				continue;
			}
			if (task is CraftingTask)
			{
				GameState.Instance.allObjects.DeleteTask(task);
				continue;
			}
			tasks.Add(task);
		}
		Changed();
	}

	#region Creating tasks

	/// <summary>
	/// The action's costs are paid when its task is created.
	/// </summary>
	public void CreateObjectTask(TileAction action, RegionObject obj)
	{
		if (obj == null)
		{
			Debug.LogErrorFormat("Can't create task {0}: no object", action.Id);
			return;
		}
		if (!GameState.Instance.inventory.RemoveItems(action.Costs, false))
		{
			NotificationCenter.ErrorLog("Not enough resources to " + action.Label, obj.BasePosition);
			return;
		}
		AddTask(new RegionObjectTask(action, obj));
	}

	/// <summary>
	/// Places a construction site for the blueprint with its bottom left on the tile; the costs are
	/// paid by the caller.
	/// </summary>
	public void CreateBuildTask(Blueprint blueprint, RegionTile tile)
	{
		ConstructionObject obj = tile.Region.objects.CreateConstructionObject(blueprint, tile.position);
		AddTask(new BuildTask(blueprint, obj));
	}

	public TaskBase CreateEatTask(Survivor survivor)
	{
		EatTask task = new EatTask(survivor);
		AddTask(task);
		return task;
	}

	public void CreateSleepTask(Survivor survivor)
	{
		AddTask(new SleepTask(survivor));
	}

	/// <summary>
	/// The medicine has already been taken from the inventory by the caller.
	/// </summary>
	public void CreateHealTask(Survivor survivor, long medicineCount)
	{
		AddTask(new HealTask(survivor, medicineCount));
	}

	/// <summary>
	/// The crafting costs have already been taken by the crafting manager.
	/// </summary>
	public void CreateCraftingTask(CraftingType craftingType)
	{
		AddTask(new CraftingTask(craftingType));
	}

	#endregion

	/// <summary>
	/// Removes a task; cancelled is true when it is removed before completion (by the player or its
	/// owner), which runs its cancel handling.
	/// </summary>
	public void RemoveTask(TaskBase task, bool cancelled)
	{
		if (!tasks.Contains(task))
		{
			return;
		}

		if (cancelled)
		{
			task.TaskCancelled();
		}

		Survivor doer = task.AssignedTo;
		if (doer != null)
		{
			UnassignTask(task, doer, false);
		}

		tasks.Remove(task);
		GameState.Instance.allObjects.DeleteTask(task);
		task.TaskRemoved();

		if (onTaskRemoved != null)
		{
			onTaskRemoved(GetTaskRegion(task), task);
		}
		Changed();
	}

	/// <summary>
	/// True when the survivor already has a private task of type T in the group.
	/// </summary>
	public bool HasTaskOfType<T>(string groupId, Survivor survivor) where T : TaskBase
	{
		return tasks.OfType<T>().Any(x => x.GroupId == groupId && x.PrivateTaskSurvivor == survivor);
	}

	#region Assignment

	/// <summary>
	/// Assigns every task except construction to the base survivors.
	/// </summary>
	public void AssignGenericTasks()
	{
		RemoveObsoleteTasks();
		calculator = new TaskAssignmentCalculator();
		AssignTasks(tasks.Where(x => !(x is BuildTask)));
	}

	/// <summary>
	/// Assigns the construction tasks, after AssignGenericTasks of the same pass.
	/// </summary>
	public void AssignBuildTasks()
	{
		if (calculator == null)
		{
			calculator = new TaskAssignmentCalculator();
		}
		AssignTasks(tasks.Where(x => x is BuildTask));
		calculator = null;

		foreach (Survivor survivor in GameState.Instance.regions.BaseRegion.survivors.AllSurvivors)
		{
			survivor.recalcTaskOnce = false;
		}
		Refreshed();
	}

	/// <summary>
	/// Gives the task to the survivor, taking it from whoever had it and taking the survivor off
	/// its previous task.
	/// </summary>
	public void AssignTask(TaskBase task, Survivor survivor, MapPosition performPosition, RegionObject usedRegionObject, bool manually)
	{
		if (task.AssignedTo != null && task.AssignedTo != survivor)
		{
			UnassignTask(task, task.AssignedTo, false);
		}
		if (survivor.Task != null && survivor.Task != task)
		{
			UnassignTask(survivor.Task, survivor, false);
		}

		task.Assigned(survivor, performPosition, usedRegionObject, manually);
		survivor.Task = task;

		if (onTaskAssigned != null)
		{
			onTaskAssigned(GetTaskRegion(task), task, survivor);
		}
	}

	/// <summary>
	/// Takes the task from the survivor. With tasksChanged the next frame runs an assignment pass
	/// for the freed task and survivor.
	/// </summary>
	public static void UnassignTask(TaskBase task, Survivor survivor, bool tasksChanged = true)
	{
		if (task.AssignedTo == survivor)
		{
			task.Unassigned();
		}
		if (survivor.Task == task)
		{
			survivor.Task = null;
			// A survivor still walking to the task stops; the next task starts from idle.
			if (survivor.StateMachine != null)
			{
				survivor.StateMachine.RemoveAllStates();
			}
		}

		if (onTaskUnassigned != null)
		{
			onTaskUnassigned(GetTaskRegion(task), task, survivor);
		}
		if (tasksChanged)
		{
			GameManager.Instance.TasksChanged();
		}
	}

	#endregion

	#region Progress

	/// <summary>
	/// Called whenever a task makes progress; displays are refreshed once per tick in
	/// DoneUpdatingTasks.
	/// </summary>
	public void TaskUpdated()
	{
		tasksUpdated = true;
	}

	public void DoneUpdatingTasks()
	{
		if (tasksUpdated)
		{
			tasksUpdated = false;
			Refreshed();
		}
	}

	#endregion

	private void AddTask(TaskBase task)
	{
		tasks.Add(task);
		GameState.Instance.allObjects.AddTask(task);
		task.TaskCreated();

		if (onTaskAdded != null)
		{
			onTaskAdded(GetTaskRegion(task), task);
		}
		Changed();
	}

	private void AssignTasks(IEnumerable<TaskBase> passTasks)
	{
		Dictionary<string, List<TaskBase>> groups = new Dictionary<string, List<TaskBase>>();
		foreach (TaskBase task in passTasks.OrderBy(x => x.Priority))
		{
			if (!groups.ContainsKey(task.GroupId))
			{
				groups[task.GroupId] = new List<TaskBase>();
			}
			groups[task.GroupId].Add(task);
		}
		if (groups.Count == 0)
		{
			return;
		}

		List<Survivor> survivors = new List<Survivor>(GameState.Instance.regions.BaseRegion.survivors.AllSurvivors);
		foreach (TaskAssignment assignment in calculator.CalculateAssignments(survivors, groups))
		{
			Survivor survivor = assignment.Survivor;
			TaskBase task = assignment.Task;
			if (!task.CanPerformTask(survivor))
			{
				continue;
			}

			// The pass only sees its own groups, so a task of the other pass that the survivor
			// ranks higher is kept.
			TaskBase current = survivor.Task;
			if (current != null && current != task && !groups.ContainsKey(current.GroupId)
				&& GetRank(survivor, current.GroupId) < GetRank(survivor, task.GroupId))
			{
				continue;
			}

			if (current == task)
			{
				continue;
			}

			AssignTask(task, survivor, assignment.PerformPosition, assignment.UsedRegionObject, false);
		}
	}

	private static int GetRank(Survivor survivor, string groupId)
	{
		int rank = survivor.TaskGroupIdsByPriority.IndexOf(groupId);
		return rank < 0 ? int.MaxValue : rank;
	}

	/// <summary>
	/// Drops tasks whose object or owner no longer exists, so no survivor is sent to them.
	/// </summary>
	private void RemoveObsoleteTasks()
	{
		foreach (TaskBase task in tasks.ToList())
		{
			RegionObjectTask objectTask = task as RegionObjectTask;
			bool objectGone = objectTask != null && objectTask.RegionObject == null;
			bool ownerGone = task.PrivateTaskSurvivor == null && (task is SleepTask || task is HealTask || task is EatTask);
			if (objectGone || ownerGone)
			{
				RemoveTask(task, false);
			}
		}
	}

	private static Region GetTaskRegion(TaskBase task)
	{
		RegionObjectTask objectTask = task as RegionObjectTask;
		return objectTask != null ? objectTask.Region : GameState.Instance.regions.BaseRegion;
	}

	private void Changed()
	{
		if (onChanged != null)
		{
			onChanged();
		}
	}

	private void Refreshed()
	{
		if (onRefreshed != null)
		{
			onRefreshed();
		}
	}
}
