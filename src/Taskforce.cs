using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A group of survivors sent from their home region on a mission on the world map. It travels to its target tile,
// fights there when the target has enemies (GameManager.InitiateMissionCombat), performs the mission's action, and
// travels back with the loot it carries; the members then rejoin the home region and the loot goes into the colony's
// inventory. It can be recalled while travelling out. The members are kept by uid, so a saved taskforce finds them in
// GameState.allObjects again after loading.
[Serializable]
public class Taskforce : ISelectable, IContainer<Survivor>
{
	[field: NonSerialized] public event Action onChanged;
	[field: NonSerialized] public event Action onRefreshed;
	[field: NonSerialized] public event Action onDestroyed;

	// Set once the taskforce's first combat has autosaved, so later combats of the same taskforce don't.
	public bool saved;

	// Name of the sprite marking the taskforce on the world map.
	private static readonly string TaskforceSprite = "taskforce";

	// Combat maps loaded by GameManager: the hellgate has its own, other targets take one of the numbered maps.
	private static readonly string HellgateObjectId = "hellgate";
	private static readonly string HellgateMapId = "HellgateMap";
	private static readonly string CombatMapPrefix = "CombatMap";

	private string id;
	private string missionId;
	private string regionId;
	private string homeRegionId;
	private MapPosition target;
	private MapPosition home;
	private long objectUid;
	private List<long> memberUids = new List<long>();
	private Inventory inventory = new Inventory();

	// Position on the world map, in world units.
	private SerializedVector2 position;

	// True once the mission is done (or the taskforce was recalled) and it is heading home.
	private bool returning;

	// True while the taskforce is fighting at its target.
	[NonSerialized] private bool inCombat;

	// Creates a taskforce at its home's position on the world map, heading for the target tile.
	public Taskforce(string id, MissionType mission, string regionId, MapPosition home, MapPosition target, long objectUid, Region homeRegion)
	{
		this.id = id;
		this.missionId = mission.Id;
		this.regionId = regionId;
		this.homeRegionId = homeRegion.Id;
		this.home = home;
		this.target = target;
		this.objectUid = objectUid;
		this.position = (Vector2)RegionMapScript.ToTileCenter(home);
	}

	public string Id
	{
		get { return id; }
	}

	public MissionType Mission
	{
		get { return EntityTypeGetter<MissionType>.GetEntityType(missionId); }
	}

	public IEnumerable<Survivor> Members
	{
		get { return memberUids.Select(uid => GameState.Instance.allObjects.GetSurvivor(uid)).Where(survivor => survivor != null).ToList(); }
	}

	public IEnumerable<Survivor> Contents
	{
		get { return Members; }
	}

	// The loot the taskforce carries home.
	public Inventory Inventory
	{
		get { return inventory; }
	}

	public string Sprite
	{
		get { return TaskforceSprite; }
	}

	public Vector3 WorldPosition
	{
		get { return new Vector3(position.x, position.y, 0); }
	}

	// A taskforce has no commands of its own; it is recalled from its info panel.
	public IEnumerable<IContextCommand> Commands
	{
		get { return new List<IContextCommand>(); }
	}

	public void AddMember(Survivor survivor)
	{
		if (memberUids.Contains(survivor.Uid))
		{
			return;
		}

		memberUids.Add(survivor.Uid);
		Changed();
	}

	public void ClearMembers()
	{
		memberUids.Clear();
		Changed();
	}

	// Turns the taskforce back home. A taskforce in combat or already returning is not affected.
	public void Recall()
	{
		if (inCombat || returning)
		{
			return;
		}

		returning = true;
		NotificationCenter.InfoLog(string.Format("Taskforce {0} recalled", id));
	}

	// Moves the taskforce toward its target or home, at config.taskforcetraveltime game minutes per world tile.
	// Returns true when the taskforce is done: it came home or no member is left.
	public bool Simulate(float timePassed)
	{
		if (inCombat)
		{
			return false;
		}

		if (memberUids.Count == 0)
		{
			NotificationCenter.WarningLog(string.Format("Taskforce {0} was lost", id), target);
			return true;
		}

		Vector2 destination = RegionMapScript.ToTileCenter(returning ? home : target);
		Vector2 current = position;
		current = Vector2.MoveTowards(current, destination, timePassed / TravelTimePerTile);
		position = current;

		if (current != destination)
		{
			return false;
		}

		if (returning)
		{
			ArriveHome();
			return true;
		}

		ArriveAtTarget();
		return false;
	}

	// Game minutes the taskforce takes to cross one world tile.
	private static float TravelTimePerTile
	{
		get { return float.Parse(ConfigUtils.GeneralConfig.GetValue(ConfigConstants.GeneralConfigRoot + ".taskforcetraveltime")); }
	}

	// At the target: fights when the target tile has enemies, otherwise performs the mission straight away.
	private void ArriveAtTarget()
	{
		// Only one combat runs at a time, so a taskforce arriving during another combat waits at the target.
		if (GameManager.Instance.IsCombatMode)
		{
			return;
		}

		// The object the mission was launched at may be gone by now (replaced by an event, for example); then there is
		// nothing to do there.
		if (objectUid >= 0 && GameState.Instance.allObjects.GetRegionObject(objectUid) == null)
		{
			NotificationCenter.InfoLog(string.Format("Taskforce {0} found nothing at its target", id), target);
			returning = true;
			return;
		}

		RegionTile tile = GameState.Instance.regions.GetRegion(regionId).GetTile(target);
		List<IEnumerable<string>> enemies = tile.Enemies.Where(group => group.Any(enemyId => !string.IsNullOrEmpty(enemyId))).ToList();
		if (enemies.Count == 0)
		{
			PerformMission(tile);
			returning = true;
			return;
		}

		inCombat = true;
		GameManager.Instance.InitiateMissionCombat(this, enemies, GetCombatMapId(tile), cm => CombatEnded(cm, tile));
	}

	// After the combat the surviving members are back in the taskforce (GameManager puts them back, with the combat's
	// loot when won). A won combat lets the taskforce perform its mission; either way it heads home.
	private void CombatEnded(CombatManager cm, RegionTile tile)
	{
		inCombat = false;
		EventDispatch.TriggerScavengeComplete(cm.DidWin);
		if (cm.DidWin)
		{
			PerformMission(tile);
			GameManager.Instance.PanelManager.OpenMissionSummary(cm.CombatStats, cm.Loot);
		}

		returning = true;
	}

	// Runs the mission's action (a TaskReflectionMethods method, given this taskforce and the target tile) and
	// applies the mission's awareness change.
	private void PerformMission(RegionTile tile)
	{
		MissionType mission = Mission;
		ActionUtils.PerformAction(mission.Action, this, tile);
		if (mission.AwarenessChange != 0f)
		{
			GameState.Instance.awareness.AddAwarenessPercent(mission.AwarenessChange);
		}

		NotificationCenter.InfoLog(string.Format("Taskforce {0} completed {1}", id, mission.DisplayName), target);
	}

	// Home again: the members rejoin the home region, near where they left it, and the loot goes into the colony's
	// inventory.
	private void ArriveHome()
	{
		Region homeRegion = GameState.Instance.regions.GetRegion(homeRegionId);
		foreach (Survivor member in Members)
		{
			MapPosition standAt = homeRegion.GetClosestPassableTile(member.MapPosition);
			if (standAt != null)
			{
				member.SetPosition(standAt);
			}

			homeRegion.survivors.AddSurvivor(member);
		}

		GameState.Instance.inventory.AddItems(inventory);
		ClearMembers();
		NotificationCenter.InfoLog(string.Format("Taskforce {0} returned", id));
	}

	// Tells listeners (the info panel) the taskforce is gone.
	public void Disband()
	{
		if (onDestroyed != null)
		{
			onDestroyed();
		}
	}

	private void Changed()
	{
		if (onChanged != null)
		{
			onChanged();
		}
	}

	// The map fought on at the target: the hellgate's own map, or a random numbered combat map.
	private static string GetCombatMapId(RegionTile tile)
	{
		if (tile.WorldObject != null && tile.WorldObject.Type.Id == HellgateObjectId)
		{
			return HellgateMapId;
		}

		return CombatMapPrefix + UnityEngine.Random.Range(1, GameManager.combatMapsCount + 1);
	}
}
