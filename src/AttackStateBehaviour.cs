/*
 * Animator state callback that reports a finished attack animation to the CombatantScript on the
 * animator's object or its ancestors whenever its state is entered.
 */
using UnityEngine;

public class AttackStateBehaviour : StateMachineBehaviour {

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        if (animator == null || animator.gameObject == null) {

            return;

        }



        var combatant = animator.GetComponent<CombatantScript>();

        if (combatant == null) {

            combatant = animator.GetComponentInParent<CombatantScript>();

        }

        combatant.AttackAnimationFinished();

    }
}
