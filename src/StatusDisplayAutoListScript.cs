/*
 * Grid list of combat unit status displays without delegate hooks. Its status slab prefab is
 * loaded on first use and then cached, so later refreshes reuse it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StatusDisplayAutoListScript : AutoListComponentScript<CombatUnitStatusDisplay, StatusDisplaySlabScript>
{
    private StatusDisplaySlabScript _slabPrefab;

    public override StatusDisplaySlabScript SlabPrefab 
    {
        get 
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<StatusDisplaySlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("StatusDisplaySlabPrefab", false);
            }
            return _slabPrefab;
        }
    }
}
