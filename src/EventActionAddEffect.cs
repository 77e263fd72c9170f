/// <summary>
/// Adds a timed effect by id through the global effect manager, or removes that effect when remove
/// is set. Duration defaults to 0 and remove to false; a remove value other than true or false
/// makes bool.Parse throw.
/// </summary>
[EventStepActionType("addeffect")]
public class EventActionAddEffect : EventStepAction {
    private string effect;
    private bool remove;
    private float duration;
    
    public EventActionAddEffect(EventStep eventStep, ConfigEntity config) : base(eventStep, config) {
        this.effect = config.GetValue("effect");
        this.duration = float.Parse(config.GetValueOrDefault("duration", "0"));
        this.remove = bool.Parse(config.GetValueOrDefault("remove", "false"));
    }

    public override void PerformAction(RandomEvent randomEvent) {
        if (remove) {
            GameState.Instance.effectManager.RemoveEffect(effect);
        } else {
            GameState.Instance.effectManager.AddEffect(new ActiveEffect(effect, duration));
        }
    }
}
