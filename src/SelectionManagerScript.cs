/*
 * Keeps the current selection, which is either a list of combatants of one concrete type or a
 * single tile or taskforce exposed as SelectedEntity. selectedObjectType marks the active kind,
 * and ClearSelection handles only the combatant case. Input comes from InputManagerScript: the
 * select-all key, numbered group keys read through the any-key callback, and drag-select, which
 * only clears the selection. Combatant changes are announced through EventDispatch; tile and
 * taskforce choices go through entitySelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SelectionManagerScript : MonoBehaviour
{
    public event Action<ISelectable> entitySelected;

    /// <summary>
    /// KeyId names with this prefix end in a group number: SelectSurvivor3 maps to group 3.
    /// </summary>
    private static string SelectSurvivorKeyPrefix = "SelectSurvivor";

    /// <summary>
    /// Assigned only in AddSelectedCombatant and never reset, so after the first combatant
    /// selection ClearSelection always runs its combatant branch.
    /// </summary>
    private Type selectedObjectType;
    private List<ICombatant> selectedCombatants = new List<ICombatant>();
    private ISelectable selectedEntity;

    public List<ICombatant> SelectedCombatants
    {
        get { return selectedCombatants; }
    }

    public ISelectable SelectedEntity
    {
        get { return selectedEntity; }
    }

    private void Awake()
    {
        var inputManager = FindObjectOfType<InputManagerScript>();
        inputManager.onDragSelect += OnDragSelect;
        inputManager.RegisterKeyPressed(KeyId.SelectAll, SelectAllSurvivors);
        inputManager.RegisterKeyPressed(KeyPressed);
    }

    private void OnDestroy()
    {
        var inputManager = FindObjectOfType<InputManagerScript>();
        if (inputManager != null)
        {
            inputManager.onDragSelect -= OnDragSelect;
            inputManager.UnregisterKeyPressed(KeyId.SelectAll, SelectAllSurvivors);
            inputManager.UnregisterKeyPressed(KeyPressed);
        }
    }

    #region API

    public void SelectTile(RegionTile tile)
    {
        ClearSelection();
        if (entitySelected != null)
        {
            // SelectedEntity is updated only when there is a subscriber to entitySelected.
            selectedEntity = tile;
            entitySelected(tile);
        }
    }

    public void ClearSelection()
    {
        if (selectedObjectType == null)
        {
            return;
        }
        selectedEntity = null;
        if (selectedObjectType == typeof(ICombatant))
        {
            // The list is emptied before the deselection events fire, so listeners already see the
            // cleared selection.
            var combatantsToDeselect = new List<ICombatant>(selectedCombatants);
           selectedCombatants.Clear();
            foreach (var combatant in combatantsToDeselect)
            {
                EventDispatch.TriggerOnCombatantSelection(combatant, false);
            }
        }
        else
        {
            Debug.LogError("selectedObjectType is not handled: " + selectedObjectType);
        }
    }

    public void TaskforceClicked(Taskforce taskforce)
    {
        ClearSelection();
        selectedEntity = taskforce;

        if (entitySelected != null)
        {
            entitySelected(taskforce);
        }
    }

    /// <summary>
    /// Leaving another selection kind clears it first; then the combatant's membership is flipped.
    /// </summary>
    public void ToggleCombatant(ICombatant combatant)
    {
        if (selectedObjectType != typeof(ICombatant))
        {
            ClearSelection();
        }

        if (selectedCombatants.Contains(combatant))
        {
            DeselectCombatant(combatant);
        }
        else
        {
            AddSelectedCombatant(combatant);
        }
    }

    public void SelectCombatant(ICombatant combatant)
    {
        ClearSelection();
        AddSelectedCombatant(combatant);
    }

    public void AddSelectedCombatant(ICombatant combatant)
    {
        // Mixing concrete types restarts the selection: with Survivors selected, adding an Enemy
        // leaves only the Enemy.
        if (selectedObjectType != typeof(ICombatant) ||
            (selectedCombatants.Count > 0 && selectedCombatants[0].GetType() != combatant.GetType()))
        {
            ClearSelection();
        }
        selectedObjectType = typeof(ICombatant);

        if (!selectedCombatants.Contains(combatant))
        {
            selectedCombatants.Add(combatant);
            EventDispatch.TriggerOnCombatantSelection(combatant, true);
        }
    }

    public void DeselectCombatant(ICombatant combatant)
    {
        if (selectedObjectType == typeof(ICombatant) && selectedCombatants.Contains(combatant))
        {
            selectedCombatants.Remove(combatant);
            EventDispatch.TriggerOnCombatantSelection(combatant, false);
        }
    }

    public void CombatantDragSelected(ICombatant combatant)
    {
        // Enemies are never added by drag selection.
        if (combatant is Enemy)
        {
            return;
        }
        AddSelectedCombatant(combatant);
    }

    public void OnDragSelect(Vector2 start, Vector2 end)
    {
        ClearSelection();
    }

    public void SelectAllSurvivors()
    {
        // After clearing, toggling adds each survivor in the displayed region.
        ClearSelection();
        foreach (Survivor survivor in GameManager.Instance.DisplayedRegion.survivors.AllSurvivors)
        {
            ToggleCombatant(survivor);
        }
    }

    private void KeyPressed(KeyId key)
    {
        if(!key.ToString().StartsWith(SelectSurvivorKeyPrefix))
        {
            return;
        }

        // int.Parse throws if the text after the prefix is not a number.
        var groupNumber = int.Parse(key.ToString().Substring(SelectSurvivorKeyPrefix.Length));
        // Holding SetSelectionGroup saves the current selection under the number instead of
        // recalling it.
        if (GameManager.Instance.InputManager.IsKeyHeld(KeyId.SetSelectionGroup))
        {
            SetSelection(groupNumber);
        }
        else
        {
            SelectGroup(groupNumber);
        }
    }

    private void SelectGroup(int groupNum)
    {
        if (GameState.Instance.survivorGroups.ContainsKey(groupNum))
        { 
            // Only group members present in the displayed region are used. The query is lazy and
            // is re-evaluated by Count, EqualsUnordered and the loop.
            var groupSurvivors = GameState.Instance.survivorGroups[groupNum].Where(x => GameManager.Instance.DisplayedRegion.survivors.ContainsSurvivor(x)).Select(x => GameState.Instance.allObjects.GetSurvivor(x));
            if (groupSurvivors.Count() == 0) { return; }
            // Pressing a group's key while exactly that group is selected centres the camera on
            // its first member instead.
            if (groupSurvivors.EqualsUnordered(selectedCombatants.Select(x => x as Survivor)))
            {
                GameManager.Instance.MainCamera.Reposition(groupSurvivors.First().MapPosition, true);
            }
            else
            {
                ClearSelection();
                foreach (var survivor in groupSurvivors)
                {
                    AddSelectedCombatant(survivor);
                }
            }
        }
    }

    private void SetSelection(int groupNum)
    {
        Debug.Log("Setting group " + groupNum);
        // Stores the Uids of the selected survivors only, replacing any previous members of the
        // group.
        GameState.Instance.survivorGroups[groupNum] = new List<long>(selectedCombatants.Where(x => x is Survivor).Select(x => (x as Survivor).Uid));
    }
    #endregion
}
