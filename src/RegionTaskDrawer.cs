/*
 * Shows task markers on this region's map tiles by following TaskManager's add, remove, assign and
 * unassign events. Each task shown is drawn on the tile at its DisplayPosition, and that position
 * is stored so the marker is later removed from the same tile even if DisplayPosition has changed
 * since. Create sets the region and map script and then runs Initialize, which draws existing
 * tasks only for the base region.
 */
using UnityEngine;
using System.Collections.Generic;

public class RegionTaskDrawer : MonoBehaviour {
	Region region;
	RegionMapScript mapScript;
	/// <summary>
	/// Holds the tile each task was last drawn on; a task is present only while its marker is
	/// shown.
	/// </summary>
	Dictionary<TaskBase, MapPosition> taskDisplayPositions = new Dictionary<TaskBase, MapPosition>();

	void Start() {
		TaskManager.onTaskAdded += TaskAdded;
		TaskManager.onTaskRemoved += TaskRemoved;
		TaskManager.onTaskAssigned += TaskAssigned;
		TaskManager.onTaskUnassigned += TaskUnassigned;
	}

	void OnDestroy() {
		TaskManager.onTaskAdded -= TaskAdded;
		TaskManager.onTaskRemoved -= TaskRemoved;
		TaskManager.onTaskAssigned -= TaskAssigned;
		TaskManager.onTaskUnassigned -= TaskUnassigned;
	}

	public static RegionTaskDrawer Create(Region region, RegionMapScript mapScript) {
		RegionTaskDrawer drawer = new GameObject("RegionTaskDrawer").AddComponent<RegionTaskDrawer>();
		drawer.region = region;
		drawer.mapScript = mapScript;
		drawer.transform.SetParent(mapScript.transform);
		drawer.Initialize(GameState.Instance.tasks);
		return drawer;
	}

	private void Initialize(TaskManager taskManager) {
		// we don't need to show the tile selector on each sector.
		if (region == GameState.Instance.regions.BaseRegion) {
			foreach (TaskBase task in taskManager.Contents) {
				TaskAdded(region, task);
			}
		}
	}

	private void TaskAdded(Region region, TaskBase task) {
		if (region != this.region) {
			return;
		}
		ShowTask(task);
	}

	private void TaskRemoved(Region region, TaskBase task) {
		if (region != this.region) {
			return;
		}
		HideTask(task);
	}

	private void TaskAssigned(Region region, TaskBase task, Survivor survivor) {
		if (region != this.region) {
			return;
		}
		ShowTask(task);
	}

	private void TaskUnassigned(Region region, TaskBase task, Survivor survivor) {
		if (region != this.region) {
			return;
		}
		ShowTask(task);
	}

	/// <summary>
	/// Hiding first lets assign and unassign redraw a task in place and keeps a moved task from
	/// leaving a marker on its old tile; tasks missing from allObjects or without a display
	/// position stay hidden.
	/// </summary>
	private void ShowTask(TaskBase task) {
		HideTask(task);
		if (GameState.Instance.allObjects.GetTask(task.Uid) == null) {
			return;
		}
		MapPosition position = task.DisplayPosition;
		if (position != null) { 
			mapScript.GetTileScript(position).DrawTask(task);
			taskDisplayPositions[task] = position;
		}
	}

	private void HideTask(TaskBase task) {
		if (taskDisplayPositions.ContainsKey(task)) {
			// Uses the stored position, not the task's current DisplayPosition.
			mapScript.GetTileScript(taskDisplayPositions[task]).RemoveTask();
			taskDisplayPositions.Remove(task);
		}
	}
}
