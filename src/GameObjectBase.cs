using System;

/// <summary>
/// Base of every saved world entity (creatures, region objects, effects): a unique id from
/// GameState, a display name and the category AllObjects files it under.
/// </summary>
[Serializable]
public abstract class GameObjectBase
{
    protected long uid;
    protected string name;
    protected AllObjects.GameObjectType objectType;

    protected GameObjectBase(string name, AllObjects.GameObjectType type)
    {
        this.uid = GameState.Instance.NextId;
        this.name = name;
        this.objectType = type;
    }

    public long Uid
    {
        get { return uid; }
    }

    public string Name
    {
        get { return name; }
    }

    public AllObjects.GameObjectType ObjectType
    {
        get { return objectType; }
    }

    public abstract TypeBase TypeBase { get; }

    /// <summary>
    /// Called on every registered object after a save has been loaded, to restore what is not saved.
    /// </summary>
    public virtual void OnGameLoaded()
    {
    }
}
