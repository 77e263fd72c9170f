/*
 * Delegate-configured grid list that shows tasks as task slabs.
 */
using UnityEngine;

public class TasksAutoListScript : DelegateAutoListScript<TaskBase, TaskSlabScript>
{
}
