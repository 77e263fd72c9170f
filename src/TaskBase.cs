using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every survivor job (object actions, building, crafting, eating, sleeping, healing). It
/// holds the task group, the survivor it is assigned to and where that survivor works, and raises
/// events when work starts and stops. Tasks are registered in AllObjects by uid; survivors and
/// objects refer to them by that uid.
/// </summary>
[Serializable]
public abstract class TaskBase : IIdentifiable, IDisplayName
{
	private long uid;
	private string groupId;
	private string label;

	private long assignedToUid = -1;
	protected long privateSurvivorUid = -1;
	private long usedRegionObjectUid = -1;
	private MapPosition performPosition;
	protected MapPosition displayPosition;
	private bool isStarted;

	public bool manuallyAssigned;

	[field: NonSerialized]
	public event Action onTaskStarted;
	[field: NonSerialized]
	public event Action onTaskEnded;

	protected TaskBase(string groupId, string label)
	{
		this.uid = GameState.Instance.NextId;
		this.groupId = groupId;
		this.label = label;
	}

	#region Identity

	public long Uid
	{
		get { return uid; }
	}

	public string Id
	{
		get { return uid.ToString(); }
	}

	public string GroupId
	{
		get { return groupId; }
	}

	public TaskGroupType Type
	{
		get { return EntityTypeGetter<TaskGroupType>.GetEntityType(groupId); }
	}

	public string Label
	{
		get { return label; }
	}

	public string Name
	{
		get { return label; }
	}

	public string DisplayName
	{
		get { return label; }
	}

	/// <summary>
	/// Lower values are assigned first: older tasks before newer ones.
	/// </summary>
	public virtual long Priority
	{
		get { return uid; }
	}

	#endregion

	#region Assignment

	public Survivor AssignedTo
	{
		get { return assignedToUid < 0 ? null : GameState.Instance.allObjects.GetSurvivor(assignedToUid); }
	}

	/// <summary>
	/// The only survivor who may do this task (sleeping, eating, healing), or null for anyone.
	/// </summary>
	public Survivor PrivateTaskSurvivor
	{
		get { return privateSurvivorUid < 0 ? null : GameState.Instance.allObjects.GetSurvivor(privateSurvivorUid); }
	}

	/// <summary>
	/// True while the assigned survivor is working on the task at its position.
	/// </summary>
	public bool IsStarted
	{
		get { return isStarted; }
	}

	/// <summary>
	/// Whether the task may be handed out in an assignment pass: free tasks, and tasks whose
	/// survivor may still be moved to other work (TaskAssignmentCalculator's survivor check), so that a survivor who keeps working is not robbed of the task.
	/// </summary>
	public virtual bool Available
	{
		get
		{
			Survivor doer = AssignedTo;
			return doer == null || doer.Task != this || TaskAssignmentCalculator.IsSurvivorAvailableForTasks(doer);
		}
	}

	/// <summary>
	/// When true, one object (bed, station, target) serves only one assignment at a time.
	/// </summary>
	public virtual bool LimitOneTaskOnObject
	{
		get { return true; }
	}

	/// <summary>
	/// The object the assigned survivor works at, or null.
	/// </summary>
	public RegionObject UsedRegionObject
	{
		get { return usedRegionObjectUid < 0 ? null : GameState.Instance.allObjects.GetRegionObject(usedRegionObjectUid); }
	}

	/// <summary>
	/// The tile the assigned survivor works from, chosen when the task was assigned.
	/// </summary>
	public MapPosition PerformPosition
	{
		get { return performPosition; }
	}

	/// <summary>
	/// Skill weights of the task's group: its skill speeds the work and gains the experience.
	/// </summary>
	public Dictionary<string, float> Skillset
	{
		get
		{
			Dictionary<string, float> skillset = new Dictionary<string, float>();
			string skillId = Type.SkillId;
			if (!string.IsNullOrEmpty(skillId))
			{
				skillset[skillId] = 1f;
			}
			return skillset;
		}
	}

	#endregion

	#region Display

	/// <summary>
	/// The tile the task is shown on: its own tile when it has one, else where it is performed.
	/// </summary>
	public MapPosition DisplayPosition
	{
		get { return displayPosition ?? performPosition; }
	}

	public virtual MapPosition FacingPosition
	{
		get { return DisplayPosition; }
	}

	public virtual string Sprite
	{
		get { return Type.Sprite; }
	}

	public virtual string Sound
	{
		get { return Type.GetPropertyValue(ConfigConstants.PropertySound, (string)null); }
	}

	public virtual string CompleteSound
	{
		get { return Type.GetPropertyValue(ConfigConstants.PropertyCompleteSound, (string)null); }
	}

	public virtual bool SoundLoop
	{
		get { return bool.Parse(Type.GetPropertyValue(ConfigConstants.PropertySoundLoop, "true")); }
	}

	/// <summary>
	/// The task group property "soundonanimaiton" is "true" to play the sound at the end of each
	/// work animation, or "combat" to play the survivor's weapon sound at the end of each attack
	/// animation.
	/// </summary>
	public bool SoundOnAnimationEnd
	{
		get { return Type.GetPropertyValue(ConfigConstants.PropertySoundOnAnimationEnd, "false") != "false"; }
	}

	public bool SoundOnAnimationEndCombat
	{
		get { return Type.GetPropertyValue(ConfigConstants.PropertySoundOnAnimationEnd, "false") == "combat"; }
	}

	public virtual string WorkAnimation
	{
		get { return Type.GetPropertyValue(ConfigConstants.PropertyAnimation, "Working"); }
	}

	/// <summary>
	/// "~default~" keeps the weapon the survivor holds.
	/// </summary>
	public virtual string WorkWeaponPrefab
	{
		get { return Type.GetPropertyValue(ConfigConstants.PropertyPrefab, "~default~"); }
	}

	public virtual string OngoingPrefab
	{
		get { return null; }
	}

	#endregion

	#region Work

	public abstract float WorkLeft { get; }

	public abstract float PercentComplete { get; }

	/// <summary>
	/// The first argument handed to the task's reflected actions.
	/// </summary>
	public abstract object PerformObject { get; }

	/// <summary>
	/// How many tiles away from its position the task can be performed.
	/// </summary>
	public virtual int PerformDistance
	{
		get { return 1; }
	}

	/// <summary>
	/// Does work for the doer; returns true when this call reached the end of the work.
	/// </summary>
	public abstract bool PerformWork(Survivor doer, float work);

	/// <summary>
	/// The tiles the doer could work from, each with the object used there (or null).
	/// </summary>
	public abstract Dictionary<MapPosition, RegionObject> GetTaskPosition(Survivor doer);

	public virtual bool CanPerformTask(Survivor survivor)
	{
		return PrivateTaskSurvivor == null || PrivateTaskSurvivor == survivor;
	}

	#endregion

	#region Hooks

	public virtual void TaskCreated()
	{
	}

	public virtual void TaskRemoved()
	{
	}

	/// <summary>
	/// The task was removed before completion (by the player or by its owner).
	/// </summary>
	public virtual void TaskCancelled()
	{
	}

	/// <summary>
	/// The assigned survivor has reached the task and starts working.
	/// </summary>
	public virtual void TaskStarted()
	{
		isStarted = true;
		if (onTaskStarted != null)
		{
			onTaskStarted();
		}
	}

	#endregion

	/// <summary>
	/// The survivor stopped working without finishing (unassigned, ordered elsewhere, or done).
	/// </summary>
	public void WorkStopped()
	{
		if (!isStarted)
		{
			return;
		}
		isStarted = false;
		if (onTaskEnded != null)
		{
			onTaskEnded();
		}
	}

	/// <summary>
	/// Records the assignment made by TaskManager.
	/// </summary>
	public void Assigned(Survivor survivor, MapPosition performPosition, RegionObject usedRegionObject, bool manually)
	{
		assignedToUid = survivor.Uid;
		this.performPosition = performPosition;
		usedRegionObjectUid = usedRegionObject == null ? -1 : usedRegionObject.Uid;
		manuallyAssigned = manually;
		if (usedRegionObject != null)
		{
			usedRegionObject.AssignedTask = this;
		}
	}

	/// <summary>
	/// Clears the assignment made by TaskManager and frees the used object.
	/// </summary>
	public void Unassigned()
	{
		WorkStopped();
		RegionObject usedObject = UsedRegionObject;
		if (usedObject != null && usedObject.AssignedTask == this)
		{
			usedObject.AssignedTask = null;
		}
		assignedToUid = -1;
		usedRegionObjectUid = -1;
		performPosition = null;
		manuallyAssigned = false;
	}

	/// <summary>
	/// Plays the completion sound and removes the finished task.
	/// </summary>
	protected void TaskComplete()
	{
		Survivor doer = AssignedTo;
		if (!string.IsNullOrEmpty(CompleteSound) && doer != null)
		{
			GameManager.Instance.SoundManager.PlayClipAtPoint(CompleteSound, doer.WorldPosition);
		}
		GameState.Instance.tasks.RemoveTask(this, false);
	}

	protected void GainSkill(Survivor doer, float work)
	{
		doer.GainSkillExperience(work, Skillset);
	}

	/// <summary>
	/// An object can be used when no other assigned task holds it.
	/// </summary>
	protected bool IsObjAvailableForTask(RegionObject obj)
	{
		return obj.AssignedTask == null || obj.AssignedTask == this;
	}
}
