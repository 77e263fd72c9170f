/// <summary>
/// Places objects of one configured type in the base region through RegionGenerator. The config is
/// kept so that a new ClusterDistributor is built on every run, and each run computes its own
/// placement.
/// </summary>
[EventStepActionType("creatingbaseobject")]
public class EventActionCreateBaseObject : EventStepAction {
    private RegionObjectType objType;
    private ConfigEntity config;

    public EventActionCreateBaseObject(EventStep eventStep, ConfigEntity config) : base(eventStep, config) {
        objType = EntityTypeGetter<RegionObjectType>.GetEntityType(config.GetValue(ConfigConstants.PropertyObject));
        this.config = config;
    }

    public override void PerformAction(RandomEvent randomEvent) {
        Region region = GameState.Instance.regions.BaseRegion;
        ClusterDistributor distributor = new ClusterDistributor(region, config);
        RegionGenerator.GenerateObjectsFromClusters(region, objType, distributor);
    }
}
