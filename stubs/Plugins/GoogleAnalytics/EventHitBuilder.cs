// Stands in for the Google Analytics V3 plug-in's EventHitBuilder: an event hit (category, action, label, value).
public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
	internal string eventCategory = "";
	internal string eventAction = "";
	internal string eventLabel = "";
	internal long eventValue;

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		this.eventCategory = eventCategory;
		return this;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		this.eventAction = eventAction;
		return this;
	}

	public EventHitBuilder SetEventLabel(string eventLabel)
	{
		this.eventLabel = eventLabel;
		return this;
	}

	public EventHitBuilder SetEventValue(long eventValue)
	{
		this.eventValue = eventValue;
		return this;
	}
}
