/*
 * Wraps one combatant for the length of a battle. It derives the combatant's effective stats from
 * its base stats and status effects, decides hits and cover, and runs its behaviour through a
 * state machine of attack, move and ability states. The constructor starts two per-frame
 * coroutines on a private host object: MainLoop ticks the state machine and status effects while
 * the game is unpaused, and VisibilityLoop mirrors tile visibility onto the combatant's
 * GameObject. Commands replace the active state, and the attack states call ShootAtTarget, whose
 * animation callback settles the shot through DoesHitTarget and GotHit. RemoveFromCombat stops the
 * loops and releases reservations, and Destroy removes the host object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CombatUnit : IIdentifiable, IStateOwner<CombatUnit>
{
	/// <summary>
	/// Base length of one attack cycle in seconds. ShootTime divides it by the attack speed, so a
	/// speed of 1 with no modifiers fires every 5 seconds.
	/// </summary>
	public static float AttackSpeedSeconds = 5;

	public CombatUnitAi ai;
	private ICombatant combatant;
	private CombatantScript combatantScript;
	private MonoBehaviour coroutineRunner;
	private CombatManager combatManager;
	/// <summary>
	/// Backing field for CurrentTarget; assign through the property so that targetChanged fires.
	/// </summary>
	private CombatUnit _currentTarget;
	private StateMachine<CombatUnit> stateMachine;

	public event Action<CombatUnit> targetChanged;
	public event Action<MapPosition, MapPosition> onPositionChanged;

	/// <summary>
	/// lastTarget, totalAttacks and attackHitDiff are the streak state DoesHitTarget uses to keep
	/// hits near the expected rate against one target, and all three are reset when the target
	/// changes.
	/// </summary>
	[SerializeField]
	private CombatUnit lastTarget;
	[SerializeField]
	private float totalAttacks;
	[SerializeField]
	private float attackHitDiff;

	// Status effects
	private static StatusEffect _meleeVsRangedEffect;
	private static StatusEffect _rangedAdacentEffect;
	private static StatusEffect _flankingEffect;

	/// <summary>
	/// Units currently in an attack state against this one; RemoveFromCombat cancels each of their
	/// commands.
	/// </summary>
	private HashSet<CombatUnit> attackedBy = new HashSet<CombatUnit>();
	/// <summary>
	/// Use count per ability for this combat, compared with MaxUses in IsAbilityAvailable and
	/// walked by RemoveUsedItems.
	/// </summary>
	private Dictionary<AbilityType, int> abilityUses = new Dictionary<AbilityType, int>();

	/// <summary>
	/// Empty component that only runs this unit's coroutines, because CombatUnit is not itself a
	/// MonoBehaviour.
	/// </summary>
	private class CoroutineHost : MonoBehaviour
	{
	}

	public CombatUnit(CombatantScript combatantScript, CombatManager combatManager)
	{
		this.combatManager = combatManager;
		this.combatantScript = combatantScript;
		this.combatant = combatantScript.Combatant;

		// The unit starts idle, and commands later swap in other states.
		stateMachine = new StateMachine<CombatUnit>(new CombatUnitStateIdle(this));

		StatusEffects = new CombatStatusEffects(this, combatManager);

		// StartCoroutine runs each coroutine up to its first yield at once, so VisibilityLoop
		// reads the region and combatantScript right here and the fields above must already be
		// set.
		coroutineRunner = new GameObject("CombatUnit-" + combatant.Name).AddComponent<CoroutineHost>();
		coroutineRunner.StartCoroutine(MainLoop());
		coroutineRunner.StartCoroutine(VisibilityLoop());

		// Visible tiles are recomputed whenever the combatant moves; Destroy detaches this
		// handler.
		combatant.onPositionChanged += PositionChanged;

		// Refreshes the status icons whenever effects change, and includes target-specific effects
		// only while the unit is in an attack state.
		StatusEffects.onChange += () =>
		{
			// If it's our unit showing the state that can't also be showing indicator
			UpdateStatusDisplay(IsAttacking);
		};
	}
	
	#region Properties

	public ICombatant Combatant
	{
		get
		{
			return combatant;
		}
	}

	public CombatantScript CombatantScript
	{
		get
		{
			return combatantScript;
		}
	}

	public CombatManager CombatManager
	{
		get
		{
			return combatManager;
		}
	}

	public StateMachine<CombatUnit> StateMachine { get { return stateMachine; } }
	public CombatStatusEffects StatusEffects { get; private set; } 

	public string Name { get { return combatant.Name; } }
	public string Id { get { return combatant.Id; } }

	public string DebugName { get { return Name + Id; } }

	/// <summary>
	/// Seconds between attacks, computed as AttackSpeedSeconds / (AttackSpeed × attack-speed
	/// multiplier). For example, 5 / (2 × 1.25) gives 2 seconds, so a larger multiplier shortens
	/// the cycle.
	/// </summary>
	public float ShootTime
	{
		get
		{
			float attackspeedMultiplier = StatusEffects.GetMultiplier(ConfigConstants.PropertyAttackSpeed);
			return AttackSpeedSeconds / (combatant.AttackSpeed * attackspeedMultiplier);
		}
	}
	/// <summary>
	/// Range, Accuracy, Evasion and Damage each scale the base stat by the multiplier StatusEffects
	/// reports for that property. For example, a base range of 4 with a 1.5 multiplier gives 6.
	/// </summary>
	public float Range
	{
		get
		{
			float rangeMultiplier = StatusEffects.GetMultiplier(ConfigConstants.PropertyRange);
			return combatant.Range * rangeMultiplier;
		}
	}
	public float Accuracy
	{
		get
		{
			float accuracyMultiplier = StatusEffects.GetMultiplier(ConfigConstants.PropertyAccuracy);
			return combatant.Accuracy * accuracyMultiplier;
		}
	}
	public float Evasion
	{
		get
		{
			float evadeMultiplier = StatusEffects.GetMultiplier(ConfigConstants.PropertyEvade);
			return combatant.Evasion * evadeMultiplier;
		}
	}
	public float Damage
	{
		get
		{
			float damageMultiplier = StatusEffects.GetMultiplier(ConfigConstants.PropertyDamage);
			return combatant.Damage * damageMultiplier;
		}
	}
	/// <summary>
	/// Unlike the other stats, defense adds the absolute value of the effect rather than scaling by
	/// a multiplier.
	/// </summary>
	public float Defense
	{
		get
		{
			float defenseBonus = StatusEffects.GetAbsoluteValue(ConfigConstants.PropertyDefense);
			// For example, a base defense of 10 with a +5 effect gives 15.
			return combatant.Defense + defenseBonus;
		}
	}
	public bool Incapacitated
	{
		get
		{
			return combatant.Incapacitated;
		}
	}

	public bool IsPlayerControlled
	{
		get
		{
			return IsCombatantPlayerControlled(combatant);
		}
	}

	public bool IsEnemy
	{
		get
		{
			return IsCombatantEnemy(combatant);
		}
	}

	public bool IsIdle
	{
		get
		{
			return StateMachine.IsIdle;
		}
	}

	public bool IsMoving
	{
		get
		{
			return Combatant.Moving;
		}
	}

	/// <summary>
	/// Uses the modified Range. A status effect that lifts range above 1.5 therefore turns a melee
	/// unit into a ranged one for the cover, hit-chance and special-effect rules.
	/// </summary>
	public bool IsMelee 
	{
		get
		{
			return Range <= 1.5f;
		}
	}

	/// <summary>
	/// True only in the two attack states; ability, move and close-distance states count as not
	/// attacking even when a target is set.
	/// </summary>
	public bool IsAttacking
	{
		get
		{
			return StateMachine.ActiveState is CombatUnitStateAttackChase || StateMachine.ActiveState is CombatUnitStateAttackStationary;
		}
	}

	public Vector2 WorldPosition
	{
		get
		{
			return combatant.WorldPosition;
		}
	}

	public Vector2 CenterWorldPosition
	{
		get
		{
			return this.combatantScript.Center;
		}
	}

	public MonoBehaviour CoroutineRunner
	{
		get
		{
			return coroutineRunner;
		}
	}

	public CombatUnit CurrentTarget
	{
		get
		{
			return _currentTarget;
		}

		// Returns early when the value is unchanged, so assigning the same target again raises no
		// targetChanged.
		private set
		{
			if (_currentTarget == value)
			{
				return;
			}

			_currentTarget = value;

			if(targetChanged != null)
			{
				targetChanged(value);
			}
		}
	}

	/// <summary>
	/// The three special effects are built lazily once, and every unit shares the same instances.
	/// GetSpecialStatusEffects adds them to a fresh collection on each call.
	/// </summary>
	private static StatusEffect MeleeVsRangedEffect
	{
		get
		{
			if (_meleeVsRangedEffect == null)
			{
				_meleeVsRangedEffect = new StatusEffect("meleevsranged", 0f);
			}
			return _meleeVsRangedEffect;
		}
	}

	private static StatusEffect RangedAdjacentEffect
	{
		get
		{
			if (_rangedAdacentEffect == null)
			{
				_rangedAdacentEffect = new StatusEffect("rangedadjacent", 0f);
			}

			return _rangedAdacentEffect;
		}
	}

	private static StatusEffect FlankingEffect
	{
		get
		{
			if (_flankingEffect == null)
			{
				_flankingEffect = new StatusEffect("flanking", 0f);
			}
			return _flankingEffect;
		}
	}

	#endregion

	#region Static methods

	/// <summary>
	/// Control is decided purely by type: every Survivor is the player's, and every other combatant
	/// counts as an enemy.
	/// </summary>
	public static bool IsCombatantEnemy(ICombatant combatant)
	{
		return !IsCombatantPlayerControlled(combatant);
	}

	public static bool IsCombatantPlayerControlled(ICombatant combatant)
	{
		return combatant is Survivor;
	}

	#endregion

	#region Methods

	/// <summary>
	/// Final teardown. Destroying the host GameObject also stops its coroutines; the method then
	/// hides the hit chance, clears the visible tiles and detaches the position handler.
	/// </summary>
	public void Destroy()
	{
		UnityEngine.Object.Destroy(coroutineRunner.gameObject);
		if (this.combatantScript != null)
		{
			this.combatantScript.HideHitChance();
		}
		Combatant.RemoveVisibleTiles(combatManager.Region);
		combatant.onPositionChanged -= PositionChanged;
	}

	/// <summary>
	/// Uses both units' current tiles and the combat region.
	/// </summary>
	public float GetHitChance(CombatUnit target)
	{
		return GetHitChance(this, target, Combatant.MapPosition, target.Combatant.MapPosition, combatManager.Region);
	}

	/// <summary>
	/// Computes the chance for a shot between two given tiles, so callers can judge positions the
	/// units do not stand on yet. Cover is measured at the target facing the shooter and at the
	/// shooter facing the target. Both are dropped for melee shooters and adjacent pairs, then
	/// Formulas combines them with the stats, the target's movement and the positional special
	/// effects.
	/// </summary>
	public static float GetHitChance(CombatUnit shooter, CombatUnit target, MapPosition shootPosition, MapPosition targetPosition, Region region)
	{
		Vector2 toTarget = RegionMapScript.ToWorldPosition(targetPosition) - RegionMapScript.ToWorldPosition(shootPosition);

		float cover = GetCoverInDirection(region, targetPosition, -toTarget);
		float shooterCover = GetCoverInDirection(region, shootPosition, toTarget);

		// WillBeInRange compares distances against range × 100, so a distance under 150 lies
		// inside the 1.5 range that marks a melee unit.
		bool adjacent = Utils.GetDistanceMultiplied(shootPosition, targetPosition) < 150;

		if(adjacent || shooter.IsMelee)
		{
			cover = shooterCover = 0;
		}

		CombatStatusEffects statusEffects = GetSpecialStatusEffects(shooter, target, shootPosition, targetPosition, region);

		float chance = Formulas.GetHitChance(shooter, target, cover, shooterCover, target.IsMoving, statusEffects);
		return chance;
	}

	/// <summary>
	/// The attack states call this each time they start a shot; the set keeps a single entry
	/// however often the same unit calls.
	/// </summary>
	public void AttackedBy(CombatUnit unit)
	{
		attackedBy.Add(unit);
	}

	public void NotAttackedBy(CombatUnit unit)
	{
		attackedBy.Remove(unit);
	}

	public bool IsInRange(CombatUnit target)
	{
		return IsInRange(target, Range);
	}

	/// <summary>
	/// In range if any tile this unit occupies reaches any tile of the target. A survivor in a
	/// tower is therefore checked from every tower tile.
	/// </summary>
	public bool IsInRange(CombatUnit target, float range)
	{
		foreach(MapPosition sourcePosition in GetPositionsAsTarget())
		{
			if(WillBeInRange(sourcePosition, target, range))
			{
				return true;
			}
		}

		return false;
	}

	public bool WillBeInRange(MapPosition sourcePosition, CombatUnit target, float range)
	{
		foreach (MapPosition targetPosition in target.GetPositionsAsTarget())
		{
			if (WillBeInRange(sourcePosition, targetPosition, range))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Needs both a distance within range × 100 (range 3 allows up to 300) and a clear shot
	/// according to Region.CanShoot.
	/// </summary>
	public bool WillBeInRange(MapPosition sourcePosition, MapPosition targetPosition, float range)
	{
		if (sourcePosition == null || targetPosition == null)
		{
			Debug.LogErrorFormat("WillBeInRange - got null. sourcePosition: {0}, targetPosition : {1}", sourcePosition == null, targetPosition == null);
		}
		bool inRange = Utils.GetDistanceMultiplied(sourcePosition, targetPosition) <= range * 100f;

		return inRange && combatManager.Region.CanShoot(sourcePosition, targetPosition);
	}

	/// <summary>
	/// Arms the combatant script's attack-finished callback and starts the attack animation, so the
	/// shot is settled only when that animation ends. Assigning the callback replaces any earlier
	/// one on the script.
	/// </summary>
	public void ShootAtTarget(CombatUnit target, Action attackAnimationCompleteCallback)
	{
		combatantScript.onAttackAnimationFinished = () =>
		{
			// Make sure that our target or we are not destroyed

			if (combatantScript == null || target.combatantScript == null)
			{
				return;
			}

			// Settles hit or miss, damage, logging and skill experience. It runs when the weapon's
			// projectile animation reaches the target, or at once if the weapon has no animation.
			Action attackDone = () =>
			{
				if(DoesHitTarget(target))
				{
					GameManager.Instance.SoundManager.PlayCombatSound(this.Combatant.WeaponHitSound);
					target.GotHit(this.combatant, Formulas.GetDamage(this, target), WorldPosition - target.WorldPosition);
					NotificationCenter.InfoLog(Name + " hit " + target.Name);
				}
				else
				{
					GameManager.Instance.SoundManager.PlayCombatSound(this.Combatant.WeaponMissSound);
					NotificationCenter.InfoLog(Name + " misses " + target.Name);
				}

				// No need to improve skills on humanoids, but we will on Survivor.
				if(this.combatant is Survivor)
				{
					this.ImproveSkillsShoot(this.combatant as Survivor);
				}
				if(target.combatant is Survivor)
				{
					ImproveSkillsEvade(target.combatant as Survivor, this);
				}
			};

			if(!string.IsNullOrEmpty(Combatant.WeaponAnimation))
			{
				AttackAnimationScript.Create(Combatant.WeaponAnimation, combatantScript.GetShootAnimationSourcePosition(), target.CenterWorldPosition, () =>
				{
					attackDone();
				});
			}
			else
			{
				attackDone();
			}
			
			// The attack sound, ShotFired and the caller's callback run right after the projectile
			// starts. The next cooldown can therefore begin before this shot has landed.
			GameManager.Instance.SoundManager.PlayCombatSound(Combatant.WeaponAttackSound);
			
			CombatManager.ShotFired(this.Combatant, target.Combatant);
			if (attackAnimationCompleteCallback != null)
			{
				attackAnimationCompleteCallback();
			}
		};

		combatantScript.Attack();
	}

	public void AttackAnimationFinished()
	{

	}

	/// <summary>
	/// Smooths random hits so that the running hit count against one target follows hitChance ×
	/// attacks. attackHitDiff holds hits minus expected hits: within ±1 the shot is a random roll,
	/// at -1 or below a hit is forced, and at +1 or above a miss is forced.
	/// </summary>
	public bool DoesHitTarget(CombatUnit target)
	{
		if (target != this.lastTarget)
		{
			this.lastTarget = target;
			this.totalAttacks = 0;
			this.attackHitDiff = 0;
		}

		// Hit chance of attack
		float hitChance = this.GetHitChance(target);

		// During event, make units almost always hit when dealing damage:
		if(ConfigUtils.TrailerMode || ConfigUtils.ConfMode)
		{
			hitChance = Mathf.Clamp(hitChance + 0.5f, 0, 1);
		}
		// Adding the stored difference to the expected count gives back the hits made so far under
		// the current chance.
		float previousAttackCount = hitChance * totalAttacks;
		float missCorrection = previousAttackCount + attackHitDiff;

		// Add some randomness to very certain kills (or a bad unit consistently killing units with high defense)
		bool hits;
		// Example at hitChance 0.5: a first miss leaves the difference at 0 - 0.5 = -0.5, and a
		// second miss leaves 0 - 1 = -1. The third shot is then forced to hit, giving 1 - 1.5 =
		// -0.5, and random rolls resume.
		if (Mathf.Abs(this.attackHitDiff) < 1f)
		{
			float rand = UnityEngine.Random.value;
			hits = rand <= hitChance && hitChance > 0;
			if (hits)
			{
				missCorrection += 1;
			}
		}
		else
		{
			if (this.attackHitDiff < 0f)
			{
				hits = true;
				missCorrection += 1;
			}
			else
			{
				hits = false;
			}
		}

		totalAttacks++;
		// Now, this should match:
		previousAttackCount = hitChance * totalAttacks;

		this.attackHitDiff = missCorrection - previousAttackCount;

		return hits;
	}

	/// <summary>
	/// A survivor occupying a tower can be targeted on, and shoot from, any tower tile; every other
	/// unit uses only its own tile.
	/// </summary>
	public IEnumerable<MapPosition> GetPositionsAsTarget()
	{
		if(!(this.Combatant is Survivor))
		{
			return new MapPosition[]
			{
				Combatant.MapPosition,
			};
		}
		Survivor survivor = this.Combatant as Survivor;
		if(survivor.OccupyingTower == null)
		{
			return new MapPosition[]
			{
				Combatant.MapPosition,
			};
		}

		return survivor.OccupyingTower.TilePositions;
	}

	/// <summary>
	/// A tile is usable if it is unreserved, reserved by this unit, or reserved by a unit farther
	/// from it than this one. For example, a reserver 300 away loses the tile to this unit at 200;
	/// on a tie the reserver keeps it.
	/// </summary>
	public bool CanMoveToTile(MapPosition position)
	{
		CombatUnit unit = this.CombatManager.TileReservations.GetReservingUnit(position);
		return unit == null || unit == this || Utils.GetDistanceMultiplied(position, unit.Combatant.MapPosition) > Utils.GetDistanceMultiplied(position, Combatant.MapPosition);
	}

	/// <summary>
	/// Counts the use, then asks CombatManager to refresh this unit's commands, since the ability's
	/// availability may have changed.
	/// </summary>
	public void AbilityUsed(AbilityType ability)
	{
		if(!abilityUses.ContainsKey(ability))
		{
			abilityUses[ability] = 0;
		}

		abilityUses[ability]++;

		CombatManager.RefreshCommands(this);
	}

	/// <summary>
	/// Available while its costs can be paid and its use count stays below MaxUses. With MaxUses 2,
	/// the third attempt is refused.
	/// </summary>
	public bool IsAbilityAvailable(AbilityType ability)
	{
		return ability.IsCostsAvailable && (!abilityUses.ContainsKey(ability) || ability.MaxUses > abilityUses[ability]);
	}

	/// <summary>
	/// Takes the unit out of the fight without destroying it. Every attacker drops its order, the
	/// loops stop while the host object remains, and the tile reservations are released.
	/// </summary>
	public void RemoveFromCombat()
	{
		// Walks a copy because leaving an attack state calls NotAttackedBy on this unit, which
		// edits attackedBy.
		List<CombatUnit> tmp = new List<CombatUnit>(attackedBy);
		foreach (CombatUnit unit in tmp)
		{
			unit.CancelCommand();
		}

		coroutineRunner.StopAllCoroutines();

		this.combatantScript.HideHitChance();

		combatant.RemoveVisibleTiles(combatManager.Region);

		combatManager.TileReservations.RemoveUnit(this);
	}

	/// <summary>
	/// Consumes the equipped item once for each distinct used ability that names an item slot, not
	/// once per use.
	/// </summary>
	public void RemoveUsedItems()
	{
		if (!(Combatant is Survivor))
		{
			return;
		}

		Survivor survivor = Combatant as Survivor;

		foreach (AbilityType ability in abilityUses.Keys)
		{
			if (!string.IsNullOrEmpty(ability.UsedItemSlot))
			{
				survivor.EquippedItemUsed(ability.UsedItemSlot);
			}
		}
	}

	#endregion

	#region Effects

	/// <summary>
	/// Rebuilds the whole icon list from the unit's own active effects. When includeTargetSpecific
	/// is set and a target exists, it also adds the positional effects against that target. Tooltip
	/// text is built only when it is asked for.
	/// </summary>
	public void UpdateStatusDisplay(bool includeTargetSpecific)
	{
		List<CombatUnitStatusDisplay> statuses = new List<CombatUnitStatusDisplay>();
		foreach(StatusEffect effect in this.StatusEffects.ActiveEffects)
		{
			// Per-iteration copy so that each tooltip closure keeps its own effect.
			StatusEffect effectCopy = effect;

			statuses.Add(new CombatUnitStatusDisplay(effect.Type.Id, effect.Type.Sprite, () =>
			{
				return effectCopy.Type.Name + "\n\n" + effectCopy.Type.GetDisplayPropertiesStr();
			}));
		}
		if(CurrentTarget != null && includeTargetSpecific)
		{
			foreach(StatusEffect effect in GetSpecialStatusEffects(CurrentTarget).ActiveEffects)
			{
				StatusEffect effectCopy = effect;
				statuses.Add(new CombatUnitStatusDisplay(effect.Type.Id, effect.Type.Sprite, () =>
					{
						return effectCopy.Type.Name + "\n\n" + effectCopy.Type.GetDisplayPropertiesStr();
					}));
			}
		}
		CombatantScript.ShowStatuses(statuses);
	}

	/// <summary>
	/// Special statuses contains only property modifiers from all of the sources I could think of.
	/// </summary>
	/// <returns>The status effects. If target is null, it returns null</returns>
	public CombatStatusEffects GetSpecialStatusEffects(CombatUnit target)
	{
		return GetSpecialStatusEffects(this, target, Combatant.MapPosition, target.Combatant.MapPosition, combatManager.Region);
	}

	#endregion

	#region Static methods

	/// <summary>
	/// Builds a fresh collection holding up to three positional effects: melee against a non-melee
	/// target, a ranged shooter adjacent to its target, and a shot arriving outside the target's
	/// facing cone.
	/// </summary>
	public static CombatStatusEffects GetSpecialStatusEffects(CombatUnit shooter, CombatUnit target, MapPosition shootPosition, MapPosition targetPosition, Region region)
	{
		if (target == null)
		{
			return null;
		}

		CombatStatusEffects statusEffects = new CombatStatusEffects(shooter, GameManager.Instance.CombatManager);

		// Melee vs Ranged
		if(shooter.IsMelee && !target.IsMelee)
		{
			statusEffects.AddEffect(MeleeVsRangedEffect);
		}

		// Adjacent
		if(!shooter.IsMelee && Utils.GetDistanceMultiplied(shootPosition, targetPosition) < 150)
		{
			statusEffects.AddEffect(RangedAdjacentEffect);
		}

		// Flanking
		Vector2 toTarget = RegionMapScript.ToWorldPosition(targetPosition) - RegionMapScript.ToWorldPosition(shootPosition);
		// The vector passed points from the target back to the shooter, as IsFlanked expects.
		if(target.IsFlanked(-toTarget))
		{
			statusEffects.AddEffect(FlankingEffect);
		}

		return statusEffects;
	}
	
	#endregion

	#region Coroutines

	/// <summary>
	/// Yields first, so the first tick happens on the frame after construction. While the game is
	/// paused, neither states nor effect timers advance.
	/// </summary>
	IEnumerator MainLoop()
	{
		while (true)
		{
			yield return null;
			
			float deltaTime = TimeManagerScript.CombatDeltaTime;
			// SimSteps a frame:
			if (!GameManager.Instance.TimeManager.IsPaused)
			{
				this.StateMachine.Execute(deltaTime);
				this.StatusEffects.Simulate(deltaTime);
			}
		}
	}

	/// <summary>
	/// Polls the tile under the combatant every frame. The first pass always applies and reports
	/// visibility so that CombatManager starts with the right value. Later passes act only when the
	/// tile's visibility differs from the object's active state.
	/// </summary>
	IEnumerator VisibilityLoop()
	{
		bool firstTime = true;
		while (true)
		{
			bool visible = combatManager.Region.GetTile(Combatant.MapPosition).Visible;
			// Dont update the visibility for objects if the state has not changed
			if (firstTime || visible != this.combatantScript.gameObject.activeInHierarchy)
			{
				combatantScript.gameObject.SetActive(visible);
				combatManager.SetVisible(this, visible);
				firstTime = false;
			}

			yield return null;
		}
	}

	#endregion

	#region Helper methods

	/// <summary>
	/// A tower tile gives its tower's fixed cover in every direction. Otherwise the tile itself and
	/// each neighbour within CoverAngle of the direction are checked, and the highest CoverPercent
	/// wins; off-map neighbours are skipped. If CoverAngle were 45, direction (1,0) would take the
	/// tile plus (1,-1), (1,0) and (1,1).
	/// </summary>
	private static float GetCoverInDirection(Region region, MapPosition position, Vector2 direction)
	{
		RegionTile tile = region.GetTile(position);

		if(tile.RegionObject != null && tile.RegionObject is TowerRegionObject)
		{
			return (tile.RegionObject as TowerRegionObject).TowerType.BonusCover;
		}

		float maxCover = 0;

		for (int x = -1; x <= 1; ++x)
		{
			for (int y = -1; y <= 1; ++y)
			{
				
				Vector2 tileDir = new Vector2(x, y);
				float angle = Vector2.Angle(direction, tileDir);

				// The unit's own tile has no direction, so it always counts.
				if(x == 0 && y == 0)
				{
					angle = 0;
				}

				if(angle > ConfigUtils.CoverAngle)
				{
					continue;
				}

				RegionTile coverTile = region.GetTile(MapPosition.Position(position.x + x, position.y + y));

				if(coverTile == null)
				{
					continue;
				}

				maxCover = Mathf.Max(maxCover, coverTile.CoverPercent);
			}
		}

		return maxCover;
	}

	#endregion

	#region Actions

	/// <summary>
	/// Hits on a unit that is already incapacitated are ignored. When this hit incapacitates it,
	/// the unit leaves combat before the combatant is marked dead and the kill is reported.
	/// </summary>
	public void GotHit(ICombatant damageDealer, float damage, Vector2 direction)
	{
		if (this.Incapacitated)
		{
			return;
		}

		combatant.TakeDamage(damage);

		CombatManager.DamageTaken(combatant, damageDealer, damage);

		if ( this.combatantScript != null )
		{
			combatantScript.ShowHit(damageDealer.WorldPosition);
		}

		if (Incapacitated)
		{
			RemoveFromCombat();
			combatant.Dead();
			CombatManager.CombatantKilled(combatant, damageDealer);
		}
	}

	#endregion

	#region Event handlers

	/// <summary>
	/// Keeps the combatant's visible tiles current before passing the move on to listeners such as
	/// the close-distance state.
	/// </summary>
	void PositionChanged(MapPosition oldPosition, MapPosition newPosition)
	{
		combatant.SetVisibleTiles(combatManager.Region);
		if (onPositionChanged != null)
		{
			onPositionChanged(oldPosition, newPosition);
		}
	}

	#endregion

	#region Skill improvements / Learning

	/// <summary>
	/// Experience scales with this unit's ShootTime, so slower weapons earn more per shot and about
	/// the same per second.
	/// </summary>
	private void ImproveSkillsShoot(Survivor survivor)
	{
		survivor.GainSkillExperience(ConfigUtils.CombatShootImproveRate * ShootTime, ConfigUtils.GetCombatSkills(ConfigConstants.PropertyAccuracy));
	}

	/// <summary>
	/// Evasion experience scales with the shooter's ShootTime rather than this unit's.
	/// </summary>
	private void ImproveSkillsEvade(Survivor survivor, CombatUnit shooter)
	{
		survivor.GainSkillExperience(ConfigUtils.CombatEvadeImproveRate * shooter.ShootTime, ConfigUtils.GetCombatSkills(ConfigConstants.PropertyEvade));
	}

	#endregion

	#region Flanking 

	/// <summary>
	/// Determines whether we are being attacked from behind or the side.
	/// </summary>
	/// <param name="targetToShooter">The shooter must be in this direction from the target</param>
	/// <returns><c>true</c> if we are flanked; otherwise, <c>false</c>.</returns>
	private bool IsFlanked(Vector2 targetToShooter)
	{
		// A unit with no facing direction is never flanked. Otherwise any angle between its facing
		// and the shooter wider than FlankAngle counts; with a 90° limit, a shot from straight
		// behind (180°) flanks.
		float angle = ConfigUtils.FlankAngle;

		if(combatantScript.Direction == Vector2.zero)
		{
			return false;
		}

		float shootAngle = Vector2.Angle(combatantScript.Direction, targetToShooter);
		return shootAngle > angle;
	}
	#endregion

	#region Commands

	/// <summary>
	/// Order the unit to move to a target
	/// </summary>
	/// <param name="dest">Target</param>
	public void CommandMove(RegionTile dest)
	{
		// A survivor sent onto a tower occupies it instead of moving, but only with a BaseRange of
		// at least 2. Otherwise the order is refused and the current state is kept.
		if(Combatant is Survivor && dest != null && dest.RegionObject != null && dest.RegionObject is TowerRegionObject)
		{
			if ((Combatant as Survivor).BaseRange < 2)
			{
				NotificationCenter.ErrorLog("No ranged weapon equiped.");
				return;
			}
			TowerRegionObject tower = dest.RegionObject as TowerRegionObject;
			StateMachine.ChangeState(new CombatUnitStateOccupy(this, tower));
		}
		else
		{
			// A plain move drops the current target.
			this.CurrentTarget = null;
			StateMachine.ChangeState(new CombatUnitStateMove(this, dest.position));
		}
	}

	/// <summary>
	/// Order the unit to use a ability on another unit
	/// </summary>
	/// <param name="ability"></param>
	/// <param name="target"></param>
	public void CommandUseAbilityUnit(AbilityType ability, CombatUnit target)
	{
		StateMachine.ChangeState(new CombatUnitStateUseAbilityUnit(this, target, ability));
	}


	/// <summary>
	/// Order the unit to use a ability on a tile
	/// </summary>
	/// <param name="ability">Ability</param>
	/// <param name="target">Position</param>
	public void CommandUseAbilityPosition(AbilityType ability, MapPosition target)
	{
		StateMachine.ChangeState(new CombatUnitStateUseAbilityTile(this, target, ability));
	}

	/// <summary>
	/// Order the unit to attack a target
	/// </summary>
	/// <param name="target">Unit</param>
	public void CommandAttack(CombatUnit target, MapPosition shootPosition = null)
	{
		// If we are already chasing that target, do nothing
		if(this.StateMachine.ActiveState is CombatUnitStateAttackChase && CurrentTarget == target)
		{
			return;
		}

		CurrentTarget = target;
		StateMachine.ChangeState(new CombatUnitStateAttackChase(this, target, shootPosition));
	}

	/// <summary>
	/// Attacks without moving; the state ends once the target leaves range.
	/// </summary>
	public void CommandAttackStationary(CombatUnit target)
	{
		CurrentTarget = target;
		StateMachine.ChangeState(new CombatUnitStateAttackStationary(this, target));
	}

	/// <summary>
	/// Cancel the command given to this unit and set it to idle
	/// </summary>
	public void CancelCommand()
	{
		this.CurrentTarget = null;
		StateMachine.RemoveAllStates();
	}

	/// <summary>
	/// Called when the commands have change, but the unit wasn't cancelled
	/// </summary>
	public void CommandsCancelled()
	{
		// Only forgets the target and leaves the state machine as it is.
		this.CurrentTarget = null;
	}

	#endregion
}
