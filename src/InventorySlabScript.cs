/*
 * Shows an IDisplayName as a labelled button whose interactable state doubles as the slab's
 * Enabled flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventorySlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Button button;

	[SerializeField]
	private Text buttonLabel;

	private IDisplayName displayedObj;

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

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		if (!(slabContent is IDisplayName))
		{
			Debug.LogError("slabContent is not ISlabText but " + slabContent.GetType());
			return;
		}
		displayedObj = (slabContent as IDisplayName);
		Refresh();
		// Content carrying its own ISlabTextAndAction gets that action as the only click listener;
		// clearing first keeps a reused slab from firing old actions. Other content falls back to
		// the base class wiring.
		if (slabContent is ISlabTextAndAction)
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener((slabContent as ISlabTextAndAction).Action);
		}
		else
		{
			SetButtonActions(button);
		}
	}

	public override void Refresh()
	{
		buttonLabel.text = displayedObj.DisplayName;
	}
}
