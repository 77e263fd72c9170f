/*
 * Delegate-configured grid list that shows survivor task groups as priority slabs.
 */
using UnityEngine;

/// <summary>
/// Adds nothing to the base, so its behaviour comes only from the assigned delegates.
/// </summary>
public class TaskPriorityAutoListScript : DelegateAutoListScript<SurvivorTaskGroup, TaskPrioritySlabScript>
{
}
