/*
 * Holds game-wide static events that decouple the code raising a change from the code reacting to
 * it. Each Trigger method raises its event and does nothing when nobody is subscribed. Because the
 * events are static, a subscriber stays referenced until it unsubscribes.
 */
using System;

public static class EventDispatch
{
  public static event Action<ICombatant, bool> onCombatantSelection;
  public static event Action<Survivor, CraftingType> onItemCrafted;
  public static event Action<Survivor, ConstructionObject> onBuildingComplete;
  public static event Action onCleanupBeforeLoad;
  public static event Action onAfterLoad;
  public static event Action onGraphicsChanged;
  public static event Action<Region> onRegionChanged;
  public static event Action<RegionObject, bool> onRegionObjectSelected;
  public static event Action<bool> onScavengeComplete;
  public static event Action<ItemType, long> onInventoryChange;
  public static event Action<long> onDayChanged;
  public static event Action<long> onHourChanged;

  /// <summary>
  /// The null check is required because invoking an event with no handlers would throw
  /// NullReferenceException.
  /// </summary>
  public static void TriggerOnCombatantSelection(ICombatant combatant, bool selected)
  {
    if (onCombatantSelection != null)
      onCombatantSelection(combatant, selected);
  }

  public static void TriggerItemCrafted(Survivor doer, CraftingType blueprint)
  {
    if (onItemCrafted != null)
      onItemCrafted(doer, blueprint);
  }

  public static void TriggerBuildingComplete(Survivor doer, ConstructionObject buildingObject)
  {
    if (onBuildingComplete != null)
      onBuildingComplete(doer, buildingObject);
  }

  public static void TriggerCleanupBeforeLoad()
  {
    if (onCleanupBeforeLoad != null)
      onCleanupBeforeLoad();
  }

  public static void TriggerAfterLoad()
  {
    if (onAfterLoad != null)
      onAfterLoad();
  }

  public static void TriggerGraphicsChanged()
  {
    if (onGraphicsChanged != null)
      onGraphicsChanged();
  }

  public static void TriggerRegionChanged(Region region)
  {
    if (onRegionChanged != null)
      onRegionChanged(region);
  }

  public static void TriggerRegionObjectSelected(RegionObject regionObject, bool selected)
  {
    if (onRegionObjectSelected != null)
      onRegionObjectSelected(regionObject, selected);
  }

  public static void TriggerScavengeComplete(bool didWin)
  {
    if (onScavengeComplete != null)
      onScavengeComplete(didWin);
  }

  public static void TriggerInventoryChange(ItemType item, long amount)
  {
    if (onInventoryChange != null)
      onInventoryChange(item, amount);
  }

  public static void TriggerDayChanged(long newDay)
  {
    if (onDayChanged != null)
      onDayChanged(newDay);
  }

  public static void TriggerHourChanged(long hour)
  {
    if (onHourChanged != null)
      onHourChanged(hour);
  }
}
