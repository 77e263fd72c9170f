/*
 * Describes a labelled button for generic slab lists. Each instance takes a new id from the
 * stateless id counter. The display name is converted from the updating label, and the inventory
 * slab prefab is looked up through the resource loader each time it is read.
 */
using UnityEngine;
using UnityEngine.Events;

public class ButtonSlot : IIdentifiable, IInfoSlab, IDisplayName, ISlabTextAndAction
{
    UpdatingString label;

    public ButtonSlot(UpdatingString label, UnityAction onClick)
    {
        Id = GameManager.Instance.NextIdStateless.ToString();
        Label = label;
        Action = onClick;
    }

    public string Id { get; private set; }

    public UpdatingString Label { get; private set; }

    public UnityAction Action { get; private set; }

    public string DisplayName
    {
        get { return (string)Label; }
    }

    public SlabBase Prefab
    {
        get { return ResourceLoader<InventorySlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("InventorySlabPrefab", false); }
    }
}
