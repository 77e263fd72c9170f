/*
 * Shows something a research unlocks as a name and an icon; the owner sets the hover text directly
 * through the public hoverText field.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResearchUnlockSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private Text nameLabel;

	[SerializeField]
	private Image iconImage;

	public string hoverText;

	private ITextAndSprite displayedObj;

	protected override string HoverText
	{
		get
		{
			return hoverText;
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
			Debug.LogError("slabContent is not ITextAndSprite, but " + slabContent.GetType());
			return;
		}
		nameLabel.text = displayedObj.DisplayName;
		iconImage.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedObj.Sprite);
		Refresh();
	}

	/// <summary>
	/// Name and icon are set once in Initialize.
	/// </summary>
	public override void Refresh()
	{
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		if (eventData.button == PointerEventData.InputButton.Right)
		{
			// IInfoPanelItem is tested first, so a blueprint that also implemented it would open
			// itself. Otherwise a BlueprintType opens the object it constructs, and any other
			// content does nothing.
			if (displayedObj is IInfoPanelItem)
			{
				GameManager.Instance.PanelManager.OpenInfoPanel(displayedObj as IInfoPanelItem);
			}
			else if (displayedObj is BlueprintType)
			{
				GameManager.Instance.PanelManager.OpenInfoPanel((displayedObj as BlueprintType).ConstructedObject);
			}
		}
	}
}
