using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The survivors present in one region (region.survivors). Survivors themselves are saved in
/// AllObjects; this keeps their uids, runs their simulation and tells the UI and the region map
/// when the list changes.
/// </summary>
[Serializable]
public class SurvivorManager : IContainer<Survivor>
{
	private string regionId;
	private List<long> survivorUids = new List<long>();

	[field: NonSerialized]
	public event Action onChanged;
	[field: NonSerialized]
	public event Action onRefreshed;
	[field: NonSerialized]
	public event Action onDestroyed;

	public SurvivorManager(string regionId)
	{
		this.regionId = regionId;
	}

	public IEnumerable<Survivor> AllSurvivors
	{
		get
		{
			return survivorUids
				.Select(uid => GameState.Instance.allObjects.GetSurvivor(uid))
				.Where(survivor => survivor != null)
				.ToList();
		}
	}

	public IEnumerable<Survivor> Contents
	{
		get { return AllSurvivors; }
	}

	public int Count
	{
		get { return AllSurvivors.Count(); }
	}

	private Region Region
	{
		get { return GameState.Instance.regions.GetRegion(regionId); }
	}

	/// <summary>
	/// A new random survivor standing in the middle of the base.
	/// </summary>
	public static Survivor CreateRandomBaseSurvivor()
	{
		Region baseRegion = GameState.Instance.regions.BaseRegion;
		MapPosition position = baseRegion.GetClosestPassableTile(MapPosition.Position(baseRegion.SizeX / 2, baseRegion.SizeY / 2));
		return Survivor.CreateRandomSurvivor(RegionMapScript.ToWorldPosition(position));
	}

	public void AddSurvivor(Survivor survivor)
	{
		if (survivorUids.Contains(survivor.Uid))
		{
			return;
		}

		survivorUids.Add(survivor.Uid);
		survivor.AddedToRegion(Region);

		if (GameManager.Instance.RegionMapScript != null)
		{
			GameManager.Instance.RegionMapScript.SurvivorAdded(survivor, regionId);
		}
		Changed();
	}

	public void RemoveSurvivor(long uid)
	{
		if (!survivorUids.Remove(uid))
		{
			return;
		}

		Survivor survivor = GameState.Instance.allObjects.GetSurvivor(uid);
		if (survivor != null)
		{
			survivor.RemovedFromRegion(Region);
		}

		if (GameManager.Instance.RegionMapScript != null)
		{
			GameManager.Instance.RegionMapScript.SurvivorRemoved(uid, regionId);
		}
		Changed();
	}

	public void ClearSurvivors()
	{
		foreach (long uid in survivorUids.ToList())
		{
			RemoveSurvivor(uid);
		}
	}

	public bool ContainsSurvivor(long uid)
	{
		return survivorUids.Contains(uid);
	}

	/// <summary>
	/// Forgets survivors that are no longer in AllObjects.
	/// </summary>
	public void OnGameLoaded()
	{
		survivorUids.RemoveAll(uid => GameState.Instance.allObjects.GetSurvivor(uid) == null);
	}

	/// <summary>
	/// One simulation step of every survivor (needs, healing, their current state). A survivor who
	/// dies during the step leaves the list.
	/// </summary>
	public void PerformActions(float timePassed)
	{
		foreach (Survivor survivor in AllSurvivors)
		{
			if (survivorUids.Contains(survivor.Uid))
			{
				survivor.Simulate(timePassed);
			}
		}
	}

	/// <summary>
	/// Takes every survivor off their task and orders before a combat starts.
	/// </summary>
	public void PrepareForCombat()
	{
		foreach (Survivor survivor in AllSurvivors)
		{
			survivor.PrepareForCombat();
		}
	}

	private void Changed()
	{
		if (onChanged != null)
		{
			onChanged();
		}
	}
}
