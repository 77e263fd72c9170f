/*
 * Keeps per-region indexes of region objects, which themselves live in the global object list.
 * Objects are listed by type id, by tag, by the object a construction will become, and by whether
 * the type has effects. Creation adds the object to the global list, registers it on each of its
 * tiles, indexes it, then raises the static added event. Removal unindexes it, deletes it from the
 * global list and raises the removed event. The constructor rebuilds the indexes from the global
 * list, and the lookups hand out the live index lists themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class RegionObjectManager
{
    /// <summary>
    /// Static, so these events are shared by every region's manager. The region is passed along so
    /// that listeners can tell which region changed.
    /// </summary>
    public static event Action<Region, RegionObject> regionObjectAdded;
    public static event Action<Region, RegionObject> regionObjectRemoved;
    /// <summary>
    /// Scans every region object in the game on each read, instead of using the indexes.
    /// </summary>
    public IEnumerable<RegionObject> ObjectsInRegion { get { return GameState.Instance.allObjects.GetAllObjectsOfType<RegionObject>(AllObjects.GameObjectType.RegionObject).Where(x => x.Region == region); } }
    public List<RegionObject> ObjectsWithEffects { get; private set; }
    private Region region;
	private Dictionary<string, List<RegionObject>> objectByType = new Dictionary<string, List<RegionObject>>();
    private Dictionary<string, List<RegionObject>> constructionObjectByType = new Dictionary<string, List<RegionObject>>();
    private Dictionary<string, List<RegionObject>> objectByTag = new Dictionary<string, List<RegionObject>>();

    public RegionObjectManager(Region region)
    {
        this.region = region;

        ObjectsWithEffects = new List<RegionObject>();

		objectByType = new Dictionary<string, List<RegionObject>>();
        constructionObjectByType = new Dictionary<string, List<RegionObject>>();

        objectByTag = new Dictionary<string, List<RegionObject>>();

        // Rebuilds the indexes from objects that already exist for this region, for example after
        // the state is restored. No added events are raised here.
        foreach (RegionObject regionObj in GameState.Instance.allObjects.GetAllObjectsOfType<RegionObject>(AllObjects.GameObjectType.RegionObject))
        {
            if (regionObj.Region != region) 
                continue;
            AddObjectToManager(regionObj);
        }
    }

    public ConstructionObject CreateConstructionObject(Blueprint blueprint, MapPosition position)
    {
        ConstructionObject constructionObject = ConstructionObject.Create(region.Id, blueprint.Type, position);
        RegionObjectCreated(constructionObject);
        return constructionObject;
    }

    /// <summary>
    /// The original is destroyed before the new object is created, so the tiles are already clear
    /// when the new object registers on them.
    /// </summary>
    public RegionObject ReplaceRegionObject(RegionObject original, string newObjTypeId, MapPosition position)
    {
        if (original != null)
            original.DestroyObject();
        return CreateRegionObject(newObjTypeId, position);
    }

    public RegionObject CreateRegionObject(string newObjTypeId, MapPosition position)
    {
        RegionObject regionObject = RegionObjectType.Create(region.Id, newObjTypeId, position);
        RegionObjectCreated(regionObject);
        return regionObject;
    }

    /// <summary>
    /// The object is built before the checks. If it lies partly outside the region or overlaps an
    /// occupying object, it is returned as null and never registered, and no attributes are rolled
    /// for it.
    /// </summary>
    public RegionObject AddRegionGenerationObject(RegionObjectType objType, MapPosition position)
    {
        RegionObject obj = objType.Create(region.Id, position);
        if (!obj.IsInBounds)
            return null;
        foreach (RegionTile tile in obj.Tiles)
        {
            // World objects clash only with world objects and buildings only with buildings. Any
            // other type is blocked by both an existing region object and a resource.
            if (objType.IsWorld && tile.WorldObject != null)
                return null;
            if (objType.IsBuilding && tile.Building != null)
                return null;
            if (!objType.IsBuilding && tile.RegionObject != null)
                return null;
            if (!objType.IsBuilding && tile.Resource != null)
                return null;
        }
        obj.GenerateAttributes();
        RegionObjectCreated(obj);
        return obj;
    }

    public void RemoveRegionObject(RegionObject obj)
    {
        RemoveObjectFromManager(obj);
        GameState.Instance.allObjects.DeleteObject(obj);

        if (regionObjectRemoved != null)
            regionObjectRemoved(region, obj);
    }
    
    /// <summary>
    /// Creates and stores an empty list for an unknown id. The same live list is returned each
    /// time, so callers see later additions and any change they make edits the index.
    /// </summary>
    public List<RegionObject> GetObjectsOfType(string typeId)
    {
        if (!objectByType.ContainsKey(typeId))
            objectByType[typeId] = new List<RegionObject>();
        return objectByType[typeId];
    }

    public List<RegionObject> GetObjectsWithTag(string tag)
    {
        if (!objectByTag.ContainsKey(tag))
            objectByTag[tag] = new List<RegionObject>();
        return objectByTag[tag];
    }

    public List<RegionObject> GetConstructionObjectsOfType(string typeId)
    {
        if (!constructionObjectByType.ContainsKey(typeId))
            constructionObjectByType[typeId] = new List<RegionObject>();
        return constructionObjectByType[typeId];
    }

    public List<RegionObject> GetObjectsWithAction(string actionId)
    {
        List<RegionObject> result = new List<RegionObject>();
        foreach (RegionObject obj in ObjectsInRegion)
            if (obj.Type.CommandIds.Contains(actionId))
                result.Add(obj);
        return result;
    }

    public List<RegionObject> GetObjectsFiltered(Func<RegionObject, bool> filter)
    {
        List<RegionObject> result = new List<RegionObject>();
        foreach (RegionObject obj in ObjectsInRegion)
            if (filter(obj))
                result.Add(obj);
        return result;
    }

    private void RegionObjectCreated(RegionObject obj)
    {
        GameState.Instance.allObjects.AddObject(obj);

        foreach (RegionTile tile in obj.Tiles)
            tile.AddObject(obj);

        AddObjectToManager(obj);

        if (regionObjectAdded != null)
            regionObjectAdded(region, obj);
    }

    /// <summary>
    /// Only types with at least one effect are tracked in ObjectsWithEffects.
    /// </summary>
    private void AddObjectToManager(RegionObject obj)
    {
        AddObjectByType(obj);
        if (obj.Type.Effects.Count > 0)
            ObjectsWithEffects.Add(obj);
    }

    private void RemoveObjectFromManager(RegionObject obj)
    {
        RemoveObjectByType(obj);
        ObjectsWithEffects.Remove(obj);
    }

    void AddObjectByType(RegionObject obj)
    {
        GetObjectsOfType(obj.Type.Id).Add(obj);
        // Only tags whose value is true index the object.
        foreach (KeyValuePair<string, bool> pair in obj.Type.Tags)
            if (pair.Value)
                GetObjectsWithTag(pair.Key).Add(obj);
        // Construction sites are also listed under the id of the object they will produce, besides
        // their own type id.
        if (obj is ConstructionObject)
            GetConstructionObjectsOfType((obj as ConstructionObject).BlueprintType.ConstructedObject.Id).Add(obj);
    }

    void RemoveObjectByType(RegionObject obj)
    {
        GetObjectsOfType(obj.Type.Id).Remove(obj);
        // Removal goes through every tag key, true or not. Removing from a list that lacks the
        // object does nothing.
        foreach (string tag in obj.Type.Tags.Keys)
            GetObjectsWithTag(tag).Remove(obj);
        if (obj is ConstructionObject)
            GetConstructionObjectsOfType((obj as ConstructionObject).BlueprintType.ConstructedObject.Id).Remove(obj);
    }
}
