/*
 * Shows survivors in a list window, keeping only those the caller's predicate accepts and ordering
 * them by Uid. Initialize stores the predicate, sets the sort key and opens the window; ShouldShow
 * then applies the predicate to each survivor. A click on a row selects, toggles or centers the
 * camera on that survivor, depending on modifier input and current selection.
 */
using System;
using System.Linq;

public class SurvivorHudPanelScript : ListWindowBaseScript<Survivor, SurvivorSlabScript>
{
    private SurvivorSlabScript _slabPrefab;

    private Func<Survivor, bool> filter;

    /// <summary>
    /// Static, so every instance shares this one-element array; each row receives the same
    /// reference as its properties.
    /// </summary>
    private static object[] props = { true };

    public SurvivorHudPanelScript()
        : base()
    { }

    public virtual void Initialize(IContainer<Survivor> survivors, Func<Survivor, bool> filter)
    {
        base.Initialize(survivors, "Survivors");
        // ShouldShow invokes this delegate directly, so a null filter throws once rows are
        // evaluated.
        this.filter = filter;
        ListComponent.Sort = (x => x.Uid);
        Open();
    }

    protected override SurvivorSlabScript SlabPrefab
    {
        get
        {
            // The prefab is loaded once and cached in the field.
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<SurvivorSlabScript>.GetLoader(StringConstants.PrefabsDir).
                    GetResource("SurvivorPanelSlabPrefab");
            }

            return _slabPrefab;
        }
    }

    protected override UnityEngine.Events.UnityAction GetOnClick(Survivor item)
    {
        return delegate
        {
            OnClickInternal(item);
        };
    }

    /// <summary>
    /// When additive selection is held, the survivor is toggled in or out of the selection. If it
    /// is already the only selected combatant, the camera moves to its map position instead.
    /// Otherwise it becomes the selection. So a second click on a lone selected survivor centers
    /// the view on it.
    /// </summary>
    protected void OnClickInternal(Survivor item)
    {
        if (GameManager.Instance.InputManager.AdditiveSelectionHeld)
        {
            GameManager.Instance.SelectionManager.ToggleCombatant(item);
        }
        else if (GameManager.Instance.SelectionManager.SelectedCombatants.Contains(item) &&
                 GameManager.Instance.SelectionManager.SelectedCombatants.Count == 1)
        {
            GameManager.Instance.MainCamera.Reposition(item.MapPosition, true);
        }
        else
        {
            GameManager.Instance.SelectionManager.SelectCombatant(item);
        }
    }

    protected override bool ShouldShow(Survivor item)
    {
        return filter(item);
    }

    protected override object[] GetProperties(Survivor item)
    {
        return props;
    }
}
