/*
 * Hover panel for one research: it fills the shared cost display from the research type's costs,
 * name and description, and then lists what that research unlocks.
 */
using UnityEngine;

public class ResearchCostsPanelScript : CostsPanelScript
{
    [SerializeField]
    protected ResearchUnlockAutoListScript unlocksList;

    public void Initialize(RectTransform panel, Research research)
    {
        Initialize(research.Type.Costs, panel, research.DisplayName, research.Type.Description, string.Empty, true);
        unlocksList.Initialize(research.Type.Unlocks);
        unlocksList.RefreshDisplay();
    }
}
