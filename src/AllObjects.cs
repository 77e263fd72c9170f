using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Registry of the game's objects by uid: survivors, region objects and effects (filed by their
/// GameObjectType) and tasks. It is saved with GameState, so objects and tasks that refer to each
/// other by uid find each other again after loading.
/// </summary>
[Serializable]
public class AllObjects
{
    public enum GameObjectType
    {
        Creature,
        RegionObject,
        Effect
    }

    Dictionary<GameObjectType, Dictionary<long, GameObjectBase>> objects = new Dictionary<GameObjectType, Dictionary<long, GameObjectBase>>();
    Dictionary<long, TaskBase> tasks = new Dictionary<long, TaskBase>();

    public AllObjects()
    {
        foreach (GameObjectType type in Enum.GetValues(typeof(GameObjectType)))
        {
            objects[type] = new Dictionary<long, GameObjectBase>();
        }
    }

    public void AddObject(GameObjectBase obj)
    {
        objects[obj.ObjectType][obj.Uid] = obj;
    }

    public void DeleteObject(GameObjectBase obj)
    {
        objects[obj.ObjectType].Remove(obj.Uid);
    }

    public IEnumerable<T> GetAllObjectsOfType<T>(GameObjectType type) where T : GameObjectBase
    {
        return objects[type].Values.OfType<T>();
    }

    /// <summary>
    /// Null when no region object has this uid (e.g. -1 for none).
    /// </summary>
    public RegionObject GetRegionObject(long uid)
    {
        GameObjectBase obj;
        return objects[GameObjectType.RegionObject].TryGetValue(uid, out obj) ? obj as RegionObject : null;
    }

    /// <summary>
    /// Null when no survivor has this uid (e.g. -1 for none).
    /// </summary>
    public Survivor GetSurvivor(long uid)
    {
        GameObjectBase obj;
        return objects[GameObjectType.Creature].TryGetValue(uid, out obj) ? obj as Survivor : null;
    }

    public void AddTask(TaskBase task)
    {
        tasks[task.Uid] = task;
    }

    public void DeleteTask(TaskBase task)
    {
        tasks.Remove(task.Uid);
    }

    public IEnumerable<TaskBase> AllTasks
    {
        get { return tasks.Values; }
    }

    /// <summary>
    /// Null when the task has been removed or the uid is -1.
    /// </summary>
    public TaskBase GetTask(long uid)
    {
        TaskBase task;
        return tasks.TryGetValue(uid, out task) ? task : null;
    }

    public void OnGameLoaded()
    {
        foreach (var typeObjects in objects.Values)
        {
            foreach (GameObjectBase obj in typeObjects.Values.ToList())
            {
                obj.OnGameLoaded();
            }
        }
    }
}
