/*
 * Round-robin scheduler for enemy groups. A group AI is created and queued the first time AddEnemy
 * sees its id. Every Frequency-th GenerateCommands call runs one group and moves it to the back of
 * the queue. DoAll runs every group in one pass, and GroupAttacked forwards an attack to the named
 * group.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyAi {
    private CombatManager combatManager;
    int count;

    int Frequency {
        get { return ConfigUtils.EnemyAiFrameFrequency; }
    }
    
    public EnemyAi(CombatManager combatManager) {
        this.combatManager = combatManager;
        // Starting at Frequency makes the first call run a group; with Frequency 5 the first call
        // runs one, then every fifth call after that.
        this.count = Frequency;
    }

    Dictionary<int, EnemyGroupAi> groupAis = new Dictionary<int, EnemyGroupAi>();
    Queue<EnemyGroupAi> groupQueue = new Queue<EnemyGroupAi>();
    public void AddEnemy(int groupId, CombatUnit unit) {
        if (!groupAis.ContainsKey(groupId)) {
            groupAis[groupId] = new EnemyGroupAi(groupId, combatManager);
            groupQueue.Enqueue(groupAis[groupId]);
        }
        groupAis[groupId].AddEnemy(unit);
    }

    public void GenerateCommands(float deltaTime) {
        count++;
        if (count >= Frequency) {
            // Requires at least one group, since Queue.Dequeue throws on an empty queue.
            EnemyGroupAi ai = groupQueue.Dequeue();
            ai.GenerateCommands(deltaTime);
            groupQueue.Enqueue(ai);

            count = 0;
        }
    }

    public void GroupAttacked(CombatUnit attacker, CombatUnit attacked, int groupId) {
        // The group id must already be registered, or the dictionary indexer throws
        // KeyNotFoundException.
        groupAis[groupId].GroupAttacked(attacker, attacked);
    }

    public void DoAll() {
        foreach (var group in groupQueue) {
            group.DoAll();
        }
    }
}
