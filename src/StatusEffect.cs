using System;

[Serializable]
public class StatusEffect : GameObjectBase {
	protected string typeId;
	
	protected float duration;

	public StatusEffect(string typeId, float duration) : base(EntityTypeGetter<StatusEffectType>.GetEntityType(typeId).Name, AllObjects.GameObjectType.Effect) {
		this.typeId = typeId;
		// The real duration is calculated in combat for combat effects. -1 is for infinite duration.
		this.duration = duration;
	}

	public virtual StatusEffectType Type {
		get {
			return EntityTypeGetter<StatusEffectType>.GetEntityType(typeId);
		}
	}

	public override TypeBase TypeBase {
		get {
			return Type;
		}
	}

	public float Duration {
		get {
			return duration;
		}
	}

	public bool Expires {
		get {
			// Zero or -1 both mean the effect never expires.
			return duration > 0f;
		}
	}
}
