/*
 * Displays one cost entry: a nested item slab and name for the required item, plus a have/required
 * label. The label stays current by listening to the shared inventory's refresh and change events.
 * Initialize subscribes to those events, OnDestroy unsubscribes, and a right click opens the item
 * type's info panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CostSlabScript : SlabBase, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private ItemSlabScript itemSlab;
	[SerializeField]
	Text nameLabel;
	[SerializeField]
	Text costLabel;

	public string hoverText;

	protected override string HoverText
	{
		get { return this.hoverText; }
	}

	private CostsItem displayedObj;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameState.Instance.inventory.onRefreshed -= this.Refresh;
		GameState.Instance.inventory.onChanged -= this.Refresh;
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize (slabContent, actions, properties);

		if (slabContent is CostsItem) {
			this.displayedObj = slabContent as CostsItem;
		} else {
			Debug.LogError ("slabContent is not CostsItem, but " + slabContent.GetType ().ToString ());
			return;
		}

		itemSlab.Initialize (displayedObj.InventoryItemStack, new UnityActions(), null);
		nameLabel.text = displayedObj.InventoryItemStack.Item.Name;

		GameState.Instance.inventory.onRefreshed += this.Refresh;
		GameState.Instance.inventory.onChanged += this.Refresh;

		Refresh ();
	}

	public override void Refresh ()
	{
		// Unity's overloaded == reports a destroyed component as null, so an inventory event that
		// reaches a destroyed slab returns here.
		if (this == null || costLabel == null)
		{
			return;
		}

		// A stack holding 3 against 5 required reads "3/5"; the color follows IsAvailable rather
		// than comparing the two numbers here.
		costLabel.text = string.Format ("{0}/{1}", this.displayedObj.InventoryItemStack.Count, this.displayedObj.AmountRequired);
		costLabel.color = this.displayedObj.IsAvailable ? ConfigUtils.DarkGreenColor : ConfigUtils.RedColor;
	}

	public override void OnPointerClick (PointerEventData eventData)
	{
		base.OnPointerClick (eventData);
		if (eventData.button == PointerEventData.InputButton.Right) {
			GameManager.Instance.PanelManager.OpenInfoPanel(EntityTypeGetter<ItemType>.GetEntityType(displayedObj.Id), false);
		}
	}
}
