/// <summary>
/// Grid list of enemy counts without delegate hooks; the enemy slab prefab is loaded on first use
/// and then cached.
/// </summary>
public class EnemyAutoListScript : AutoListComponentScript<EnemyCount, EnemySlabScript>
{
    private EnemySlabScript _slabPrefab;

    public override EnemySlabScript SlabPrefab 
    {
        get 
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<EnemySlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("EnemySlabPrefab", false);
            }
            return _slabPrefab;
        }
    }
}
