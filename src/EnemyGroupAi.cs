/*
 * Controls one enemy group. While asleep it only checks whether any survivor lies within
 * awakeDistance path distance of the group, using a Dijkstra calculator seeded with the members'
 * tiles. Once woken, each GenerateCommands call lets one member's AI act, cycling through the
 * members. The member queue is rebuilt whenever the group reports a change, and the calculator is
 * rebuilt only while the group is asleep. Woken starts true when the manager's enemies are not
 * idle, and any attack on the group wakes it for good.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyGroupAi {
    private CombatManager combatManager;
    private int groupId;
    private static readonly float awakeDistance = 12;
    
    private DijkstraPathCalculator dijkstra;

    private bool _woken;
    private bool Woken {
        get { return _woken; }
        set { _woken = value; }
    }

    private Queue<CombatUnit> unitsQueue;

    public EnemyGroupAi(int groupId, CombatManager combatManager) {
        this.combatManager = combatManager;
        this.groupId = groupId;
        // Woken is set before UnitListChanged so that an already awake group skips building the
        // Dijkstra calculator.
        this.Woken = !combatManager.EnemiesIdle;

        UnitListChanged();
        combatManager.GetEnemyGroup(groupId).onChanged += UnitListChanged;
    }

    public void AddEnemy(CombatUnit unit) {
        // Each unit gets its own AI instance, picked at random by the unit's AI chances.
        unit.ai = CreateAi(combatManager, unit, groupId);
    }

    public void GenerateCommands(float deltaTime) {
        if (!Woken) {
            CheckDistances();
            return;
        }
        if (unitsQueue.Count == 0) {
            return;
        }
        // Dequeue then enqueue rotates the members: with units A, B and C, successive calls run A,
        // B, C, A.
        CombatUnit unit = unitsQueue.Dequeue();
        unit.ai.GenerateCommands(deltaTime);
        unitsQueue.Enqueue(unit);
    }

    public void GroupAttacked(CombatUnit attacker, CombatUnit attacked) {
        // Nothing in the class sets Woken back to false, so the group stays awake after any
        // attack.
        Woken = true;
    }

    public void DoAll() {
        if (!Woken) {
            return;
        }
        foreach (var unit in unitsQueue) {
            unit.ai.GenerateCommands(0);
        }
    }

    CombatUnitAi CreateAi(CombatManager combatManager, CombatUnit unit, int groupId) {
        // The randomly chosen entry is a type name resolved with Type.GetType and instantiated
        // through its public parameterless constructor.
        string aiName = ConfigUtils.GetRandomByChances(unit.Combatant.AiChances);
        EnemyUnitAi ai = (Activator.CreateInstance(Type.GetType(aiName)) as EnemyUnitAi);
        ai.Initialize(combatManager, unit, groupId);
        return ai;
    }

    void CheckDistances() {
        foreach (CombatUnit survivor in combatManager.Survivors) {
            float distance = dijkstra.GetDistance(survivor.Combatant.MapPosition);
            // Example: a survivor at distance 12 wakes the group, one at 12.5 does not; the first
            // match is enough.
            if (distance <= awakeDistance) {
                Woken = true;
                break;
            }
        }
    }

    void UnitListChanged() {
        // Rebuilding the queue restarts the rotation in the group's content order.
        this.unitsQueue = new Queue<CombatUnit>(combatManager.GetEnemyGroup(groupId).Contents);
        if (!Woken) {
            List<MapPosition> positions = new List<MapPosition>();
            foreach (CombatUnit unit in combatManager.GetEnemyGroup(groupId).Contents) {
                positions.Add(unit.Combatant.MapPosition);
            }
            this.dijkstra = new DijkstraPathCalculator(combatManager.Region, positions);
        }
    }
}
