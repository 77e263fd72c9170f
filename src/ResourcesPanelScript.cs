/*
 * Resource bar showing food, water, scraps, science and occult totals. Reset sets every slab to
 * zero and replays the whole inventory through ItemAdded. After that, each inventory-change event
 * adds its amount. Food adds up nutrition rather than item counts. Reset runs at Start and again
 * after a game is loaded.
 */
using UnityEngine;
using System;

/// <summary>
/// Shows current resources
/// </summary>
public class ResourcesPanelScript : MonoBehaviour
{
    [SerializeField]
    private ResourceSlabScript foodSlab;
    [SerializeField]
    private ResourceSlabScript waterSlab;
    [SerializeField]
    private ResourceSlabScript scrapsSlab;
    [SerializeField]
    private ResourceSlabScript scienceSlab;
    [SerializeField]
    private ResourceSlabScript occultSlab;

    private double foodNutrition;

    /// <summary>
    /// Per-survivor use per hour is the rate times the hour length.
    /// </summary>
    public static float HungerPerHour { get { return Survivor.HungerRate * Utils.HourLength; } }
    public static float WaterPerHour { get { return Survivor.DrinkRate * Utils.HourLength; } }

    private void Awake()
    {
        EventDispatch.onRegionChanged += DisplayedRegionChanged;
    }

    private void Start()
    {
        EventDispatch.onInventoryChange += ItemAdded;
        EventDispatch.onAfterLoad += OnGameLoaded;
        Reset();
    }

    private void OnDestroy()
    {
        EventDispatch.onRegionChanged -= DisplayedRegionChanged;
        EventDispatch.onInventoryChange -= ItemAdded;
        EventDispatch.onAfterLoad -= OnGameLoaded;
    }

    public void DisplayedRegionChanged(Region region)
    {
    }

    /// <summary>
    /// True only for the base region.
    /// </summary>
    public static bool ShouldResourcesActivate(Region region)
    {
        return region.Id == RegionManager.BaseRegionId;
    }

    private void Reset()
    {
        foodNutrition = 0;
        // The food tooltip turns nutrition into hours of food per survivor. For example, 120
        // nutrition with HungerPerHour 2 and 3 survivors gives 120 / 2 / 3 = 20.
        foodSlab.Initialize(0, TextConstants.TooltipResourceFood,
            amount => Convert.ToInt64(amount / HungerPerHour / Utils.SurvivorCount));
        waterSlab.Initialize(0,
            string.Format(TextConstants.TooltipResourceWater, EntityTypeGetter<ItemType>.GetEntityType(ConfigConstants.ItemWater).GetDescription(true)),
            amount => Convert.ToInt64(amount / WaterPerHour / Utils.SurvivorCount));
        scrapsSlab.Initialize(0, EntityTypeGetter<ItemType>.GetEntityType(ConfigConstants.ItemScraps).Hover, null);
        scienceSlab.Initialize(0, EntityTypeGetter<ItemType>.GetEntityType(ConfigConstants.ItemScience).Hover, null);
        occultSlab.Initialize(0, EntityTypeGetter<ItemType>.GetEntityType(ConfigConstants.ItemOccult).Hover, null);

        // All totals were just set to zero, so current stacks are added again from scratch.
        foreach (var stack in GameState.Instance.inventory.AllItems)
        {
            ItemAdded(stack.Item, stack.Count);
        }
    }

    private void ItemAdded(ItemType item, long amount)
    {
        // Each check is separate, so one item can add to more than one slab if it matches more
        // than one.
        if (item.Properties.ContainsKey(ConfigConstants.PropertyNutrition))
        {
            // Food counts nutrition, not stacks: the exact total is kept and rounded only for display.
            foodNutrition += (double)item.GetPropertyValue<float>(ConfigConstants.PropertyNutrition, 0f) * amount;
            foodSlab.SetAmount(Convert.ToInt64(foodNutrition));
        }

        if (item.Id == ConfigConstants.ItemWater)
        {
            AddAmount(waterSlab, Convert.ToInt64(amount));
        }

        if (item.Id == ConfigConstants.ItemScraps)
        {
            AddAmount(scrapsSlab, amount);
        }

        if (item.Id == ConfigConstants.ItemScience)
        {
            AddAmount(scienceSlab, amount);
        }

        if (item.Id == ConfigConstants.ItemOccult)
        {
            AddAmount(occultSlab, amount);
        }
    }

    private void AddAmount(ResourceSlabScript slab, long amount)
    {
        // Adds to the shown total, so calls build up, and only Reset brings the total back to
        // zero.
        slab.SetAmount(slab.Amount + amount);
    }

    private void OnGameLoaded()
    {
        // Rebuilding from the loaded inventory stops loaded counts from being added on top of the
        // previous game's totals.
        Reset();
    }
}
