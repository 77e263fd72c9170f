/*
 * Delegate-configured grid list that shows survivors as mission launch slabs.
 */
using UnityEngine;

public class MissionLaunchAutoListScript : DelegateAutoListScript<Survivor, MissionLaunchSlabScript>
{
}
