/// <summary>
/// Enables displaying tasks grouped by the survivor
/// performing them.  Most information needed for the display exists only in
/// TaskBase instances - so we create a new instance which can reference
/// the survivor.
/// </summary>
public class SurvivorTaskGroup : IIdentifiable
{
    public Survivor survivor;
    public ActionGroupTask taskGroup;

    public SurvivorTaskGroup(Survivor survivor, ActionGroupTask taskGroup)
    {
        this.survivor = survivor;
        this.taskGroup = taskGroup;
    }

    /// <summary>
    /// The id comes from the wrapped group, so two survivors on one group share an id.
    /// </summary>
    public string Id { get { return taskGroup.Id; } }
}
