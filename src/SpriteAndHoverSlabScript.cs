/*
 * Icon slab with hover text and a click hook. Content implementing ITextAndSprite supplies the
 * sprite and the default hover name, or the string overload sets both directly. The button's
 * interactable state drives the icon tint in Refresh.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SpriteAndHoverSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Button button;

	public string hoverText;

	public bool cancelHover;

	private ITextAndSprite displayedObj;

	public override bool Enabled
	{
		get
		{
			return button.interactable;
		}
		set
		{
			button.interactable = value;
			// Refresh reapplies the tint, so the icon's greying follows the button state.
			Refresh();
		}
	}

	public UnityAction OnClick
	{
		get
		{
			return actions.onClick;
		}
		set
		{
			actions.onClick = value;
		}
	}

	protected override string HoverText
	{
		get
		{
			// cancelHover suppresses the tooltip by returning null. Otherwise a non-empty
			// hoverText takes precedence over the object's DisplayName.
			return (!cancelHover) ? (string.IsNullOrEmpty(hoverText) ? displayedObj.DisplayName : hoverText) : null;
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		if (slabContent is ITextAndSprite)
		{
			displayedObj = (slabContent as ITextAndSprite);
		}
		else
		{
			Debug.LogError("slabContent is not ITextAndSprite, but " + slabContent.GetType().ToString());
			return;
		}
		if (string.IsNullOrEmpty(displayedObj.Sprite))
		{
			// An empty sprite name hides the image instead of looking up a sprite.
			iconImage.enabled = false;
		}
		else
		{
			iconImage.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedObj.Sprite, false);
		}
		Refresh();
	}

	public void Initialize(string spriteName, string hoverText)
	{
		base.Initialize(null, null, null);
		this.hoverText = hoverText;
		if (string.IsNullOrEmpty(spriteName))
		{
			iconImage.enabled = false;
		}
		else
		{
			iconImage.sprite = GameManager.Instance.SpriteManager.GetSprite(spriteName, false);
		}
		// This overload skips Refresh and sets the tint to white whatever the button's state.
		iconImage.color = Color.white;
	}

	public override void Refresh()
	{
		iconImage.color = ((!button.interactable) ? button.colors.disabledColor : Color.white);
	}
}
