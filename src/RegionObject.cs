/*
 * Defines the abstract base for objects placed on region tiles and a small effect record tied to
 * them. An object keeps only ids (its type, its region and its task uids) and looks up the live
 * type, region, tiles and tasks through the global game state each time they are read. Its state
 * is a dictionary of named float attributes. Writes to that dictionary go through AttributeChanged
 * or AttributesChanged, which raise the display events and notify the game manager. Lazily rolled
 * offset, tint and sprite variant are cached in fields, so each is picked once per object.
 * Destroying an object takes it off its tiles and out of its region's manager, and updates
 * achievement progress for certain types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;

[Serializable]
public abstract class RegionObject : GameObjectBase
{
    /// <summary>
    /// Marked NonSerialized so that listeners such as views are not saved with the object. After a
    /// load the event starts with no subscribers.
    /// </summary>
    [field: NonSerialized]
    public event Action onDisplayChange;
    [field: NonSerialized]
    public event Action onDisplayInfoChange;

    protected string typeId;
    public string Sprite { get { return GetCurrentSprite(); } }
    public virtual RegionObjectType Type { get { return EntityTypeGetter<RegionObjectType>.GetEntityType(typeId); } }
    public override TypeBase TypeBase { get { return Type; } }
    public bool IsTaskActive { get { return Task != null; } }
    public bool IsDestoyed { get; private set; }
    /// <summary>
    /// Tasks are stored as uids, with -1 meaning none, and are resolved on each read. A saved
    /// object therefore never holds a direct task reference.
    /// </summary>
    protected long taskUid = -1L;
    protected long assignedTaskUid = -1L;
    protected string regionId;
    protected float createTime;
    /// <summary>
    /// Only 0 and 90 are ever written here, through Rotation.
    /// </summary>
    protected int rotated = 0;
    /// <summary>
    /// -1 means no sprite variant has been picked yet. See GetCurrentSprite.
    /// </summary>
    protected int spriteIndex = -1;
    protected Dictionary<string, float> attributes = new Dictionary<string, float>();
    private SerializedVector2 offset;
    private SerializedColor tint;

    public abstract IEnumerable<MapPosition> TilePositions { get; }
    public abstract MapPosition BasePosition { get; }
    public abstract Vector3 CenterWorldPosition { get; }
    public abstract Vector3 CenterWorldPositionForBottomLeftPivot { get; }
    public abstract IEnumerable<MyEdge> GetEdges();
    public abstract IEnumerable<Vector2> GetCorners();
    public abstract bool ShouldRenderAt(MapPosition position);
    public virtual IEnumerable<IInfoSlab> DisplayInfos
    {
        get
        {
            // Each attribute becomes a slab whose text is rebuilt from the pair when displayed,
            // for example key "age" and value 3.6 give "Age: 4". The "0" format rounds the value
            // to a whole number.
            return attributes.Select(att => new UpdatingString(() => Utils.CapitalizeWord(att.Key) + ": " + att.Value.ToString("0"))).Cast<IInfoSlab>();
        }
    }

    public Region Region
    {
        get
        {
            return GameState.Instance.regions.GetRegion(regionId);
        }
    }

    public virtual bool IsDestructible
    {
        get
        {
            return Type.IsDestructible;
        }
    }

    public virtual bool HasUpdateAction
    {
        get
        {
            return Type.OnUpdate.Count > 0;
        }
    }

    public virtual bool IsInteractive
    {
        get
        {
            return !Type.IsPassable;
        }
    }

    public virtual string MinimapColor
    {
        get
        {
            return Type.MinimapColor;
        }
    }

    public bool Rotation
    {
        get
        {
            return rotated == 90;
        }

        set
        {
            rotated = value ? 90 : 0;
        }
    }

    public TaskBase Task
    {
        get { return taskUid < 0L ? null : GameState.Instance.allObjects.GetTask(taskUid); }
        protected set { taskUid = (value == null ? -1L : value.Uid); }
    }

    public TaskBase AssignedTask
    {
        get { return assignedTaskUid < 0L ? null : GameState.Instance.allObjects.GetTask(assignedTaskUid); }
        set { assignedTaskUid = (value == null ? -1L : value.Uid); }
    }

    /// <summary>
    /// Builds a new list on each call. An entry is null for any position the region has no tile
    /// for, which is the case IsInBounds tests.
    /// </summary>
    public IEnumerable<RegionTile> Tiles
    {
        get 
        {
            List<RegionTile> tiles = new List<RegionTile>();
            foreach (MapPosition position in TilePositions)
                tiles.Add(GameState.Instance.regions.GetRegion(regionId).GetTile(position));
            return tiles;
        }
    }

    public bool IsInBounds
    {
        get
        {
            foreach (MapPosition position in TilePositions)
                if (GameState.Instance.regions.GetRegion(regionId).GetTile(position) == null)
                    return false;
            return true;
        }
    }

    public RegionObject(string regionId, string typeId) : base(EntityTypeGetter<RegionObjectType>.GetEntityType(typeId).Name, AllObjects.GameObjectType.RegionObject)
    {
        this.typeId = typeId;
        this.regionId = regionId;
        createTime = GameManager.Instance.TimeManager.GameTime;
        IsDestoyed = false;
    }

    /// <summary>
    /// Returns NaN rather than throwing when the attribute is absent. DoesMeetRequirement passes
    /// that NaN on to the condition check.
    /// </summary>
    public float GetAttribute(string att)
    {
        if (!attributes.ContainsKey(att))
            return float.NaN;
        return attributes[att];
    }

    /// <summary>
    /// Clears the stored task whatever task is passed in.
    /// </summary>
    public void RemoveTask(TaskBase task)
    {
        Task = null;
    }

    /// <summary>
    /// Passing null clears the task without logging. Only replacing an existing task with a
    /// non-null one logs an error.
    /// </summary>
    public void AddTask(TaskBase task)
    {
        if (Task != null && task != null) Debug.LogError("Replacing RegionObject task with a new one although already exists: " + Name);
        Task = task;
    }

    public IEnumerable<RegionTile> BlockingPositions { get { return Tiles.Where(x => !IsPassable(x.position)); } }

    public SerializedVector2 Offset
    {
        // The first read rolls the offset once and caches it in the field. Later reads, including
        // reads after the field is restored, keep the same value.
        get
        {
            if (offset == null)
            {
                if (!string.IsNullOrEmpty(Type.Offset))
                {
                    // Type.Offset holds two range strings separated by a comma, one for X and one
                    // for Y, and each is rolled independently.
                    string[] parts = Type.Offset.Split(',');
                    float randomFromRangeFloatX = ConfigUtils.GetRandomFromRangeFloat(parts[0]);
                    float randomFromRangeFloatY = ConfigUtils.GetRandomFromRangeFloat(parts[1]);
                    offset = new SerializedVector2(randomFromRangeFloatX, randomFromRangeFloatY);
                }
                else
                    offset = new SerializedVector2(0.0f, 0.0f);
            }
            return offset;
        }
    }

    public SerializedColor Tint
    {
        get
        {
            // When the type has no tint, nothing is cached and null is returned on every read.
            if (tint == null)
            {
                if (string.IsNullOrEmpty(Type.Tint))
                    return null;
                tint = ConfigUtils.GenerateRandomColor(Type.Tint);
            }
            return tint;
        }
    }

    public bool DoesMeetRequirement(string key, string val, out string reason)
    {
        float num = GetAttribute(key);
        if (!ConfigUtils.CheckCondition(key, num, val, out reason))
            return false;
        return true;
    }

    public virtual bool IsPassable(MapPosition position)
    {
        return Type.IsPassable;
    }

    public virtual bool IsShotBlocking(MapPosition position)
    {
        return Type.IsShotBlocking;
    }

    /// <summary>
    /// Tiles are cleared first, while the region can still be looked up. Removing the object from
    /// the manager then also deletes it from the global object list.
    /// </summary>
    public void DestroyObject()
    {
        foreach (RegionTile tile in Tiles)
            tile.RemoveObject(this);
        GameState.Instance.regions.GetRegion(regionId).objects.RemoveRegionObject(this);
        IsDestoyed = true;

        // By this point the object has already left its own region's type list. Progress is set to
        // minus the count of same-kind objects still in the base region, for example -3 when three
        // trees remain there.
        if (Type.Id == "tree")
        {
            var count = GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType("tree").Count;
            GameState.Instance.achievementsManager.SetAchievementProgress(AchievementsManager.AchievementIdChopAllTrees, -count);
        }
        else if (Type.Id == "metals" || Type.Id == "minerals")
        {
            var count = GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType("metals").Count + GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType("minerals").Count;
            GameState.Instance.achievementsManager.SetAchievementProgress(AchievementsManager.AchievementIdMineAllResources, -count);
        }
        else if (Type.Id == "debris")
        {
            var count = GameState.Instance.regions.BaseRegion.objects.GetObjectsOfType("debris").Count;
            GameState.Instance.achievementsManager.SetAchievementProgress(AchievementsManager.AchievementIdSearchAllDebris, -count);
        }
    }

    /// <summary>
    /// Age is measured in game time. For example, an object created at 10 is destroyed when
    /// lifetime is 15 and the time is now 25, because the equality is enough.
    /// </summary>
    public void DestroyIfOlderThan(float lifetime)
    {
        if (GameManager.Instance.TimeManager.GameTime - createTime >= lifetime)
            DestroyObject();
    }

    public void GenerateAttributes()
    {
        foreach (string att in Type.GeneratedAttributes)
            attributes[att] = Type.GenerateAttribute(att);
        AttributesChanged();
    }

    /// <summary>
    /// Attributes are rolled from the blueprint, not the type. Each comma-separated id in
    /// GeneratedTasks is looked up as a command of this object's type and queued as a task on this
    /// object.
    /// </summary>
    public void GenerateAttributes(BlueprintType blueprint)
    {
        foreach (string key in blueprint.GeneratedAttributes)
            attributes[key] = blueprint.GenerateAttribute(key);

        if (!string.IsNullOrEmpty(blueprint.GeneratedTasks))
        {
            foreach (string taskId in blueprint.GeneratedTasks.Split(','))
            {
                TileAction tileAction = Type.GetCommand(taskId) as TileAction;
                GameState.Instance.tasks.CreateObjectTask(tileAction, this);
            }
        }
        AttributesChanged();
    }

    /// <summary>
    /// An exception thrown by the action is logged and turned into a null result, so a failing
    /// action does not stop callers such as DelayedOnAttributesChanged.
    /// </summary>
    public Action PerformUpdateAction(UpdateAction action, float time)
    {
        try
        {
            System.Action result = ActionUtils.PerformAction<Action>(action.DoAction, this, action, time);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return null;
        }
    }

    /// <summary>
    /// Expects alternating key and range parts separated by '~', for example "a~R1~b~R2" sets a
    /// from range R1 and b from range R2. Existing keys are overwritten.
    /// </summary>
    public void GenerateConvertAttributes(string convertAttributesStr)
    {
        string[] parts = convertAttributesStr.Split('~');
        for (int i = 0; i < parts.Length; i += 2)
        {
            string key = parts[i];
            float randomFromRange = ConfigUtils.GetRandomFromRangeFloat(parts[i + 1]);
            attributes[key] = randomFromRange;
        }
        AttributesChanged();
    }

    /// <summary>
    /// The attribute must already exist, because the dictionary indexer throws on a missing key.
    /// The replacement is returned as a deferred action and is not run here. When it runs, it
    /// destroys this object, creates newObjId at BasePosition and applies the convert attributes to
    /// the new object.
    /// </summary>
    public Action ConvertOnAttribute(string convertAttributesStr, float deltaTime, string newObjId, string attr, string value)
    {
        if (!ConfigUtils.CheckCondition(attributes[attr], value))
            return null;

        return delegate
        {
            RegionObject newObj = GameState.Instance.regions.GetRegion(regionId).objects.ReplaceRegionObject(this, newObjId, BasePosition);
            if (!string.IsNullOrEmpty(convertAttributesStr))
                newObj.GenerateConvertAttributes(convertAttributesStr);
        };
    }

    /// <summary>
    /// Rate per unit time is value times the effect multiplier for every tag key of the type. For
    /// example, value "2" with one tag multiplier of 1.5 and deltaTime 0.5 adds 1.5, and the sum is
    /// then clamped to [min, max]. Change events fire only if the clamped value differs from the
    /// old one. The method always returns null.
    /// </summary>
    public Action GainAttribute(float deltaTime, string att, string value, string min, string max)
    {
        if (!attributes.ContainsKey(att))
            return null;
        float old = attributes[att];
        float num = float.Parse(value);
        foreach (string key in Type.Tags.Keys)
        {
            string str = string.Format("tag_{0}_gainattribute_{1}", key, att);
            num *= GameState.Instance.effectManager.GetMultiplier(str);
        }
        attributes[att] = Mathf.Clamp(attributes[att] + deltaTime * num, float.Parse(min), float.Parse(max));
        if (old != attributes[att])
            AttributeChanged(att);
        return null;
    }

    /// <summary>
    /// The ValueNA marker deletes the attribute instead of storing a number. A change event fires
    /// in either case.
    /// </summary>
    public void SetAttribute(string attribute, string value)
    {
        if (value == ConfigConstants.ValueNA)
            attributes.Remove(attribute);
        else
            attributes[attribute] = float.Parse(value);
        AttributeChanged(attribute);
    }

    public virtual bool CanBuildInTile(MapPosition position)
    {
        return Type.IsResource || Type.IsBuilding;
    }

    public virtual List<IEnumerable<string>> GenerateEnemies()
    {
        return new List<IEnumerable<string>>();
    }

    /// <summary>
    /// Runs every currently available attribute-change action with time 0. Any action they return
    /// is dropped.
    /// </summary>
    public void DelayedOnAttributesChanged()
    {
        foreach (UpdateAction action in Type.OnAttributeChange)
        {
            if (!action.IsAvailable(this))
                continue;
            PerformUpdateAction(action, 0.0f);
        }
    }

    private string GetCurrentSprite()
    {
        string[] spriteSet = Type.DynamicSprite.GetCurrentSprite(attributes);
        // The variant index is picked only once. If a later sprite set is shorter than the one it
        // was picked from, a new index is picked from the current set.
        if (spriteIndex < 0 || spriteIndex >= spriteSet.Length)
            spriteIndex = UnityEngine.Random.Range(0, spriteSet.Length);

        return spriteSet[spriteIndex];
    }

    /// <summary>
    /// Raises the info event first, then informs the game manager. AttributeChanged also ends up
    /// here.
    /// </summary>
    protected void AttributesChanged()
    {
        if (onDisplayInfoChange != null)
            onDisplayInfoChange();
        GameManager.Instance.ObjectAttributeChanged(this);
    }

    protected void AttributeChanged(string att)
    {
        // The sprite only needs a redraw when the changed attribute is one the dynamic sprite
        // depends on.
        if (Type.DynamicSprite.AffectingAttributes.Contains(att) && onDisplayChange != null)
            onDisplayChange();
        AttributesChanged();
    }
}

/// <summary>
/// Pairs an effect type with attribute requirements read from config.
/// </summary>
public class RegionObjectEffect
{
    public EffectType Effect { get; private set; }
    public Dictionary<string, string> Requirements { get; private set; }

    public RegionObjectEffect(ConfigEntity config)
    {
        this.Effect = EntityTypeGetter<EffectType>.GetEntityType(config.GetValue(ConfigConstants.PropertyEffect));
        this.Requirements = ConfigUtils.ParseDictionary<string>(config, ConfigConstants.PropertyRequirements);
    }

    /// <summary>
    /// Every requirement must hold on the object, so an empty set of requirements passes. The
    /// reason text is discarded.
    /// </summary>
    public bool DoesMeetRequirements(RegionObject obj)
    {
        string reason;
        foreach (var pair in Requirements)
            if (!obj.DoesMeetRequirement(pair.Key, pair.Value, out reason))
                return false;
        return true;
    }
}
