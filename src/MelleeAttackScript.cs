/*
 * Places the attack effect at the source and turns its local x axis toward the target.
 */
using UnityEngine;

public class MelleeAttackScript : AttackAnimationScript
{
    [SerializeField]
    private Animator animator;

    public override void Initialize(Vector3 source, Vector3 target)
    {
        transform.position = source;
        transform.right = target - source;
    }
}
