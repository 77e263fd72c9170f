/*
 * Delegate-configured grid list that shows survivors as priorities slabs.
 */
using UnityEngine;

public class SurvivorPrioritiesAutoListScript : DelegateAutoListScript<Survivor, SurvivorPrioritiesSlabScript>
{
}
