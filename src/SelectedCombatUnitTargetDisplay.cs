using UnityEngine;

/// <summary>
/// Single shared indicator placed over the target of the one selected unit.
/// </summary>
public class SelectedCombatUnitTargetDisplay : MonoBehaviour {
	[SerializeField]
	private SpriteRenderer locationIndicator;
	private CombatUnit target;

    // Awake method. Registers the instance and sets the sorting order.
    // Calls Cleanup Method.
    private void Awake() {
		// Registered in Awake so SelectedCombatUnitDisplay can take the instance in its own Awake.
		Instance = this;
        locationIndicator.sortingOrder = ZPositions.SelectedUnitTargetIndicator;
		Cleanup();
	}

    // TargetSet method
    // Cleanup method is called first. Target variable is updated with input argument
    // If target variable is then set to null, this method returns out of the method.
   	public void TargetSet(CombatUnit target) {
		// Unity's overloaded == makes this true after destruction, so a late targetChanged event
		// does nothing.
		if (this == null || gameObject == null) {
			return;
		}

        Cleanup();
        this.target = target;
		if (target == null) {
			return;
		}
		// The object stays inactive until a non-null target arrives, which also stops Update.
		gameObject.SetActive(true);
		UpdateLocation();
	}

    // OnDestroy method.
	private void OnDestroy () {
		Cleanup();
	}

    // Update method
    // Calls UpdateLocation if the target variable is not null
	private void Update() {
		if (target != null) {
			UpdateLocation();
		}
	}

    // Cleanup method. Deactivates the indicator and clears the target.
	private void Cleanup() {
        if (this != null && gameObject != null)
        {
            gameObject.SetActive(false);
        }
		target = null;
	}

    // UpdateLocation method. Places the indicator at the target's world position
    // plus the location indicator offset of the combatant's type.
	private void UpdateLocation() {
		var newTargetPosition = (Vector2)(target.WorldPosition + ConfigUtils.GetLocationIndicatorOffset(target.Combatant.TypeId));
		locationIndicator.transform.position = newTargetPosition;
	}

	public static SelectedCombatUnitTargetDisplay Instance { get; private set; }
}
