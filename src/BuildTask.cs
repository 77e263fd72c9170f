/*
 * Serializable task whose constructor only hands its blueprint and construction object to
 * RegionObjectTask.
 */
using UnityEngine;

[System.Serializable]
public class BuildTask : RegionObjectTask
{
    public BuildTask(Blueprint blueprint, ConstructionObject obj)
        : base(blueprint, obj)
    {
        
    }
}
