/*
 * Grid list of info slab items without delegate hooks; its object attribute prefab is looked up
 * every time it is read.
 */
using UnityEngine;

public class ObjectAttributeAutoListScript : AutoListComponentScript<IInfoSlab, ObjectAttributeSlabScript>
{
    public override ObjectAttributeSlabScript SlabPrefab 
    {
        get 
        {
            return ResourceLoader<ObjectAttributeSlabScript>.GetLoader("Prefabs").GetResource("ObjectAttributeSlabPrefab", false);
        }
    }
}
