/*
 * Lists the recipes whose research is done, and crafts one when the player clicks an enabled slab.
 * A slab is enabled only when costs and a crafting station are available and autocraft is off for
 * that recipe. Hovering shows the costs panel through the static OnHover, which the priorities
 * panel also uses. Research and inventory events keep the list up to date. A button switches to
 * the priorities panel and reopens this one when that panel closes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CraftingPanelScript : ListWindowBaseScript<CraftingType, ItemSlabScript>
{
    [SerializeField]
    private Button prioritiesButton;
    private ItemSlabScript _slabPrefab;
    protected override ItemSlabScript SlabPrefab
    {
        get
        {
            if (_slabPrefab == null)
            {
                _slabPrefab = ResourceLoader<ItemSlabScript>.GetLoader(StringConstants.PrefabsDir)
                    .GetResource("ItemSlabPrefab", false);
            }
            return _slabPrefab;
        }
    }

    protected override string TutorialOnOpen => ConfigConstants.HelpIdCrafting;


    public virtual void Initialize(IContainer<CraftingType> container)
    {
        base.Initialize(container, "Crafting");
        prioritiesButton.SetOnClick(OpenPriorities);
    }


    protected void Start()
    {
        // Research changes use ContainerChanged, since they can change which recipes are shown;
        // inventory events only need a refresh of enabled states.
        GameState.Instance.researchedTechnologies.onChanged += ListComponent.ContainerChanged;
        GameState.Instance.inventory.onRefreshed += ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged += ListComponent.ContainerRefreshed;
    }


    protected void OnDestroy()
    {
        GameState.Instance.researchedTechnologies.onChanged -= ListComponent.ContainerChanged;
        GameState.Instance.inventory.onRefreshed -= ListComponent.ContainerRefreshed;
        GameState.Instance.inventory.onChanged -= ListComponent.ContainerRefreshed;
    }


    public static void OnHover(CraftingType item)
    {
        // Recipes with no station list get an empty array, which makes reqString empty below.
        string[] stationNames = item.CraftingStations != null ? item.CraftingStations.Cast<RegionObjectType>().Select(obj => obj.Name).ToArray() : new string[0];
        string reqString = stationNames.Length > 0
            ? string.Format(TextConstants.WorkstationsReq, string.Join(", ", stationNames))
            : string.Empty;
        // Amounts other than one are added to the name, for example a recipe that makes 3 shows
        // "Name x3".
        string itemName = item.CraftedAmount == 1 ? item.CraftedObject.Name : $"{item.CraftedObject.Name} x{item.CraftedAmount}";
        GameManager.Instance.PanelManager.DisplayCosts(item.Costs, itemName, item.CraftedObject.GetDescription(false), reqString, item.StationAvailable, false);
    }


    protected override string GetClickSound(CraftingType item)
    {
        // A left button pressed in this frame gets the crafting sound; other clicks keep the base
        // sound.
        if (Input.GetMouseButtonDown(0))
        {
            return "craftadd";
        }
        return base.GetClickSound(item);
    }


    protected override UnityActions GetActions(CraftingType item)
    {
        return new UnityActions()
        {
            onClick = () =>
            {
                var slab = ListComponent.GetSlab(item);
                // Clicks on a disabled slab are ignored, so ShouldEnable also guards crafting.
                if (!slab.Enabled)
                {
                    return;
                }
                GameState.Instance.craftingManager.CraftItemAndCheckMultiKeys(item);
            },
            onHover = () =>
            {
                OnHover(item);
            },
            onUnhover = () =>
            {
                GameManager.Instance.PanelManager.ClearCosts();
            },
            getClickSound = () => GetClickSound(item)
        };
    }


    protected override bool ShouldShow(CraftingType item)
    {
        // Only show crafting options whose tech is available (even if its not enough resources, it should show up)
        return item.ResearchAvailable;
    }


    protected override bool ShouldEnable(CraftingType item)
    {
        // A recipe set to autocraft is disabled here even when it is affordable, so it cannot be
        // crafted by hand as well.
        return item.CostsAvailable && item.StationAvailable && !GameState.Instance.craftingManager.IsAutocraftEnabled(item.Id);
    }


    protected override object[] GetProperties(CraftingType item)
    {
        // Fixed flags handed to each ItemSlabScript; their meaning lies with that slab type.
        return new object[] { true, false, true };
    }


    private void OpenPriorities()
    {
        var panel = GameManager.Instance.PanelManager.OpenCraftingPriorities();
        // When the priorities panel closes, this panel opens again.
        panel.onClose = Open;
    }
}
