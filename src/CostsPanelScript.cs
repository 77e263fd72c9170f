/*
 * Shows a hovering tooltip panel listing an item's costs, with optional description and
 * requirement lines and a right-click hint. Initialize either wraps raw costs together with the
 * player's inventory in a CostsContainer or takes a ready container, fills the labels, then opens
 * the panel. It is hidden for one frame while it resizes. LateUpdate keeps placing the panel
 * through Utils.SetHoverPosition every frame. Close tells a CostsContainer it built that it is no
 * longer shown.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CostsPanelScript : ListWindowBaseScript<CostsItem, CostSlabScript>
{
	private Text reqLabel;
	private Text descriptionLabel;
	[SerializeField]
	private Text rightClickForInfoText;
	
	private RectTransform rect;
	/// <summary>
	/// Set only by the Inventory overload; a container passed straight to the other overload is
	/// never told it was closed.
	/// </summary>
	private CostsContainer container;
	private CostSlabScript _slabPrefab;


	public void Initialize(Inventory costs, RectTransform panel, string title, string description, string extraReq, bool stationAvailable)
	{
		// Pairs the needed costs with the player's current inventory so each cost line can be
		// compared with what is owned.
		container = new CostsContainer(costs, GameState.Instance.inventory);
		Initialize(container, panel, title, description, extraReq, stationAvailable);
	}


	public void Initialize(IContainer<CostsItem> costs, RectTransform panel, string title, string description, string extraReq, bool stationAvailable)
	{
		base.Initialize(costs, title);
		if (reqLabel != null && !string.IsNullOrEmpty(extraReq))
		{
			reqLabel.gameObject.SetActive(true);
			reqLabel.text = extraReq;
		}
		else
		{
			reqLabel.gameObject.SetActive(false);
		}
		if (descriptionLabel != null && !string.IsNullOrEmpty(description))
		{
			descriptionLabel.gameObject.SetActive(true);
			descriptionLabel.text = description;
		}
		else
		{
			descriptionLabel.gameObject.SetActive(false);
		}
		// Green marks a station requirement that is met, red one that is not.
		this.reqLabel.color = stationAvailable ? ConfigUtils.DarkGreenColor : ConfigUtils.RedColor;

		// Shown again on every Initialize; callers that offer no right-click info hide it
		// afterwards with HideRightClickText.
		rightClickForInfoText.gameObject.SetActive(true);

		ActivateHover();
	}


	public void HideRightClickText()
	{
		rightClickForInfoText.gameObject.SetActive(false);
	}


	protected override void Awake()
	{
		base.Awake();
		// The two labels are found by child object name, so the children must be named
		// "RequirementLabel" and "Description".
		Text[] texts = GetComponentsInChildren<Text>();
		foreach (Text text in texts)
		{
			if (text.name == "RequirementLabel")
			{
				reqLabel = text;
				reqLabel.text = string.Empty;
			}
			else if (text.name == "Description")
			{
				descriptionLabel = text;
				descriptionLabel.text = string.Empty;
			}
		}
		rect = GetComponent<RectTransform>();
	}


    protected override CostSlabScript SlabPrefab
    {
        get
        {
			if (_slabPrefab == null)
			{
				_slabPrefab = ResourceLoader<CostSlabScript>.GetLoader(StringConstants.PrefabsDir)
					.GetResource("CostSlabPrefab", false);
			}
			return _slabPrefab;
        }
    }
    protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void Close(){
		// The field is cleared after notifying, so closing twice calls Closed only once.
		if (container != null)
		{
			container.Closed();
			container = null;
		}
		base.Close();
	}

	private void LateUpdate()
	{
		// Runs after every Update call, so the panel is placed once per frame from the state
		// reached in that frame.
		Reposition();
	}


	private void Reposition(bool isDynamicRelativePosition)
	{
		Vector3 position = Vector3.zero;
		if (isDynamicRelativePosition)
		{
			position.x = Input.mousePosition.x <= Screen.width / 2
				? Input.mousePosition.x + 5
				: Input.mousePosition.x - 5 - rect.rect.width;
			position.y = Input.mousePosition.y <= Screen.height / 2
				? Input.mousePosition.y + 20 + rect.rect.height
				: Input.mousePosition.y - 20;
		}
		else
		{
			position.x = Input.mousePosition.x + 5;
			position.y = Input.mousePosition.y - 20;
		}
		rect.position = position;
	}


	private System.Collections.IEnumerator RepositionCoroutine(bool isDynamicRelativePosition)
	{
		while (true)
		{
			Reposition(isDynamicRelativePosition);
			yield return null;
		}
	}


	private void Reposition()
	{
		Utils.SetHoverPosition(rect);
	}


	private void ActivateHover()
	{
		Open();
		StartCoroutine(ResizeCoroutine());
	}


	private System.Collections.IEnumerator ResizeCoroutine()
	{
		// The panel stays transparent for one frame and is resized after it, so the player does
		// not see it at its old size; it needs a CanvasGroup and a ResizeToMatch on this object.
		GetComponent<CanvasGroup>().alpha = 0;
		yield return null;
		GetComponent<CanvasGroup>().alpha = 1;
		GetComponent<ResizeToMatch>().Resize();
	}
}
