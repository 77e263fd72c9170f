/*
 * Portrait slab for a survivor: face and hair sprites tinted with the survivor's colours, an
 * optional name, a health bar, idle and warning markers, and a background swapped while the
 * survivor is selected as a combatant. Initialize reads optional properties (idle flag, initial
 * selection) and subscribes to the survivor's onInfoDisplayChanged. That event and the combat
 * start and end events all route to DisplayChanged. Combat events are paired in Awake and
 * OnDestroy, selection and appearance events in OnEnable and OnDisable, and the survivor event
 * across Initialize and OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SurvivorSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	private Button button;

	[SerializeField]
	private Text survivorName;

	[SerializeField]
	private Image faceSprite;

	[SerializeField]
	private Image hairSprite;

	[SerializeField]
	private MySliderScript healthSlider;

	[SerializeField]
	private Image backgroundImage;

	[SerializeField]
	private Sprite selectedBackgroundSprite;

	[SerializeField]
	private Image tapeImage;

	[SerializeField]
	private Sprite[] tapeImageOptions;

	[SerializeField]
	private Text shortcutText;

	[SerializeField]
	private Image idleNotification;

	[SerializeField]
	private Image warningNotification;

	private Survivor displayedObj;

	private Sprite originalBackgroundSprite;

	private bool showIdle;

	public override bool Enabled
	{
		get
		{
			return button.interactable;
		}
		set
		{
			button.interactable = value;
		}
	}

	protected override string HoverText
	{
		get
		{
			// The name shows on hover only when there is no active name label; otherwise no
			// tooltip is given.
			return (!(survivorName != null) || !survivorName.gameObject.activeSelf) ? displayedObj.Name : null;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (displayedObj != null)
		{
			displayedObj.onInfoDisplayChanged -= DisplayChanged;
		}
		CombatManager.onCombatStarted -= DisplayChanged;
		CombatManager.onCombatEnded -= DisplayChanged;
	}

	protected override void Awake()
	{
		base.Awake();
		if (backgroundImage != null)
		{
			// Kept so the background can revert when the survivor is deselected.
			originalBackgroundSprite = backgroundImage.sprite;
		}
		CombatManager.onCombatStarted += DisplayChanged;
		CombatManager.onCombatEnded += DisplayChanged;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		EventDispatch.onCombatantSelection += CombatanatSelectionToggle;
		GameManager.Instance.PanelManager.SurvivorCustomization.onSurvivorAppearanceChanged += SurvivorAppearanceChanged;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		EventDispatch.onCombatantSelection -= CombatanatSelectionToggle;
		GameManager.Instance.PanelManager.SurvivorCustomization.onSurvivorAppearanceChanged -= SurvivorAppearanceChanged;
	}

	public override void Initialize(object slabContent, UnityActions actions = null, object[] properties = null)
	{
		base.Initialize(slabContent, actions, properties);
		if (!(slabContent is Survivor))
		{
			Debug.LogError("slabContent is not Survivor but " + slabContent.GetType().ToString());
			return;
		}
		if (displayedObj != null)
		{
			// Unhooks the previous survivor so a reused slab stops reacting to it.
			displayedObj.onInfoDisplayChanged -= DisplayChanged;
		}
		displayedObj = (slabContent as Survivor);
		if (shortcutText != null)
		{
			shortcutText.text = string.Empty;
		}
		if (properties != null && properties.Length >= 1)
		{
			// properties[0] must be a bool. It turns on the idle marker handling in
			// DisplayChanged.
			showIdle = (bool)properties[0];
		}
		SetImage();
		if (properties != null && properties.Length >= 2)
		{
			// properties[1], a bool, sets the initial selected background.
			CombatanatSelectionToggle(displayedObj, (bool)properties[1]);
		}
		if (healthSlider != null)
		{
			// The survivor event is only hooked when a health slider exists. Combat and appearance
			// events still reach DisplayChanged otherwise.
			displayedObj.onInfoDisplayChanged += DisplayChanged;
			healthSlider.Initialize(0f, displayedObj.MaxHealth, ConfigUtils.RedGreenBarColors);
		}
		if (tapeImage != null)
		{
			// The tape sprite cycles with sibling position: index 5 with 3 options picks option 2.
			tapeImage.sprite = tapeImageOptions[base.transform.GetSiblingIndex() % tapeImageOptions.Length];
		}
		if (idleNotification != null)
		{
			idleNotification.gameObject.SetActive(false);
		}
		if (warningNotification != null)
		{
			warningNotification.gameObject.SetActive(false);
		}
		// First paint of health, name and markers.
		DisplayChanged();
	}

	public override void Refresh()
	{
	}

	public void SetShortcutText(KeyId key)
	{
		if (!(shortcutText == null))
		{
			shortcutText.text = KeyBindingUtils.GetKeyDisplayStr(key);
		}
	}

	private void SetImage()
	{
		string str = string.Format("{0}_{1}", displayedObj.HairPrefab, displayedObj.FaceName);
		string name = str + "_face";
		string name2 = str + "_hair";
		faceSprite.sprite = GameManager.Instance.SpriteManager.GetSprite(name, false);
		faceSprite.color = displayedObj.BodyColor;
		hairSprite.sprite = GameManager.Instance.SpriteManager.GetSprite(name2, false);
		hairSprite.color = displayedObj.HairColor;
	}

	private void DisplayChanged()
	{
		if (displayedObj == null)
		{
			return;
		}
		if (healthSlider != null)
		{
			healthSlider.Value = displayedObj.Health;
		}
		if (survivorName != null)
		{
			survivorName.text = displayedObj.Name;
		}
		// This branch assumes idleNotification is assigned whenever showIdle is set. A non-idle
		// survivor hides the marker at once. An idle survivor whose marker is hidden gets it shown
		// after 0.05 s through UpdateIdle, which rereads IsIdle, so a brief idle state leaves the
		// marker hidden.
		if (showIdle)
		{
			if (!displayedObj.IsIdle)
			{
				idleNotification.gameObject.SetActive(false);
			}
			else if (!idleNotification.gameObject.activeSelf)
			{
				StartCoroutine(UpdateIdle());
			}
		}
		if (warningNotification != null)
		{
			warningNotification.gameObject.SetActive(!string.IsNullOrEmpty(displayedObj.WarningText));
			// The warning object must carry a TextTooltipOnHover. Its text is updated on every
			// change, including to empty.
			warningNotification.GetComponent<TextTooltipOnHover>().Text = displayedObj.WarningText;
		}
	}

	private void CombatanatSelectionToggle(ICombatant combatant, bool selected)
	{
		// Selection events are broadcast for any combatant, and only the one this slab shows
		// changes its background.
		if (!(backgroundImage == null) && displayedObj == combatant)
		{
			backgroundImage.sprite = ((!selected) ? originalBackgroundSprite : selectedBackgroundSprite);
		}
	}

	private IEnumerator UpdateIdle()
	{
		yield return new WaitForSeconds(0.05f);
		idleNotification.gameObject.SetActive(displayedObj.IsIdle);
	}

	private void SurvivorAppearanceChanged(Survivor survivor)
	{
		// Appearance events fire for every survivor; changes to others are ignored.
		if (displayedObj != survivor)
		{
			return;
		}
		SetImage();
		DisplayChanged();
	}
}
