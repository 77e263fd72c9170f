using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Tracks the selected combat units, draws a cover drawer for each and shows their averaged hit
/// chances, target and ability commands.
/// </summary>
public class SelectedCombatUnitDisplay : MonoBehaviour {
	private Dictionary<CombatUnit, CoverDrawerScript> coverDrawers = new Dictionary<CombatUnit, CoverDrawerScript>();
	private List<CombatUnit> selectedUnits = new List<CombatUnit>();
	private IEnumerable<CombatUnit> possibleTargets;
	private SelectedCombatUnitTargetDisplay targetDisplay;
	private Region region;

    // Update method. Called every frame.
    //  - Calls ShowHitPercents if any unit is selected.
	private void Update() {
		// Returning on an empty selection also keeps ShowHitPercents from dividing by a zero
		// count.
		if (selectedUnits.Count == 0) {
			return;
		}
		ShowHitPercents();
	}

    // Awake method. Takes the shared SelectedCombatUnitTargetDisplay instance.
	private void Awake() {
		targetDisplay = SelectedCombatUnitTargetDisplay.Instance;
	}
    
    // OnDestroy method. Called when the instance of this class is destroyed
    // Calls Cleanup method of this class
	private void OnDestroy () {
        Cleanup();
	}

    // Initialize method. Stores the region the units are in.
	public void Initialize(Region region) {
		this.region = region;
	}

    // OnUnitSelection method. Called when a unit is selected or deselected.
   	public void OnUnitSelection(CombatUnit selectedUnit, bool selected, IEnumerable<CombatUnit> possibleTargets) {
        if (selected) {
			// Targets are replaced only on selection; deselection keeps the last set so
			// HideHitPercents can still clear them.
			this.possibleTargets = possibleTargets;
			UnitSelected(selectedUnit);
		} else {
			UnitDeselected(selectedUnit);
		}
	}

	/// <summary>
	/// The unit argument is not used; the ability commands are rebuilt for the whole selection.
	/// </summary>
	public void RefreshCommands(CombatUnit unit) {
		SetupAbilitiesDisplay();
	}

    // Shows on every possible target the average hit chance of the selected units.
	private void ShowHitPercents() {
		// possibleTargets must be set before this runs; it is assigned only by OnUnitSelection
		// with selected true.
		foreach (var target in possibleTargets) {
			float hitChance = 0;
			foreach (var selectedUnit in selectedUnits) {
				hitChance += selectedUnit.GetHitChance(target);
			}
			// Averaged over the selection, e.g. two units at 0.6 and 0.8 show 0.7 on the target.
			target.CombatantScript.ShowHitChance(hitChance / selectedUnits.Count);
		}
	}

    // Hides the hit chance on every possible target.
	private void HideHitPercents() {
		foreach (var target in possibleTargets) {
			if (target.CombatantScript != null) {
				target.CombatantScript.HideHitChance();
			}
		}
	}

    // ShowRangeDisplay method. Shows the range display of the unit's combatant script.
	private void ShowRangeDisplay(CombatUnit unit) {
		if (unit.CombatantScript != null) {
			unit.CombatantScript.ShowRangeDisplay();
		}
	}

    // HideRangeDisplay method. Hides the range display of the unit's combatant script.
	private void HideRangeDisplay(CombatUnit unit) {
		if (unit.CombatantScript != null) {
			unit.CombatantScript.HideRangeDisplay();
		}
	}

    // UnitSelected method. Range display and target display apply to the selected unit.
    // A CoverDrawerScript is created and initialized for it as well.
	private void UnitSelected(CombatUnit unit) {
		// Selecting a unit twice is ignored, so it gets one cover drawer and one set of handlers.
		if (selectedUnits.Contains(unit)) {
			return;
		}

		selectedUnits.Add(unit);

		ShowRangeDisplay(unit);

		// The drawer is parented to the combatant's transform, so it moves with the unit and is
		// destroyed along with it.
		coverDrawers[unit] = new GameObject("CoverDrawer").AddComponent<CoverDrawerScript>();
		coverDrawers[unit].transform.SetParent(unit.CombatantScript.transform);
		coverDrawers[unit].Initialize(unit.CombatantScript, region);
		ShowHitPercents();
		UpdateTargetDisplay();
		SetupAbilitiesDisplay();
	}
	
    // UnitDeselected. Range display and targeting are removed.
    // The CoverDrawerScript object of the unit is destroyed.
    private void UnitDeselected(CombatUnit unit) {
		if (!selectedUnits.Contains(unit)) {
			return;
		}
		GameManager.Instance.PanelManager.SetupCombatCommands();
		// Removed before the displays refresh, so the target and ability displays see the
		// remaining selection.
		selectedUnits.Remove(unit);
		HideRangeDisplay(unit);
		// Unsubscribes the handler that UpdateTargetDisplay attached while this was the only
		// selected unit.
		unit.targetChanged -= targetDisplay.TargetSet;
        if (coverDrawers[unit] != null && coverDrawers[unit].gameObject != null)
        {
            // Destroyed immediately so the drawer is gone at once, even during teardown in
            // OnDestroy.
            UnityEngine.Object.DestroyImmediate(coverDrawers[unit].gameObject);
        }
		UpdateTargetDisplay();
		SetupAbilitiesDisplay();
		if (selectedUnits.Count == 0) {
			HideHitPercents();
		} else {
			ShowHitPercents();
		}
	}

    // Shows the target of a single selected unit and follows its target changes.
	private void UpdateTargetDisplay() {
		// Only one selected unit gets its target shown and followed; with zero or several, the
		// indicator is hidden.
		foreach (var unit in selectedUnits) {
			unit.targetChanged -= targetDisplay.TargetSet;
		}
		if (selectedUnits.Count == 1) {
			targetDisplay.TargetSet(selectedUnits[0].CurrentTarget);
			selectedUnits[0].targetChanged += targetDisplay.TargetSet;
		} else {
			targetDisplay.TargetSet(null);
		}
	}

    // Called from OnDestroy method. Deselects all selected units.
	private void Cleanup() {
		// Iterates over a copy because UnitDeselected removes units from selectedUnits.
		List<CombatUnit> localSelectedUnits = new List<CombatUnit>(selectedUnits);
		foreach (var unit in localSelectedUnits) {
			UnitDeselected(unit);
		}
	}

    // SetupAbilitiesDisplay method.
    //  - if exactly one unit is selected and it is a survivor,
    //      then setup abilities commands of GameManager's Panel Manager
    //  - if more than one unit is selected and the first is a survivor,
    //      add the retreat ability if the displayed region is not the base region,
    //      then setup multi-survivor abilities of the panel manager.
    //  - Otherwise, setup empty ability commands of the panel manager
	private void SetupAbilitiesDisplay() {
        if (selectedUnits.Count == 1 && selectedUnits[0].Combatant is Survivor)
        {
            var survivor = selectedUnits[0].Combatant as Survivor;
            GameManager.Instance.PanelManager.SetupAbilitiesCommands(survivor as Survivor, survivor.Abilities, selectedUnits[0].IsAbilityAvailable);
        }
        else if (selectedUnits.Count > 1 && selectedUnits[0].Combatant is Survivor)
        {
            List<AbilityType> abilityTypes = new List<AbilityType>();

            // Only add retreat ability if not in base region
            if (GameManager.Instance.DisplayedRegion != GameState.Instance.regions.BaseRegion)
            {
                abilityTypes.Add(EntityTypeGetter<AbilityType>.GetEntityType(ConfigConstants.AbilityRetreat));
            }

            // Only survivors from the selection are passed; the retreat ability is the one shared
            // command here.
            GameManager.Instance.PanelManager.SetupMultiSurvivorAbilities(selectedUnits.Where(x => x.Combatant is Survivor).Select(x => x.Combatant as Survivor), abilityTypes);
        }
        else
        {
            GameManager.Instance.PanelManager.SetupAbilitiesCommands(null, new List<AbilityType>(), null);
        }
    }
}
