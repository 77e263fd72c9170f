/*
 * Delegate-configured grid list that shows survivors as HUD slabs.
 */
using UnityEngine;

public class SurvivorHudAutoListScript : DelegateAutoListScript<Survivor, SurvivorSlabScript>
{
}
