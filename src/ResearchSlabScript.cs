/*
 * Shows one research entry with a name, an icon and a completed background, and opens its info
 * panel on right click. When a research's IsNull is set, the container is hidden, and both Refresh
 * and the right-click handler skip it. Colours dim only when the entry is neither clickable nor
 * researched.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ResearchSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private Text nameLabel;

	[SerializeField]
	private RectTransform container;

	[SerializeField]
	private Image iconImage;

	[SerializeField]
	private Slider bgCompleteSlider;

	[SerializeField]
	private Button button;

	private Research displayedObj;

	public override bool Enabled
	{
		get
		{
			return button.interactable;
		}
		set
		{
			button.interactable = value;
			// Refresh reapplies colours, which depend on interactability.
			Refresh();
		}
	}

	public Research Research
	{
		get
		{
			return displayedObj;
		}
	}

	protected override string HoverText
	{
		get
		{
			return null;
		}
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		base.OnPointerClick(eventData);
		if (eventData.button == PointerEventData.InputButton.Right && !displayedObj.IsNull)
		{
			GameManager.Instance.PanelManager.OpenInfoPanel(EntityTypeGetter<ResearchType>.GetEntityType(displayedObj.Id));
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		if (slabContent is Research)
		{
			displayedObj = (slabContent as Research);
			// Hidden entries return before the label and icon are filled.
			if (displayedObj.IsNull)
			{
				container.gameObject.SetActive(false);
				return;
			}
		}
		else
		{
			Debug.LogError("slabContent is not Research, but " + slabContent.GetType());
			return;
		}
		nameLabel.text = displayedObj.Type.Name;
		iconImage.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedObj.Type.Sprite);
		Refresh();
	}

	public override void Refresh()
	{
		if (!displayedObj.IsNull)
		{
			// The slider is used as an all-or-nothing fill: 1 once researched, 0 otherwise.
			bgCompleteSlider.value = (displayedObj.IsResearched ? 1 : 0);
			// Researched entries keep full colour even when the button is disabled.
			iconImage.color = (button.interactable || displayedObj.IsResearched ? Color.white : ConfigUtils.ColorDisabled);
			nameLabel.color = ((button.interactable || displayedObj.IsResearched) ? ConfigUtils.ResearchTextColor : ConfigUtils.ColorDisabledText);
		}
	}
}
