/*
 * Info panel for an item type that adds the item's stack slab and stats. When the item can be
 * crafted, it also shows a crafting area with craft, cancel and autocraft controls. For items that
 * cannot be crafted, Initialize hides every crafting canvas group; otherwise it wires the buttons,
 * tooltips, workstation, research and costs, then loads the autocraft settings from the crafting
 * manager. RefreshDisplay runs again on inventory, research and production-inventory changes to
 * update which buttons work and the colours of the requirements. Autocraft settings are written
 * back to the crafting manager on each toggle, on each min or max edit, and before the panel
 * switches to another item.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemInfoPanelScript : InfoPanelBase<ItemType>
{
	[SerializeField]
	private ItemSlabScript itemSlab;

	[SerializeField]
	private Text statsText;

	[SerializeField]
	private CanvasGroup[] craftingAreaCanvasGroup;

	[SerializeField]
	private Text requiredWorkstationText;

	[SerializeField]
	protected TextTooltipOnHover requiredWorkstationHover;

	[SerializeField]
	private TextFromKey costsTitle;

	[SerializeField]
	private DoOnRightclick requiredWorkstationRightclickAction;

	[SerializeField]
	private Button craftButton;

	[SerializeField]
	private Button cancelCraftButton;

	[SerializeField]
	private Toggle autoCraftToggle;

	[SerializeField]
	private CanvasGroup autocraftCanvasGroup;

	[SerializeField]
	private InputField autoCraftMin;

	[SerializeField]
	private InputField autoCraftMax;

	private CraftingType crafting;

	protected override void OnEnable()
	{
		base.OnEnable();
		GameState.Instance.productionInventory.onRefreshed += RefreshDisplay;
		GameState.Instance.productionInventory.onChanged += RefreshDisplay;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameState.Instance.productionInventory.onRefreshed -= RefreshDisplay;
		GameState.Instance.productionInventory.onChanged -= RefreshDisplay;
	}

	public override void Initialize(ItemType item)
	{
		// crafting still holds the previous item at this point, so the values still shown in the
		// fields are saved under the old id.
		if (item != null && crafting != null)
		{
			// save off autocraft state when going to new item
			SetAutoCraft();
		}

		base.Initialize(item);
		crafting = item.CraftingType;
		itemSlab.Initialize(GameState.Instance.inventory.GetItemUpdating(this.item.Id), new UnityActions(), true, false);
		statsText.text = this.item.GetDisplayPropertiesStr();
		if (crafting == null)
		{
			// The groups are made invisible and unclickable instead of being deactivated.
			for (int i = 0; i < craftingAreaCanvasGroup.Length; i++)
			{
				CanvasGroup canvasGroup = craftingAreaCanvasGroup[i];
				canvasGroup.alpha = 0f;
				canvasGroup.interactable = false;
				canvasGroup.blocksRaycasts = false;
			}
			return;
		}
		for (int j = 0; j < craftingAreaCanvasGroup.Length; j++)
		{
			CanvasGroup canvasGroup2 = craftingAreaCanvasGroup[j];
			canvasGroup2.alpha = 1f;
			canvasGroup2.interactable = true;
			canvasGroup2.blocksRaycasts = true;
		}
		craftButton.SetOnClick(CraftClicked);
		// The tooltip shows the amount per craft, the multi-craft key and the multiplied amount;
		// for example, CraftedAmount 2 with a multiplier of 5 shows 2 and 10.
		craftButton.GetComponent<TextTooltipOnHover>().Text = TextUtils.GetText("infopanel.craft.hover", false, crafting.CraftedAmount, KeyBindingUtils.GetKeyDisplayStr(KeyId.MultiCraft), crafting.CraftedAmount * CraftingManager.MultiCraftMultiplier);
		cancelCraftButton.SetOnClick(CancelCraftClicked);
		cancelCraftButton.GetComponent<TextTooltipOnHover>().Text = TextUtils.GetText("infopanel.cancelcraft.hover", false, crafting.CraftedAmount, KeyBindingUtils.GetKeyDisplayStr(KeyId.MultiCraft), crafting.CraftedAmount * CraftingManager.MultiCraftMultiplier);
		costsTitle.Text = TextUtils.GetText("infopanel.craftmaterials.label", false, crafting.CraftedAmount);
		// Only the first crafting station is shown; a null or empty list shows the "none" label.
		RegionObjectType station = crafting.CraftingStations == null ? null : crafting.CraftingStations.FirstOrDefault();
		requiredWorkstationText.text = station == null ? TextUtils.GetText("general.none.label", true) : station.Name;
		Action doClick = () =>
		{
			GameManager.Instance.PanelManager.OpenInfoPanel(station, false);
		};
		requiredWorkstationRightclickAction.onRightClick = station == null ? null : doClick;
		requiredWorkstationHover.Text = station == null ? null : TextUtils.MoreInfoStr + "\n\n" + TextUtils.CutTextMoreInfoSize(station.GetDescription(true));
		PopulateResearchRequired(crafting.ResearchRequired);
		// The base Initialize has already released the old container, so this builds the costs for
		// the current recipe.
		PopulateCosts(crafting.Costs);
		DisplayAutoCraft();
	}

	protected override void RefreshDisplay()
	{
		base.RefreshDisplay();
		itemSlab.Refresh();
		if (crafting != null)
		{
			// Crafting by hand is blocked while autocraft is on, and also when research, the
			// station or the costs are missing.
			craftButton.interactable = (crafting.ResearchAvailable && crafting.StationAvailable && crafting.CostsAvailable && !autoCraftToggle.isOn);
			// Cancelling is possible only while the production inventory holds this item.
			cancelCraftButton.interactable = (GameState.Instance.productionInventory.GetItemCount(item.Id) > 0L && !autoCraftToggle.isOn);
			requiredWorkstationText.color = crafting.StationAvailable ? ConfigUtils.DarkGreenColor : ConfigUtils.RedColor;
			requiredResearchText.color = (crafting.ResearchAvailable ? ConfigUtils.DarkGreenColor : ConfigUtils.RedColor);
		}
	}

	protected void DisplayAutoCraft()
    {
		if (crafting != null)
		{
			// Handlers are detached while the stored values are loaded, so filling the fields does
			// not trigger the change handlers; they are attached again afterwards.
			autoCraftToggle.SetOnValueChanged(null);
			autoCraftToggle.isOn = GameState.Instance.craftingManager.IsAutocraftEnabled(this.crafting.Id);
			autoCraftToggle.SetOnValueChanged(AutocraftToggled);
			autoCraftMin.SetOnEndEdit(null);
			autoCraftMax.SetOnEndEdit(null);
			autoCraftMin.text = GameState.Instance.craftingManager.GetAutocraftMin(this.crafting.Id).ToString();
			autoCraftMax.text = GameState.Instance.craftingManager.GetAutocraftMax(this.crafting.Id).ToString();
			autoCraftMin.SetOnEndEdit(MinAutocraftChanged);
			autoCraftMax.SetOnEndEdit(MaxAutocraftChanged);
			// Called directly so the group alpha and the field locks match the loaded state even
			// when isOn did not change.
			AutocraftToggled(autoCraftToggle.isOn);
		}
	}

	protected void MinAutocraftChanged(String val)
    {
		// Text longer than four characters is replaced by 9999, the largest four-digit value.
		if (autoCraftMin.text.Length > 4)
		{
			autoCraftMin.text = "9999";
		}
		// Empty or non-numeric text counts as 0.
		long min = ParseAutocraftValue(autoCraftMin.text);
		long max = ParseAutocraftValue(autoCraftMax.text);
		// A min above max raises max to match: min 50 with max 20 sets max to 50.
		if (min > max)
		{
			autoCraftMax.text = min.ToString();
		}
		SetAutoCraft();
	}

	protected void MaxAutocraftChanged(String val)
	{
		if (autoCraftMax.text.Length > 4)
		{
			autoCraftMax.text = "9999";
		}
		long min = ParseAutocraftValue(autoCraftMin.text);
		long max = ParseAutocraftValue(autoCraftMax.text);
		// Here the min is lowered instead: min 50 with max 20 sets min to 20.
		if (min > max)
		{
			autoCraftMin.text = max.ToString();
		}
		SetAutoCraft();
	}

	protected void SetAutoCraft()
    {
		// Reads all three values from the UI and uses crafting.Id, so crafting must be set before
		// this is called.
		bool autoCraftOn = autoCraftToggle.isOn;
		long autoCraftMinVal = ParseAutocraftValue(autoCraftMin.text);
		long autoCraftMaxVal = ParseAutocraftValue(autoCraftMax.text);
		GameState.Instance.craftingManager.SetAutoCraft(this.crafting.Id, autoCraftOn, autoCraftMinVal, autoCraftMaxVal);

	}

	private static long ParseAutocraftValue(string text)
	{
		long value;
		// Negative values parse unchanged.
		return long.TryParse(text, out value) ? value : 0;
	}

	protected void CraftClicked()
	{
		GameState.Instance.craftingManager.CraftItemAndCheckMultiKeys(crafting);
		GameManager.Instance.SoundManager.PlayInteractionClip("craftadd");
	}
	protected void CancelCraftClicked()
	{
		GameState.Instance.craftingManager.CancelCraftAndCheckMultiKeys(crafting);
		GameManager.Instance.SoundManager.PlayInteractionClip("craftadd");
	}

	protected void AutocraftToggled(bool val)
    {
		// When off, the group is dimmed to the disabled alpha and the min and max fields are
		// locked. RefreshDisplay then re-checks the craft and cancel buttons, which depend on the
		// toggle.
		autocraftCanvasGroup.alpha = val ? 1f : ConfigUtils.ColorDisabled.a;
		autoCraftMin.interactable = val;
		autoCraftMax.interactable = val;
		SetAutoCraft();
		RefreshDisplay();
	}
}
