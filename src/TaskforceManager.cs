using System;
using System.Collections.Generic;

// The taskforces out on one region's map (region.taskforces; used on the world map). It creates taskforces for
// missions, moves them on every simulation step and drops them once they are home or lost.
[Serializable]
public class TaskforceManager
{
	private string regionId;
	private List<Taskforce> taskforces = new List<Taskforce>();
	private long nextId = 1;

	public TaskforceManager(string regionId)
	{
		this.regionId = regionId;
	}

	public IEnumerable<Taskforce> Contents
	{
		get { return taskforces; }
	}

	// Sends the members from their home region to the target tile on this region's map, on the given mission.
	// objectUid is the world object the mission is aimed at, or -1 for none. The members leave the home region until
	// the taskforce comes back.
	public void CreateTaskforce(MissionType mission, MapPosition target, long objectUid, List<Survivor> members, Region homeRegion)
	{
		Taskforce taskforce = new Taskforce(nextId.ToString(), mission, regionId, Utils.BasePosition, target, objectUid, homeRegion);
		nextId++;

		foreach (Survivor member in members)
		{
			homeRegion.survivors.RemoveSurvivor(member.Uid);
			taskforce.AddMember(member);
		}

		taskforces.Add(taskforce);
		NotificationCenter.InfoLog(string.Format("Taskforce {0} sent on {1}", taskforce.Id, mission.DisplayName), target);

		if (GameManager.Instance.RegionMapScript != null)
		{
			GameManager.Instance.RegionMapScript.TaskforceAdded(taskforce, regionId);
		}
	}

	// Advances every taskforce by the game minutes passed, and removes those that are done.
	public void SimulateTaskforces(float timePassed)
	{
		// Copied, because a taskforce's combat may end and change the list while it is walked.
		foreach (Taskforce taskforce in new List<Taskforce>(taskforces))
		{
			if (taskforce.Simulate(timePassed))
			{
				RemoveTaskforce(taskforce);
			}
		}
	}

	private void RemoveTaskforce(Taskforce taskforce)
	{
		taskforces.Remove(taskforce);
		taskforce.Disband();

		if (GameManager.Instance.RegionMapScript != null)
		{
			GameManager.Instance.RegionMapScript.TaskforceRemoved(taskforce, regionId);
		}
	}
}
