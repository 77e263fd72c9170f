/*
 * Renders one choice of a random event as a button, enabled only when the branch is available, and
 * shows the branch's cost preview while hovered.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RandomEventOptionScript : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Button button;

	[SerializeField]
	private Text text;

	private EventBranchChoice branch;

	private RandomEvent randomEvent;

	protected void OnDisable()
	{
		GameManager.Instance.PanelManager.ClearCosts();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		// Empty costs show no panel. Exit and disable both clear it, so a preview is removed when
		// the pointer leaves or the option is disabled.
		if (!branch.CalculateCosts(randomEvent).IsEmpty)
		{
			GameManager.Instance.PanelManager.DisplayCosts(branch.CalculateCosts(randomEvent), "Costs", string.Empty).HideRightClickText();
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		GameManager.Instance.PanelManager.ClearCosts();
	}

	public void Initialize(EventBranchChoice branch, RandomEvent randomEvent, Action callback)
	{
		this.branch = branch;
		this.randomEvent = randomEvent;
		text.text = branch.text;
		button.SetOnClick(delegate
		{
			callback();
		});
		button.interactable = branch.IsAvailable(randomEvent);
	}
}
