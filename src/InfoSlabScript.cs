/*
 * Displays a combat summary entry as an image with a caption and an optional background, and uses
 * the entry's hoverText for the tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InfoSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Image image;

	[SerializeField]
	private Image backgroundImage;

	[SerializeField]
	private Text imageText;

	private CombatSummaryInfoItem displayedItem;

	protected override string HoverText
	{
		get
		{
			return displayedItem.hoverText;
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		// On the wrong content type displayedItem stays unset and nothing is drawn.
		if (!(slabContent is CombatSummaryInfoItem))
		{
			Debug.LogError("slabContent is not InfoItem, but " + slabContent.GetType());
			return;
		}
		displayedItem = (slabContent as CombatSummaryInfoItem);
		Refresh();
	}

	public override void Refresh()
	{
		image.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedItem.imageName);
		imageText.text = displayedItem.imageText;
		// Without a background name the background sprite is left as it was, whether that is the
		// prefab's or a previous item's.
		if (!string.IsNullOrEmpty(displayedItem.backgroundImageName))
		{
			backgroundImage.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedItem.backgroundImageName);
		}
	}
}
