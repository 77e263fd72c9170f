/*
 * A GenericTask bound to one region object. The object is stored as a region id plus an object uid
 * and looked up again in global state on every access. The public constructor builds the task from
 * TileAction data. The protected one sets up a build task with the BuildContent and BuildCancelled
 * actions and no restrictions. Every tile of the object is a valid work position, and the object
 * is what the action is performed on. TaskCreated and TaskRemoved register and unregister the task
 * with the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable()]
public class RegionObjectTask : GenericTask
{
    /// <summary>
    /// A uid rather than a reference; RegionObject resolves it through allObjects each time.
    /// </summary>
    private long regionObjectUid;

    private string regionId;

    protected string taskSound;
    protected string completeSound;
    protected string ongoingPrefab;

    public RegionObjectTask(TileAction action, RegionObject obj)
        : base(
            action.GroupId,
            action.Action,
            null,
            action.WorkCost,
            action.Label,
            action.Restrictions,
            action.Sprite)
    {
        this.regionId = obj.Region.Id;
        this.regionObjectUid = obj.Uid;
        // Computed once here, so the object must already be resolvable by uid when the task is
        // constructed.
        displayPosition = ObjectDisplayPosition;

        taskSound = action.TaskSound;
        completeSound = action.TaskDoneSound;
        ongoingPrefab = action.OngoingPrefab;
    }

    protected RegionObjectTask(Blueprint blueprint, ConstructionObject obj)
        : base("build", new TaskAction("BuildContent"), new TaskAction("BuildCancelled"), blueprint.Type.WorkCost, blueprint.Type.Verb, new Dictionary<string, string>(), null)
    {
        regionId = obj.Region.Id;
        regionObjectUid = obj.Uid;
        displayPosition = ObjectDisplayPosition;
    }

    public Region Region { get { return GameState.Instance.regions.GetRegion(regionId); } }

    public RegionObject RegionObject
    {
        get { return GameState.Instance.allObjects.GetRegionObject(regionObjectUid); }
    }

    public MapPosition ObjectDisplayPosition
    {
        // First throws if none of the object's tiles renders.
        get { return RegionObject.TilePositions.First(x => RegionObject.ShouldRenderAt(x)); }
    }

    #region implemented abstract members of GenericTask

    public override object PerformObject
    {
        get
        {
            return RegionObject;
        }
    }

    public override string Sound
    {
        get
        {
            // An empty or null configured sound falls back to the base sound; CompleteSound below
            // follows the same rule.
            return string.IsNullOrEmpty(taskSound) ? base.Sound : taskSound;
        }
    }

    public override string CompleteSound
    {
        get
        {
            return string.IsNullOrEmpty(completeSound) ? base.CompleteSound : completeSound;
        }
    }

    public override string OngoingPrefab
    {
        get
        {
            return ongoingPrefab;
        }
    }

    public override Dictionary<MapPosition, RegionObject> GetTaskPosition(Survivor doer)
    {
        Dictionary<MapPosition, RegionObject> positions = new Dictionary<MapPosition, RegionObject>();
        // Every tile the object covers is offered, all mapping to the same object.
        foreach (MapPosition position in RegionObject.TilePositions)
        {
            positions[position] = RegionObject;
        }
        return positions;
    }

    public override void TaskRemoved()
    {
        // Guards against the lookup returning null once the object has gone, and still runs the
        // base removal.
        if (RegionObject != null) RegionObject.RemoveTask(this);
        base.TaskRemoved();
    }

    public override void TaskCreated()
    {
        base.TaskCreated();
        // There is no null guard here, so the object must exist when the task is created.
        RegionObject.AddTask(this);
    }

    #endregion
}
