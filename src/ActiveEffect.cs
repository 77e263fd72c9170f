using System;

[Serializable]
public class ActiveEffect : GameObjectBase {
    protected string typeId;
    protected float createTime;
    protected float endTime;

    public ActiveEffect(string typeId, float duration) : base(EntityTypeGetter<EffectType>.GetEntityType(typeId).Name, AllObjects.GameObjectType.Effect) {
        this.typeId = typeId;

        // Not going to use createTtime for the time being, but keep it in save files for in case we need it later.
        createTime = GameManager.Instance.TimeManager.GameTime;

        ExtendDuration(duration);

        if (duration <= 0f) {
            // Makes sure no accidental expiration.
            endTime = -1f;
        }
    }

    public string Sprite {
        get {
            return Type.Sprite;
        }
    }

    public virtual EffectType Type {
        get {
            return EntityTypeGetter<EffectType>.GetEntityType(typeId);
        }
    }

    public override TypeBase TypeBase {
        get {
            return Type;
        }
    }

    public float EndTime {
        get {
            return endTime;
        }
    }

    /// <summary>
    /// An EndTime of zero or less means the effect is permanent.
    /// </summary>
    public bool Expires {
        get {
            return EndTime > 0f;
        }
    }

    public void ExtendDuration(float duration) {
        // Resets the end from now rather than adding to the old end time.
        endTime = GameManager.Instance.TimeManager.GameTime + duration;
    }
}
