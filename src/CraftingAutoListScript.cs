/*
 * Binds the delegate-driven auto list to crafting types, each shown with an item slab.
 */
using UnityEngine;

public class CraftingAutoListScript : DelegateAutoListScript<CraftingType, ItemSlabScript> {

}
