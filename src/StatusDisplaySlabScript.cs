/*
 * Shows a combat status icon whose hover text comes from the CombatUnitStatusDisplay's getHover on
 * each request. Initialize sets the sprite once, and Refresh does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StatusDisplaySlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Image image;

	private CombatUnitStatusDisplay displayedObj;

	protected override string HoverText
	{
		get
		{
			// Read on every hover, so the text reflects the status at that moment.
			return displayedObj.getHover();
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		if (slabContent is CombatUnitStatusDisplay)
		{
			displayedObj = (slabContent as CombatUnitStatusDisplay);
		}
		else
		{
			Debug.LogError("slabContent is not CombatUnitStatusDisplay, but " + slabContent.GetType().ToString());
			return;
		}
		image.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedObj.statusImage, false);
	}

	public override void Refresh()
	{
	}
}
