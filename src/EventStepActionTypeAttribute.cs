using System;

/// <summary>
/// Tags an event step action class with its id in the events config.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class EventStepActionTypeAttribute : Attribute
{
    public EventStepActionTypeAttribute(string id)
    {
        Id = id;
    }

    public string Id { get; private set; }
}
