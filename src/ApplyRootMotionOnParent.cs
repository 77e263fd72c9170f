using System;
using UnityEngine;

// This script is attached to an animated object. It moves the position of
// another transform (usually one of its parents) by the same x and y amount
// that the animation would move this object. Listeners are told each
// movement step through onMove.

public class ApplyRootMotionOnParent : MonoBehaviour {

	[SerializeField]
	private Transform applyRootMotionOn = null;
	private Animator animator;

    public event Action<Vector3> onMove;

    void Awake () {
        animator = GetComponent<Animator>();
	}
	
	/// <summary>
	/// Having this method makes Unity hand root motion here instead of moving this object itself.
	/// </summary>
	void OnAnimatorMove () {
		if (animator != null && applyRootMotionOn != null) {
			var position = applyRootMotionOn.position;
			position.y += animator.deltaPosition.y;
			position.x += animator.deltaPosition.x;
			applyRootMotionOn.position = position;

            if (onMove != null)
            {
                // Listeners get the full delta, z included, though only x and y were applied.
                onMove(animator.deltaPosition);
            }
		}
	}
}
