using UnityEngine;
using System;

/// <summary>
/// Per-combatant selection marker, shown or hidden by the selection event for its parent combatant.
/// </summary>
public class SelectedCombatantDisplay : MonoBehaviour {
	private CombatantScript combatantScript;
	[SerializeField]
	private SpriteRenderer locationIndicator;
	private ICombatant _combatant;
	/// <summary>
	/// Resolved lazily because the parent's combatant may not be assigned yet when Awake runs.
	/// </summary>
	private ICombatant Combatant {
		get {
			if (_combatant == null) {
				if (combatantScript == null) {
					combatantScript = GetComponentInParent<CombatantScript>();
				}
				if (combatantScript != null) {
					_combatant = combatantScript.Combatant;
				}
			}
			return _combatant;
		}
	}


    // Awake method.
    // Sets the sorting order of the indicator.
    // subscribe to event onCombatantSelection in EventDispatch
    // variable combatantScript is obtained from GetComponentInParent method;
    // an error is logged if it is missing.
    // Game Object is deactivated
	private void Awake () {
        locationIndicator.sortingOrder = ZPositions.SelectedUnitIndicator;
        // Subscribed before the object is deactivated; the handler still runs while inactive and
        // is what reactivates it.
        EventDispatch.onCombatantSelection += CombatantSelected;
        combatantScript = GetComponentInParent<CombatantScript>();
        if (combatantScript == null) {
            Debug.LogError(name + ": Couldn't find combatant script", this);
        }
        gameObject.SetActive(false);
	}

    // OnDestroy method : unsubscribes from the selection event
	private void OnDestroy () {
        EventDispatch.onCombatantSelection -= CombatantSelected;
	}

    // Update method : called at every frame
	private void Update () {
		if (Combatant != null) {
			UpdateLocation();
		}
	}

    // CombatantSelected method
    // Handler of the selection event subscribed in Awake.
    // Ignored if Combatant is null or another combatant was selected.
    // Otherwise the game object's state is set to reflect the selection
    // and the location is updated.
	private void CombatantSelected(ICombatant combatant, bool selected) {
        // Every marker receives every selection event, so only the one for this combatant reacts.
        if (Combatant == null || Combatant != combatant) {
            return;
        }
		gameObject.SetActive(selected);
		UpdateLocation();
	}

    // UpdateLocation method
    // Places the indicator at the combatant's world position plus the
    // location indicator offset of the combatant's type.
	private void UpdateLocation() {
        var newLocalScale = Combatant.WorldPosition +
                            ConfigUtils.GetLocationIndicatorOffset(Combatant.TypeId);
        locationIndicator.transform.position = newLocalScale;
	}
}
