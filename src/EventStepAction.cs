/*
 * Serves as the base for step actions. Create instantiates, through reflection, the class named in
 * config, passing the step and config, so every subclass needs a constructor taking (EventStep,
 * ConfigEntity).
 */
using System;
using UnityEngine;

public abstract class EventStepAction {
    protected EventStep eventStep;

    public abstract void PerformAction(RandomEvent randomEvent);

    public EventStepAction(EventStep eventStep, ConfigEntity config) {
        this.eventStep = eventStep;
    }

    public static EventStepAction Create(EventStep eventStep, ConfigEntity config) {
        var className = config.GetValue(ConfigConstants.PropertyClass);
        var result = Activator.CreateInstance(Type.GetType(className), eventStep, config) as EventStepAction;
        // A type that is not an EventStepAction fails the as cast, is logged, and gives null.
        if (result == null) {
            Debug.LogErrorFormat("Can't instantiate event action of type: {0}", className);
            return null;
        }

        return result;
    }
}
