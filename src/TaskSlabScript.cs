/*
 * Text row with a cancel button. The content must implement IDisplayName for the label. If it also
 * implements ISlabTextAndAction, its Action replaces the button's listeners; otherwise the base
 * SetButtonActions wires the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TaskSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Button cancelButton;

	[SerializeField]
	private Text taskName;

	private IDisplayName displayedObj;

	public Button Button
	{
		get
		{
			return cancelButton;
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		if (!(slabContent is IDisplayName))
		{
			Debug.LogError("slabContent is not ISlabText but " + slabContent.GetType().ToString());
			return;
		}
		displayedObj = (slabContent as IDisplayName);
		Refresh();
		if (slabContent is ISlabTextAndAction)
		{
			cancelButton.onClick.RemoveAllListeners();
			cancelButton.onClick.AddListener((slabContent as ISlabTextAndAction).Action);
		}
		else
		{
			SetButtonActions(cancelButton);
		}
	}

	public override void Refresh()
	{
		// DisplayName is reread on each Refresh, so content whose name changes shows its latest
		// text.
		taskName.text = displayedObj.DisplayName;
	}
}
