/*
 * Animator state callback that reports an ability animation to its CombatantScript: true when the
 * state is entered, false when it is exited. The combatant is looked up on the animator's object
 * first, then on its ancestors.
 */
using UnityEngine;

public class AbilityStateBehaviour : StateMachineBehaviour {

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if (animator == null || animator.gameObject == null) {

			return;

		}

		var combatant = animator.GetComponent<CombatantScript>();

		// GetComponentInParent also checks the object itself before walking up to its ancestors.
		if (combatant == null) {

			combatant = animator.GetComponentInParent<CombatantScript>();

		}

		combatant.AbilityAnimationFinished(true);
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

		if (animator == null || animator.gameObject == null) {

			return;

		}

		var combatant = animator.GetComponent<CombatantScript>();

		if (combatant == null) {

			combatant = animator.GetComponentInParent<CombatantScript>();

		}

		combatant.AbilityAnimationFinished(false);

	}
}
