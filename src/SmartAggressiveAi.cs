/*
 * Picks survivors to attack by scoring every reachable shooting position. It reselects when there
 * is no target, the target is incapacitated or the target is out of range, but leaves the unit
 * alone while it is chasing or attacking from a standing position. Reselection gathers each tile
 * from which a survivor can be targeted, asks the calculator for shooting positions within the
 * unit's range and attacks with the best-scoring one. A unit standing on an impassable tile is
 * moved off it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The smarter version of the aggressive AI. Can prefer low target health, short distance and high hit chance.
/// </summary>
public class SmartAggressiveAi : EnemyUnitAi {
    CombatUnit target;
    /// <summary>
    /// These scales trade the score parts against each other: 0.15 of hit chance weighs the same as
    /// 30 health or 100 distance.
    /// </summary>
    static float healthPerStep = 30;
    static float hitChancePerStep = 0.15f;

    public SmartAggressiveAi() : base() { }

    public override void Initialize(CombatManager combatManager, CombatUnit unit, int groupId) {
        base.Initialize(combatManager, unit, groupId);
    }
    

    protected override void GenerateCommandsSpecific() {
        if (target == null || target.Incapacitated || !unit.IsInRange(target)) {
            // An attack state already in progress keeps its order even if the target became
            // invalid.
            if (unit.StateMachine.ActiveState is CombatUnitStateAttackChase || unit.StateMachine.ActiveState is CombatUnitStateAttackStationary) {
                return;
            }
            ReselectTarget();
        }
    }

    void ReselectTarget() {
        // No target is chosen this round; moving to a passable tile comes first.
        if (!combatManager.Region.GetTile(unit.Combatant.MapPosition).IsPassable) {
            Debug.LogError("Unit in unpassable tile. Moving it.");
            GotoNearestPassableTile();
            return;
        }
        Dictionary<MapPosition, CombatUnit> targetPositions = new Dictionary<MapPosition, CombatUnit>();
        target = null;
        List<MapPosition> targetLocations = new List<MapPosition>();
        foreach (CombatUnit enemy in combatManager.Survivors) {
            foreach (MapPosition position in enemy.GetPositionsAsTarget()){
                targetLocations.Add(position);
                // If two survivors expose the same tile, the later one in the Survivors list wins
                // that tile.
                targetPositions[position] = enemy;
            }
        }
        
        IEnumerable<ClosestEnemyCalculator.ShootingPosition> options = combatManager.ClosestEnemyCalculator.GetShootingPositions(unit.Combatant.MapPosition, targetLocations, unit.Range, unit.CanMoveToTile);

        ClosestEnemyCalculator.ShootingPosition bestChoice = null;
        float bestChoiceScore = float.MinValue;
        foreach (ClosestEnemyCalculator.ShootingPosition option in options) {
            float score = GetShootingScore(option, targetPositions);
            // Strict comparison keeps the first option on ties.
            if (score > bestChoiceScore) {
                bestChoice = option;
                bestChoiceScore = score;
            }
        }
        if (bestChoice == null) {
            Debug.LogError("Best choice is null");
            target = null;
            return;
        }
        unit.CommandAttack(targetPositions[bestChoice.target], bestChoice.shootingPosition);
    }

    /// <summary>
    /// Example: a hit chance of 0.6 gives 4, health 90 gives 3 and distance 250 gives 2.5, so the
    /// score is 4 - 2.5 - 3 = -1.5; higher hit chance, lower health and shorter distance all raise
    /// it.
    /// </summary>
    float GetShootingScore(ClosestEnemyCalculator.ShootingPosition option, Dictionary<MapPosition, CombatUnit> targetPositions) {
        float hitChance = CombatUnit.GetHitChance(unit, targetPositions[option.target], option.shootingPosition, option.target, combatManager.Region);
        float hitChanceScore = (hitChance / hitChancePerStep);
        float healthScore = (targetPositions[option.target].Combatant.Health / healthPerStep);
        float distanceScore = (option.distance / 100f);
        return hitChanceScore - distanceScore - healthScore;
    }


    private void GotoNearestPassableTile() {
        MapPosition closestPassableTile = combatManager.Region.GetClosestPassableTile(unit.Combatant.MapPosition);
        // A direct path is set before switching to CombatUnitStateMove, which on entry picks the
        // closest unreserved tile from this one and sets the destination again.
        unit.Combatant.SetDestination(closestPassableTile, 0, true);
        unit.StateMachine.ChangeState(new CombatUnitStateMove(unit, closestPassableTile));
    }
}
