/*
 * Shows one blueprint as a clickable icon. Initialize takes the blueprint from the slab content
 * and sets its sprite, Enabled drives both the button and the icon tint, and a right click opens
 * the info panel for the object the blueprint constructs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuildSlabScript : SlabBase, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	Button button;
	[SerializeField]
	Image itemImage;

	private Blueprint displayedObj;

	public override bool Enabled
	{
		get { return button.interactable; }
		set
		{
			button.interactable = value;
			// The icon takes the button's own normal or disabled color, so it dims together with
			// the button.
			itemImage.color = value ? button.colors.normalColor : button.colors.disabledColor;
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize (slabContent, actions, properties);
		this.displayedObj = slabContent as Blueprint;

		if (displayedObj == null) {
			Debug.LogError ("slabContent is not Blueprint, but " + (slabContent == null ? "null" : slabContent.GetType ().ToString ()));
			return;
		}

		itemImage.sprite = GameManager.Instance.SpriteManager.GetSpriteOrDefault(displayedObj.Type.Sprite, "item_empty");
	}

	public override void Refresh ()
	{
	}

	public override void OnPointerClick (PointerEventData eventData)
	{
		base.OnPointerClick (eventData);
		if (eventData.button == PointerEventData.InputButton.Right) {
			GameManager.Instance.PanelManager.OpenInfoPanel (displayedObj.Type.ConstructedObject, false);
		}
	}
}
