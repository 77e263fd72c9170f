/*
 * An input field that makes the input manager intercept keys while it is selected, and releases
 * them when it is deselected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RenameSurvivorScript : InputField 
{
	public override void OnSelect(BaseEventData eventData)
	{
		base.OnSelect (eventData);
		GameManager.Instance.InputManager.InterceptKeys ();
	}

	public override void OnDeselect(BaseEventData eventData)
	{
		base.OnDeselect (eventData);
		GameManager.Instance.InputManager.ReleaseKeys ();
	}
}
