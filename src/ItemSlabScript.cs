/*
 * Shows an inventory item's icon, stack count and pending production, and opens the item's info
 * panel on right click. Content may be a stack or a crafting type; a crafting type is resolved to
 * the inventory stack of its crafted item. The slab listens for crafting changes only while
 * enabled, and refreshes when a change concerns its own item.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private Button button;

	[SerializeField]
	private Image itemImage;

	[SerializeField]
	private Text countLabel;

	[SerializeField]
	private Text producedLabel;

	[SerializeField]
	private Image autocraftImage;

	[SerializeField]
	public Image bonusImage;

	private InventoryItemStack displayedObj;

	private bool displayProduction;

	protected string hoverText;

	public override bool Enabled
	{
		get
		{
			return button.interactable;
		}
		set
		{
			button.interactable = value;
			// Refresh reapplies the dimmed colours tied to interactability.
			Refresh();
		}
	}

	protected override string HoverText
	{
		get
		{
			return hoverText;
		}
	}

	/// <summary>
	/// Paired with the unsubscribe in OnDisable so inactive slabs do not receive crafting events.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		GameState.Instance.craftingManager.onCraftingChanged += CraftingChanged;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameState.Instance.craftingManager.onCraftingChanged -= CraftingChanged;
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		if (slabContent is InventoryItemStack)
		{
			displayedObj = (slabContent as InventoryItemStack);
		}
		else if (slabContent is CraftingType)
		{
			displayedObj = GameState.Instance.inventory.GetItemUpdating((slabContent as CraftingType).CraftedObject.Id);
		}
		else
		{
			Debug.LogError("slabContent is not InventoryItemStack or CraftingBlueprint, but " + slabContent.GetType());
			return;
		}
		// Optional flags, all read by position: [0] show production, default true; [1] set hover
		// text, default true; [2] show the autocraft marker, default false.
		displayProduction = (properties == null || properties.Length <= 0 || (bool)properties[0]);
		bool flag = properties == null || properties.Length < 2 || (bool)properties[1];
		// When hover is off, hoverText keeps its earlier value, which is null on a slab not yet
		// given one.
		if (flag)
		{
			hoverText = displayedObj.Item.Hover;
		}
		if (autocraftImage != null)
		{
			bool flag2 = properties != null && properties.Length > 2 && (bool)properties[2];
			// The marker needs the flag, a crafting type on the item, and autocraft turned on for
			// that type.
			autocraftImage.gameObject.SetActive(flag2 && displayedObj.Item.CraftingType != null && GameState.Instance.craftingManager.IsAutocraftEnabled(displayedObj.Item.CraftingType.Id));
		}
		itemImage.sprite = GameManager.Instance.SpriteManager.GetSpriteOrDefault(displayedObj.Item.Sprite, "item_empty");
		producedLabel.gameObject.SetActive(false);
		Refresh();
	}

	public override void Refresh()
	{
		countLabel.text = displayedObj.Count.ToString();
		itemImage.color = ((!button.interactable) ? ConfigUtils.ColorDisabled : Color.white);
		countLabel.color = ((!button.interactable) ? ConfigUtils.ColorDisabledText : Color.black);
		long itemCount = GameState.Instance.productionInventory.GetItemCount(displayedObj.Item.Id);
		// Items counted in the production inventory show as a separate "+N" label, so 3 in
		// production shows "+3".
		if (itemCount > 0 && displayProduction)
		{
			producedLabel.gameObject.SetActive(true);
			producedLabel.text = "+" + itemCount;
		}
		else
		{
			producedLabel.gameObject.SetActive(false);
		}
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		if (eventData.button == PointerEventData.InputButton.Right)
		{
			GameManager.Instance.PanelManager.OpenInfoPanel(EntityTypeGetter<ItemType>.GetEntityType(displayedObj.Id));
		}
	}

	private void CraftingChanged(CraftingType craft)
	{
		if (craft.CraftedObject == displayedObj.Item)
		{
			Refresh();
		}
	}
}
