/*
 * Pairs an enemy type with a count; Id is the enemy type's Id, so every count of one type shares
 * it.
 */
using UnityEngine;

public class EnemyCount : IIdentifiable
{
    public EnemyType enemy;
    public int count;

    public EnemyCount(EnemyType enemy, int count)
    {
        this.enemy = enemy;
        this.count = count;
    }

    public string Id
    {
        get { return enemy.Id; }
    }
}
