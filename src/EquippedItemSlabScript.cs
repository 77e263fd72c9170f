/*
 * Represents an equipment slot that may be empty: a null content shows the image's original
 * sprite, otherwise the item type's sprite. Initialize needs an unequip action in properties[0]
 * and optionally takes the empty-slot hover text in properties[1], and it disables the slot in
 * combat mode. A small unequip button appears only while the pointer is over an enabled, filled
 * slot, and a right click on a filled slot opens its info panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class EquippedItemSlabScript : SlabBase, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	Button button;
	[SerializeField]
	Image itemImage;
	[SerializeField]
	Button unequipButton;

	private string hoverText;
	private ItemType displayedType;
	private Sprite defaultSprite;

	public override bool Enabled
	{
		get { return button.interactable; }
		set { 
			button.interactable = value;
			itemImage.color = value ? button.colors.normalColor : button.colors.disabledColor;
		}
	}

	protected override string HoverText {
		get {
			return hoverText;
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		
		displayedType = slabContent as ItemType;

		// Null content is allowed and means an empty slot; only a non-null value of another type
		// is rejected.
		if (slabContent != null && displayedType == null) {
			Debug.LogError ("slabContent is not ItemType, but " + slabContent.GetType ().ToString ());
			return;
		}

		if (this.actions.onClick != null) {
			button.onClick.RemoveAllListeners ();
			button.onClick.AddListener (this.actions.onClick);
		}
			
		// The unequip button is hidden and its listeners cleared before validation, so a failed
		// check leaves no listener from an earlier Initialize.
		unequipButton.gameObject.SetActive (false);
		unequipButton.onClick.RemoveAllListeners ();
		if (properties == null || properties.Length < 1 || !(properties [0] is UnityAction))
		{
			Debug.LogError ("Missing property - unequip action");
			return;
		}

		unequipButton.onClick.AddListener(properties[0] as UnityAction);
		Enabled = !GameManager.Instance.IsCombatMode;

		string noneText = properties.Length >= 2 ? properties [1].ToString() : string.Empty;

		hoverText = displayedType == null ? noneText : displayedType.Hover;

		if (!Enabled && displayedType == null) {
			hoverText = string.Empty;
		}

		Refresh ();
	}

	public override void Refresh()
	{
		// The first Refresh stores whatever sprite the image already had, and that sprite is
		// reused whenever the slot is empty.
		if (defaultSprite == null) {
			defaultSprite = itemImage.sprite;
		}
		if (displayedType != null) {
			itemImage.sprite = GameManager.Instance.SpriteManager.GetSpriteOrDefault (displayedType.Sprite, "item_empty");
		} else {
			itemImage.sprite = defaultSprite;
		}
	}

	public override void OnPointerEnter (PointerEventData eventData)
	{
		base.OnPointerEnter (eventData);
		
		if (Enabled) {
			unequipButton.gameObject.SetActive (displayedType != null);
		}
	}

	public override void OnPointerExit (PointerEventData eventData)
	{
		base.OnPointerExit (eventData);
		unequipButton.gameObject.SetActive (false);
	}

	public override void OnPointerClick (PointerEventData eventData)
	{
		base.OnPointerClick (eventData);
		if (displayedType == null) {
			return;
		}
		if (eventData.button == PointerEventData.InputButton.Right) {
			GameManager.Instance.PanelManager.OpenInfoPanel (displayedType, false);
		}
	}
}
