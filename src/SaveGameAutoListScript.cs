/*
 * Delegate-configured grid list that shows save game slots as save slabs.
 */
using UnityEngine;

public class SaveGameAutoListScript : DelegateAutoListScript<SaveGameSlot, SaveGameSlabScript>
{
}
