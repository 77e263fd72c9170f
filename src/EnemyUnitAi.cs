/*
 * Base for enemy unit AIs created by reflection, adding the group id to the shared initialisation.
 */
using UnityEngine;

public abstract class EnemyUnitAi : CombatUnitAi {
    protected int groupId;
    protected EnemyUnitAi() { }

    public virtual void Initialize(CombatManager combatManager, CombatUnit unit, int groupId) {
        base.Initialize(combatManager, unit);
        this.groupId = groupId;
    }
}
