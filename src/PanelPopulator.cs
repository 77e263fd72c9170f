using UnityEngine;

/// <summary>
/// Script to initialize a Panel by instantiating something and grafting it on the PanelRoot
/// </summary>
public class PanelPopulator : MonoBehaviour
{
    private void Awake()
    {
        var prefab = ResourceLoader<RectTransform>.GetLoader("Prefabs").GetResource("PanelNotebookBackgroundPrefab", false);
        InstantiateAndMakeFullSizeChild(prefab, 0);
    }

    private RectTransform InstantiateAndMakeFullSizeChild(RectTransform prefab, int siblingIndex)
    {
        // The stretch anchors with a zero sizeDelta make the child fill its parent exactly.
        RectTransform trans = Instantiate(prefab);
        trans.localPosition = Vector3.zero;
        // Passing false keeps local values rather than world position, so the reset above survives
        // the reparenting.
        trans.SetParent(transform, false);
        trans.localScale = Vector3.one;
        trans.sizeDelta = Vector2.zero;
        trans.anchorMax = Vector2.one;
        trans.anchorMin = Vector2.zero;
        // Index 0 puts the background behind every existing child of the panel.
        trans.SetSiblingIndex(siblingIndex);
        return trans;
    }
}
