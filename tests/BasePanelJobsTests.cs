// Base jobs on the panels: crafting, research, info panels, healing,
// inventory and resource bar, equipment, the survivor sheet, object updates and effects, each played through the
// Player's start.
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class BasePanelJobsTests : GameTest
{
    private void NewGame()
    {
        StartNewGame("12345");
        Run("wait 50");
    }

    private static Survivor Survivor(string name)
    {
        return GameState.Instance.regions.BaseRegion.survivors.AllSurvivors.First(s => s.Name == name);
    }

    /// <summary>The screen lines whose path contains <paramref name="part"/>.</summary>
    private string[] Lines(string part)
    {
        return Run("screen").Split('\n').Where(l => l.Contains(part)).ToArray();
    }

    // ------------------------------------------------------------------ the jobs

    [Fact]
    public void CraftingMakesItemsAtTheirStation()
    {
        NewGame();
        Console("add item metal 20", "spawn object workbench 12 12");
        // Ordered while paused, the canned food first.
        Run("key Space", "key C", "hold LeftShift", "click \"ItemSlabPrefab (cannedfood)\"", "release LeftShift", "click \"ItemSlabPrefab (leatherjacket)\"", "key Space");

        // Costs are paid when ordered: 4 scraps for the jacket; Shift orders up to 5 canned food (4 berries and 1
        // metal each) and stops when the 10 berries run out after 2.
        Assert.Equal(10, Count("scraps"));
        Assert.Equal(18, Count("metal"));
        Assert.Equal(2, Count("berries"));
        Assert.Single(Lines("(leatherjacket)/producedLabel: text \"+1\""));
        Assert.Equal(4, GameState.Instance.productionInventory.GetItemCount("cannedfood"));

        Run("wait 1200");
        // The jacket comes before canned food in the crafting priorities, so it is made first.
        Assert.Equal(4, GameState.Instance.productionInventory.GetItemCount("cannedfood"));
        Assert.Equal(1, Count("leatherjacket"));
        Assert.Contains(Lines("LogPanel"), l => l.Contains("Crafted 1 x Leather Jacket"));
    }

    [Fact]
    public void ResearchPaysCostsAndUnlocks()
    {
        NewGame();
        Console("add item physics1 7");
        Assert.DoesNotContain("pistol", string.Join(",", GameState.Instance.craftingPriorities.Where(id => EntityTypeGetter<CraftingType>.GetEntityType(id).ResearchAvailable)));
        Run("key R", "click \"ResearchSlabPrefab (tools)\"");

        Assert.True(EntityTypeGetter<ResearchType>.GetEntityType("tools").IsResearched);
        Assert.Equal(5, Count("physics1"));
        Assert.Contains(Lines("LogPanel"), l => l.Contains("Tools researched"));
        Assert.Single(Lines("(tools)/bgCompleteSlider: slider 1"));
        // Its effect applies; the research that needs it is now open, but firearms lacks its metal.
        Assert.Equal(1.25f, GameState.Instance.effectManager.GetMultiplier("gatherrate"), 3);
        Assert.Single(Lines("(fortification)/button: button"), l => !l.Contains("not interactable"));
        Assert.Single(Lines("(firearms)/button: button (not interactable)"));
    }

    [Fact]
    public void InfoPanelsAndTheBackChain()
    {
        NewGame();
        Run("key R", "rclick \"ResearchSlabPrefab (firearms)\"");
        Assert.Single(Lines("researchInfoPanel/titleLabel: text \"Firearms\""));
        Assert.Single(Lines("researchInfoPanel/requiredResearchText: text \"Tools\""));
        Assert.Single(Lines("researchInfoPanel/costsList/items/CostSlabPrefab (metal)/costLabel: text \"0/2\""));

        // An unlock opens its item; Back returns to the research, Backspace to the research list.
        Run("rclick \"ResearchUnlockSlabPrefab (pistol)\"");
        Assert.Single(Lines("itemInfoPanel/titleLabel: text \"Pistol\""));
        Assert.Empty(Lines("researchInfoPanel/titleLabel"));
        Run("click backButton");
        Assert.Single(Lines("researchInfoPanel/titleLabel: text \"Firearms\""));
        Assert.Empty(Lines("itemInfoPanel/titleLabel"));
        Run("key Backspace");
        Assert.Empty(Lines("researchInfoPanel/titleLabel"));
        Assert.Single(Lines("researchPanel/titleLabel: text \"Research\""));

        // A new chain from another panel: Back returns to that panel, not to the old chain.
        Run("rclick \"ResearchSlabPrefab (firearms)\"", "rclick \"ResearchUnlockSlabPrefab (pistol)\"", "rclick requiredWorkstationRightclickAction",
            "click objectInfoPanel/closeButton", "key I", "rclick \"ItemSlabPrefab (wood)\"", "click backButton");
        Assert.Single(Lines("inventoryPanel/titleLabel: text \"Inventory\""));
        // An item that can't be crafted shows no crafting controls (none kept from the item before).
        Run("rclick \"ItemSlabPrefab (cannedfood)\"", "rclick \"CostSlabPrefab (berries)\"");
        Assert.EndsWith("(hidden)", Lines("itemInfoPanel/").Single(l => l.Contains("/autoCraftToggle:")));
        Assert.EndsWith("(hidden)", Lines("itemInfoPanel/").Single(l => l.Contains("/costsTitle/textObj:")));
        Assert.All(Lines("itemInfoPanel/").Where(l => l.Contains("/costsList/")), l => Assert.EndsWith("(hidden)", l));
    }

    [Fact]
    public void HealingAtTheInfirmaryUsesMedicine()
    {
        NewGame();
        Run("click Hank");
        Console("set survivor health 40", "spawn object infirmary 15 15");
        Run("mouse 15.5 15.5", "click \"SpriteAndHoverSlabPrefab (healdialog)\"");
        // Only the injured survivor is offered: 2 of the 4 medicine bring 40 up to 90.
        Assert.Single(Lines("healPanel/listGameObject/items/HealSlabPrefab"), l => l.EndsWith(")/selectionToggle: toggle on"));
        Assert.Single(Lines("healPanel/totalCostText: text \"2/4\""));

        Run("click doneButton");
        Assert.Equal(2, Count("medicine"));
        Assert.True(GameState.Instance.tasks.HasTaskOfType<HealTask>(ConfigConstants.TaskGroupNeeds, Survivor("Hank")));
        // At one health a game minute, 300 frames (20 game minutes, the walk included) heal only part of the 50.
        Run("wait 300");
        Assert.True(Survivor("Hank").Health < 90f);
        Run("wait 600");
        Assert.Equal(90f, Survivor("Hank").Health, 1);
        Assert.False(GameState.Instance.tasks.HasTaskOfType<HealTask>(ConfigConstants.TaskGroupNeeds, Survivor("Hank")));
    }

    [Fact]
    public void InventoryPanelAndResourceBarFollowTheStock()
    {
        NewGame();
        Run("key I");
        Assert.Single(Lines("inventoryPanel/listGameObject/items/ItemSlabPrefab (water)/countLabel: text \"20\""));
        Assert.Single(Lines("inventoryPanel/listGameObject/items/ItemSlabPrefab (scraps)/countLabel: text \"14\""));
        Assert.Single(Lines("ResourcesPanel/scrapsSlab/count: text \"14\""));

        Console("add item scraps 6", "add item physics1 3");
        Assert.Single(Lines("inventoryPanel/listGameObject/items/ItemSlabPrefab (scraps)/countLabel: text \"20\""));
        Assert.Single(Lines("inventoryPanel/listGameObject/items/ItemSlabPrefab (physics1)/countLabel: text \"3\""));
        Assert.Single(Lines("ResourcesPanel/scrapsSlab/count: text \"20\""));
        Assert.Single(Lines("ResourcesPanel/scienceSlab/count: text \"3\""));

        // Closed, then opened while the HUD is off: it shows once the HUD is back.
        Run("key I");
        Console("set hud");
        Run("key I");
        Console("set hud");
        Assert.Single(Lines("inventoryPanel/listGameObject/items/ItemSlabPrefab (scraps)/countLabel: text \"20\""));
    }

    [Fact]
    public void EquippingAndUnequippingChangesStats()
    {
        NewGame();
        Survivor hank = Survivor("Hank");
        float unarmed = hank.Damage;
        Run("click Hank", "click weaponSlab");
        Assert.Single(Lines("itemSelectPanel/titleLabel: text \"Select Weapon\""));
        Run("click \"ItemSlabPrefab (knife)\"");

        Assert.Equal("knife", hank.Weapon.Id);
        Assert.Equal(0, Count("knife"));
        Assert.NotEqual(unarmed, hank.Damage);
        Assert.Single(Lines("SurvivorInfo/weaponSlab/itemImage: image item_knife"));

        Run("hover weaponSlab", "click unequipButton");
        Assert.Null(hank.Weapon);
        Assert.Equal(1, Count("knife"));
        Assert.Equal(unarmed, hank.Damage);
        Assert.Empty(Lines("SurvivorInfo/weaponSlab/itemImage: image item_knife"));
    }

    [Fact]
    public void SurvivorSheetCustomisationAndRename()
    {
        NewGame();
        Survivor hank = Survivor("Hank");
        Run("click Hank");
        Assert.Single(Lines("SurvivorInfo/healthSlider/valueText"));
        Assert.Contains(Lines("SurvivorInfo/skillsGrid"), l => l.Contains("text \"Gathering\""));
        Assert.NotEmpty(Lines("SurvivorInfo/traitGrid/traitPrefab(Clone)/traitName"));

        string hair = hank.HairPrefab;
        Run("click customizeButton", "type nameInput Henry", "click hairSelection/nextButton");
        Assert.Equal("Henry", hank.Name);
        Assert.NotEqual(hair, hank.HairPrefab);
        Assert.Single(Lines("SurvivorHudPanel/listGameObject/items/SurvivorPanelSlabPrefab (" + hank.Id + ")/survivorName: text \"Henry\""));
        Assert.Single(Lines("SurvivorInfo/nameField: input \"Henry\""));
        Assert.Single(Lines("SurvivorInfo/titleLabel: text \"Henry\""));
        Assert.Single(Lines("survivorCustomizer/titleLabel: text \"Henry\""));

        // Random shows the new hair in its selector.
        Run("click randomButton");
        Assert.Single(Lines("survivorCustomizer/hairSelection/valueLabel: text \"" + (System.Array.IndexOf(hank.Type.HairPrefabs, hank.HairPrefab) + 1) + "\""));

        // The shirt colour follows the picker's hue slider.
        string shirt = Lines("survivorCustomizer/shirtImage").Single();
        Run("click shirtColorSelection/button", "uidrag hueSlider 20 0");
        Assert.NotEqual(shirt, Lines("survivorCustomizer/shirtImage").Single());
    }

    [Fact]
    public void ObjectUpdatesAndEffectsOverTime()
    {
        NewGame();
        Region region = GameState.Instance.regions.BaseRegion;
        Console("spawn object farmplot 12 12", "set effect heatwave 30", "set effect heatwave 30");
        EffectManager effects = GameState.Instance.effectManager;
        Assert.Equal(2f, effects.GetMultiplier("drinkrate"), 3);
        Run("wait 120");
        Assert.Contains(Lines("WarningPanel/grid"), l => l.Contains("image ability_heatwave"));
        // The farm plot grows each simulated second and turns into a ripe crop at 100.
        float growth = region.GetTile(12, 12).RegionObject.GetAttribute("growth");
        Assert.True(growth > 0f);
        region.GetTile(12, 12).RegionObject.SetAttribute("growth", "99.9");
        // The effect set twice is listed once, so its end does not stop the game.
        Assert.True(Task.Run(() => Run("wait 450")).Wait(TimeSpan.FromMinutes(2)));
        Assert.Equal("ripecrop", region.GetTile(12, 12).RegionObject.Type.Id);
        // The 30 game minutes of the heatwave are over.
        Assert.False(effects.Contains("heatwave"));
        Assert.Equal(1f, effects.GetMultiplier("drinkrate"), 3);
    }

    // ------------------------------------------------------------------ rules the jobs rest on

    [Fact]
    public void Crafting_AutocraftOrdersUpToItsRangeCancelRefundsAndPrioritiesReorder()
    {
        NewGame();
        Console("spawn object workbench 12 12");
        Run("key C", "rclick \"ItemSlabPrefab (leatherjacket)\"", "click autoCraftToggle", "type autoCraftMin 2");
        // A minimum above the maximum raises the maximum; the stock (0) is below 2, so 2 are ordered.
        Assert.Single(Lines("itemInfoPanel/craftingArea/autoCraftMax: input \"2\""));
        Assert.Equal(2, GameState.Instance.productionInventory.GetItemCount("leatherjacket"));
        Assert.Equal(6, Count("scraps"));
        Assert.Single(Lines("itemInfoPanel/craftingArea/craftButton: button (not interactable)"));
        // Text that is no number counts as 0, as an empty field does.
        Run("type autoCraftMax -");
        Assert.Equal(0, GameState.Instance.craftingManager.GetAutocraftMax("leatherjacket"));

        // With autocraft off an order can be cancelled, which gives its costs back.
        Run("click autoCraftToggle", "click cancelCraftButton");
        Assert.False(GameState.Instance.craftingManager.IsAutocraftEnabled("leatherjacket"));
        Assert.Equal(1, GameState.Instance.productionInventory.GetItemCount("leatherjacket"));
        Assert.Equal(10, Count("scraps"));
        Assert.Single(GameState.Instance.tasks.Contents.OfType<CraftingTask>());

        // Dragging a slab in the priorities list reorders the crafts.
        Run("key Backspace", "click prioritiesButton", "uidrag \"CraftingPrioritySlabPrefab (medicine)\" -200 0");
        Assert.Equal("medicine", GameState.Instance.craftingPriorities[0]);
        Run("uidrag \"CraftingPrioritySlabPrefab (medicine)\" 3000 -3000");
        Assert.Equal("medicine", GameState.Instance.craftingPriorities.Last());
    }

    [Fact]
    public void Research_NeedsItsPrerequisiteAndEffectsMultiply()
    {
        NewGame();
        Console("add item physics1 20", "add item metal 5");
        // Explosives needs firearms: with the resources at hand the click still does nothing.
        Run("key R", "click \"ResearchSlabPrefab (explosives)\"");
        Assert.False(EntityTypeGetter<ResearchType>.GetEntityType("explosives").IsResearched);
        Assert.Equal(20, Count("physics1"));

        // The research info panel's button researches too.
        Run("rclick \"ResearchSlabPrefab (tools)\"", "click researchButton", "key Backspace",
            "click \"ResearchSlabPrefab (fortification)\"");
        Assert.True(EntityTypeGetter<ResearchType>.GetEntityType("tools").IsResearched);
        Assert.True(EntityTypeGetter<ResearchType>.GetEntityType("fortification").IsResearched);
        Assert.Equal(15, Count("physics1"));

        // Effects on one key multiply (1 - 0.2) x (1 - 0.1) and add up; setting an active effect again extends it.
        Console("set effect guarded 60");
        EffectManager effects = GameState.Instance.effectManager;
        Assert.Equal(0.72f, effects.GetMultiplier("attackdifficulty"), 3);
        Assert.Equal(-0.3f, effects.GetAbsoluteValue("attackdifficulty"), 3);
        float end = effects.GetEffect("guarded").EndTime;
        Console("set effect guarded 600");
        Assert.True(effects.GetEffect("guarded").EndTime > end + 500f);
        Assert.Equal(0.72f, effects.GetMultiplier("attackdifficulty"), 3);
    }

    [Fact]
    public void Healing_TargetBeyondTheMedicineHidesDone()
    {
        NewGame();
        Run("click Hank");
        Console("set survivor health 10", "remove item medicine 3", "spawn object infirmary 15 15");
        Run("mouse 15.5 15.5", "click \"SpriteAndHoverSlabPrefab (healdialog)\"");
        // One medicine left: the target starts at what it pays for (10 + 25); raising it past the stock hides Done.
        Assert.Single(Lines("healPanel/totalCostText: text \"1/1\""));
        Assert.Single(Lines("targetHealthSlider/valueText: text \"35/90\""));
        Run("click increaseButton");
        Assert.Single(Lines("healPanel/totalCostText: text \"2/1\""));
        Assert.Empty(Lines("healPanel/doneButton"));
        Run("click decreaseButton");
        Assert.Single(Lines("healPanel/totalCostText: text \"1/1\""));
        Run("click doneButton");
        Assert.Equal(0, Count("medicine"));
        Assert.True(GameState.Instance.tasks.HasTaskOfType<HealTask>(ConfigConstants.TaskGroupNeeds, Survivor("Hank")));
    }

    [Fact]
    public void Equipment_SlotsOfferOnlyFittingItemsAndRenameKeepsANonEmptyName()
    {
        NewGame();
        Console("add item leatherjacket 1", "add item grenade 2");
        Run("click Hank", "click armorSlab");
        Assert.Single(Lines("itemSelectPanel/listGameObject/items/ItemSlabPrefab ("), l => l.EndsWith(": clickable"));
        Assert.Single(Lines("itemSelectPanel/listGameObject/items/ItemSlabPrefab (leatherjacket): clickable"));
        Run("click \"ItemSlabPrefab (leatherjacket)\"");
        Assert.Equal("leatherjacket", Survivor("Hank").Armor.Id);
        Assert.True(Survivor("Hank").Defense > 0f);

        // An empty name is not taken: the field gets the name back and the survivor is not edited (closing the panel
        // leaves the figure on the map as it was).
        GameObject figure = GameObject.Find("Combatant Hank");
        Run("click customizeButton", "type nameInput \"\"");
        Assert.Single(Lines("survivorCustomizer/nameInput: input \"Hank\""));
        Run("click survivorCustomizer/closeButton");
        Assert.Equal("Hank", Survivor("Hank").Name);
        Assert.Same(figure, GameObject.Find("Combatant Hank"));
    }
}
