using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the info panel that fits the current selection: the survivor sheet or enemy info for a
/// single selected combatant, the taskforce panel, the location panel for a scouted world location,
/// the object panel for a tile with an object, and the generic info list for any other tile.
/// Only one of them is open at a time; clearing the selection closes it.
/// </summary>
public class SelectedObjectInfoPanelScript : MonoBehaviour
{
    [SerializeField]
    private SurvivorInfoScript survivorInfo;
    [SerializeField]
    private SelectedEnemyInfoScript enemyInfo;
    [SerializeField]
    private TaskforceInfoPanelScript taskforceInfo;
    [SerializeField]
    private LocationInfoPanelScript locationInfo;
    [SerializeField]
    private RegionObjectInfoScript objectInfo;
    [SerializeField]
    private SelectedObjectInfoGenericScript tileInfo;

    private IEnumerable<PanelBaseScript> Panels
    {
        get { return new PanelBaseScript[] { survivorInfo, enemyInfo, taskforceInfo, locationInfo, objectInfo, tileInfo }; }
    }

    public bool IsOpen
    {
        get
        {
            foreach (PanelBaseScript panel in Panels)
            {
                if (panel.IsOpen)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Subscribed in Start, once GameManager has set up its SelectionManager in Awake.
    /// </summary>
    private void Start()
    {
        GameManager.Instance.SelectionManager.entitySelected += EntitySelected;
        EventDispatch.onCombatantSelection += CombatantSelectionChanged;
    }

    private void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.SelectionManager.entitySelected -= EntitySelected;
        }
        EventDispatch.onCombatantSelection -= CombatantSelectionChanged;
    }

    public void Close()
    {
        foreach (PanelBaseScript panel in Panels)
        {
            if (panel.IsOpen)
            {
                panel.Close();
            }
        }
    }

    private void EntitySelected(ISelectable entity)
    {
        Close();
        if (entity is Taskforce)
        {
            taskforceInfo.Initialize((Taskforce)entity);
            taskforceInfo.Open();
        }
        else if (entity is RegionTile)
        {
            ShowTile((RegionTile)entity);
        }
    }

    private void ShowTile(RegionTile tile)
    {
        // Enemies and loot of a location are known only once it is scouted.
        if (tile.WorldObject is RectangulareRegionObject && tile.Scouted)
        {
            locationInfo.Initialize(tile);
            locationInfo.Open();
        }
        else if (tile.RegionObject != null)
        {
            if (objectInfo.Initialize(tile, tile.RegionObject))
            {
                objectInfo.Open();
            }
        }
        else if (tileInfo.Initialize(tile, null))
        {
            tileInfo.Open();
        }
    }

    /// <summary>
    /// Shows the one selected combatant; with none or several selected, the combatant panels close.
    /// </summary>
    private void CombatantSelectionChanged(ICombatant combatant, bool selected)
    {
        List<ICombatant> selection = GameManager.Instance.SelectionManager.SelectedCombatants;
        Close();
        if (selection.Count != 1)
        {
            return;
        }
        if (selection[0] is Survivor)
        {
            survivorInfo.Initialize((Survivor)selection[0]);
            survivorInfo.Open();
        }
        else if (selection[0] is Enemy && enemyInfo.Initialize((Enemy)selection[0]))
        {
            enemyInfo.Open();
        }
    }
}
