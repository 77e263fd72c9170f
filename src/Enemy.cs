/*
 * Enemy creature whose stats and presentation come from its EnemyType, looked up by typeId on
 * every access rather than stored. On top of the type it applies a difficulty multiplier to
 * damage, half a tile of extra range and faster movement in two config modes, and it adds loot and
 * plays a sound on death. The ICombatant members are implemented explicitly, each one forwarding
 * to the inherited Creature member of the same name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Enemy : Creature, ICombatant, IIdentifiable, IInfoSlab, IDisplayName {
    /// <summary>
    /// Shared by every Enemy instance; each constructor takes the current value as uid and then
    /// increments it, so ids run 0, 1, 2 in creation order.
    /// </summary>
    static long enemyNextId = 0;
    private string typeId;

    public Enemy(string typeId, Vector3 worldPosition) : base(EntityTypeGetter<EnemyType>.GetEntityType(typeId).Name, worldPosition) {
        this.typeId = typeId;
        // Health is set after typeId because MaxHealth reads the type through typeId.
        this.health = MaxHealth;
        uid = enemyNextId;
        enemyNextId++;
    }
    
    #region Properties
    /// <summary>
    /// Example: Type.Damage 10 with an EnemyDamage multiplier of 1.5 gives 15.
    /// </summary>
    public float Damage { get { return (Type.Damage * GameState.Instance.difficulty.GetDifficultyMultiplier(GameDifficulty.DifficultySetting.EnemyDamage)); } }
    /// <summary>
    /// Example: a type range of 3 becomes 3.5.
    /// </summary>
    public float Range { get { return Type.Range + 0.5f; } }
    public float AttackSpeed { get { return Type.AttackSpeed; } }
    public float Accuracy { get { return Type.Accuracy; } }
    public float Evasion { get { return Type.Evasion; } }
    public float Defense { get { return Type.Defense;} }
    public override float MaxHealth { get { return Type.BaseHealth;} }
    /// <summary>
    /// Resolved through EntityTypeGetter on each call, so every stat property repeats the lookup.
    /// </summary>
    public EnemyType Type { get { return EntityTypeGetter<EnemyType>.GetEntityType(typeId); } }
    public override TypeBase TypeBase {
        get { return Type; }
    }
    public string TypeId {
        get { return Type.Id; }
    }
    public override MyContainer<IInfoSlab> DisplayInfo {
        get {
            var result = base.DisplayInfo;
            return result;
        }
    }
    public override string AnimationController {
        get { return Type.AnimationController; }
    }
    public Dictionary<string, float> AiChances {
        get { return Type.AiChances; }
    }
    public string WeaponAnimation {
        // Fallbacks differ per property: an empty string for the animation, "melee_hit" for the
        // hit sound, and null for the attack and miss sounds.
        get { return Type.GetPropertyValue(ConfigConstants.PropertyAttackAnimation, string.Empty); }
    }
    public string WeaponAttackSound {
        get { return ((TypeBase)Type).GetPropertyValue(ConfigConstants.PropertyAttackSound, null); }
    }
    public string WeaponHitSound {
        get { return Type.GetPropertyValue(ConfigConstants.PropertyAttackHitSound, "melee_hit"); }
    }
    public string WeaponMissSound {
        get { return ((TypeBase)Type).GetPropertyValue(ConfigConstants.PropertyAttackMissSound, null); }
    }
    public string DisplayName {
        get { return Name; }
    }
    public string ModelPrefab {
        // The type's prefab name is prefixed with the enemy characters folder.
        get { return "Characters/Enemies/" + Type.ModelPrefab; }
    }
    public override float Floating {
        // The value is stored as text on the type; a missing property parses as 0.
        get { return float.Parse(Type.GetPropertyValue("floating", "0")); }
    }
    public override float WalkAnimationSpeedMultiplier {
        get { return Type.WalkAnimationSpeedMultiplier; }
    }
    public string MinimapSprite {
        get { return "minimap_enemy"; }
    }
    protected override float MaxSpeedRaw {
        // Example: MaxSpeed 4 becomes 6 when either config mode is on.
        get { return ConfigUtils.ConfMode || ConfigUtils.TrailerMode ? Type.MaxSpeed * 1.5f : Type.MaxSpeed; }
    }
    #endregion

    /// <summary>
    /// Loot and the death sound follow the base Creature death handling.
    /// </summary>
    public override void Dead() {
        base.Dead();
        GameManager.Instance.CombatManager.AddLoot(Type.Loot);
        GameManager.Instance.SoundManager.PlayInteractionClip("enemy_death");
    }


    /// <summary>
    /// Because these members are explicit, this.SetDestination and the other calls resolve to the
    /// class members, not back to the interface.
    /// </summary>
    bool ICombatant.SetDestination(MapPosition target, int distance) {
        return this.SetDestination(target, distance);
    }
    bool ICombatant.SetDestination(MapPosition target, int distance, bool direct) {
        return this.SetDestination(target, distance, direct);
    }
    bool ICombatant.SetDestinationObject(RegionObject target, int distance) {
        return this.SetDestinationObject(target, distance);
    }
    bool ICombatant.MoveTowardsTarget(float moveTime) {
        return this.MoveTowardsTarget(moveTime);
    }
    void ICombatant.AddedToRegion(Region region) {
        this.AddedToRegion(region);
    }
    void ICombatant.Heal(float amount) {
        this.Heal(amount);
    }
    float ICombatant.Health {
        get { return this.Health; }
        set { this.Health = value; }
    }
    bool ICombatant.Incapacitated {
        get { return this.Incapacitated; }
    }
    Vector2 ICombatant.WorldPosition {
        get { return this.WorldPosition; }
    }
    List<MapPosition> ICombatant.Path {
        get { return this.Path; }
    }
    int ICombatant.GroupNumber {
        get { return this.GroupNumber; }
    }
    bool ICombatant.Moving {
        get { return this.Moving; }
        set { this.Moving = value; }
    }
    long ICombatant.Uid {
        get { return this.Uid; }
    }
    float ICombatant.AnimationSpeedNormalized {
        get { return this.AnimationSpeedNormalized; }
    }
    bool ICombatant.IsVisible {
        get { return this.IsVisible; }
    }

    /// <summary>
    /// Event accessors attach subscribers directly to the Creature events, so interface users and
    /// class users share one set of handlers.
    /// </summary>
    event Action ICombatant.onPathChanged {
        add { this.onPathChanged += value; }
        remove { this.onPathChanged -= value; }
    }
    event Action<MapPosition, MapPosition> ICombatant.onPositionChanged {
        add { this.onPositionChanged += value; }
        remove { this.onPositionChanged -= value; }
    }
    event Action ICombatant.onDeleted {
        add { this.onDeleted += value; }
        remove { this.onDeleted -= value; }
    }
    event Action ICombatant.onDisplayChanged {
        add { this.onDisplayChanged += value; }
        remove { this.onDisplayChanged -= value; }
    }

    SlabBase IInfoSlab.Prefab {
        get { return this.Prefab; }
    }
}
