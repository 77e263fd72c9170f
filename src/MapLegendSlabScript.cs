/*
 * Shows a map legend entry's name and sprite, taken from an ITextAndSprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapLegendSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private Text nameLabel;

	[SerializeField]
	private Image iconImage;

	private ITextAndSprite displayedObj;

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		if (slabContent is ITextAndSprite)
		{
			displayedObj = (slabContent as ITextAndSprite);
		}
		else
		{
			// Any other content is logged and leaves the labels untouched.
			Debug.LogError("slabContent is not WorldObjectType, but " + slabContent.GetType());
			return;
		}
		nameLabel.text = displayedObj.DisplayName;
		iconImage.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedObj.Sprite);
		Refresh();
	}

	/// <summary>
	/// Name and icon are set once in Initialize, so Refresh has nothing to redraw.
	/// </summary>
	public override void Refresh()
	{
	}
}
