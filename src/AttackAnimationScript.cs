using System;

using UnityEngine;

using UnityEngine.UI;



/// <summary>

/// Base MonoBehavior to implement an attack animation.

/// </summary>

public abstract class AttackAnimationScript : MonoBehaviour {



	/// <summary>

	/// Sprite renderer for animator.

	/// </summary>

	[SerializeField]

	protected SpriteRenderer spriteRenderer;

	

	/// <summary>
	/// Called when the animation is done.
	/// </summary>

	protected Action done;



	/// <summary>

	/// Starts an attack animation.

	/// </summary>

	/// <param name="source">Where the animation is starting from.</param>

	/// <param name="target">Where the animation is going to.</param>

	public abstract void Initialize(Vector3 source, Vector3 target);



	/// <summary>

	/// The parent transform for attack animations. Used for easy clean up.

	/// </summary>

	private static Transform _parent = null;



	/// <summary>
	/// Loads the prefab by name from the attack prefabs folder and clones it. The callback is
	/// stored before Initialize, so an animation that finishes during Initialize can already call
	/// it.
	/// </summary>
	public static AttackAnimationScript Create(string prefabName, Vector3 source, Vector3 target, Action done) {

		var script =  Instantiate(ResourceLoader<AttackAnimationScript>.GetLoader(StringConstants.AttackPrefabsDir).GetResource(prefabName, false));

		script.done = done;

		script.Initialize(source, target);



		return script;

	}



	/// <summary>
	/// Lazily creates one shared parent for all attack animations. It is created again if it was
	/// destroyed.
	/// </summary>
	private static Transform Parent {

		get {

			if (_parent == null) {

				_parent = new GameObject("Attack Animations Parent").transform;

			}

			return _parent;

		}

	}



	/// <summary>

	/// Sets necessary fields on the GameObjects most important components.

	/// </summary>

	protected virtual void Awake() {

        // Every child renderer is drawn at the bullet sorting order so attacks draw on the bullet
        // layer.
        foreach (var renderer in GetComponentsInChildren<Renderer>()) {

			renderer.sortingOrder = ZPositions.Bullets;

		}

		if (spriteRenderer != null) {

			spriteRenderer.sortingOrder = ZPositions.Bullets;

		}



		// Parenting under the shared object lets DestroyAnimations remove every live animation in
		// one call.
		transform.parent = Parent;

	}



	

	/// <summary>

	/// Removes all attack animations.

	/// </summary>

	public static void DestroyAnimations() {

		if (_parent != null) {

			Destroy(_parent.gameObject);

			// Cleared so the next animation builds a fresh parent instead of using the destroyed
			// one.
			_parent = null;

		}

	}
    /// <summary>
    /// Runs the completion callback first, then removes this animation object.
    /// </summary>
    protected void Done() {

        done();

        Destroy(gameObject);

    }
}
