/*
 * Row for one survivor's task group, with its action icon, an embedded skill slab and a button
 * whose click action comes from the caller. The content must be a SurvivorTaskGroup. The row
 * starts inactive when the group's id is missing from the survivor's TaskGroupIdsByPriority. An
 * inactive row hides its frame, fades through an added CanvasGroup and swaps the button sprite.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TaskPrioritySlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Image frame;

	[SerializeField]
	private Image buttonSprte;

	[SerializeField]
	private Button button;

	[SerializeField]
	private SkillSlabScript skillSlab;

	[SerializeField]
	private Image actionImage;

	[SerializeField]
	private Sprite disableButtonSprite;

	[SerializeField]
	private Sprite enableButtonSprite;

	private Survivor survivor;

	private ActionGroupTask taskGroup;

	private string hover;

	private bool active = true;

	public Button Button
	{
		get
		{
			return button;
		}
	}

	protected override string HoverText
	{
		get
		{
			return hover;
		}
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		if (!(slabContent is SurvivorTaskGroup))
		{
			Debug.LogError("slabContent is not SurvivorTaskGroup but " + slabContent.GetType().ToString());
			return;
		}
		SurvivorTaskGroup survivorTaskGroup = slabContent as SurvivorTaskGroup;
		survivor = survivorTaskGroup.survivor;
		taskGroup = survivorTaskGroup.taskGroup;
		if (!string.IsNullOrEmpty(taskGroup.Type.SkillId))
		{
			// The skill slab gets the survivor as properties[0], which SkillSlabScript requires.
			skillSlab.Initialize(survivor.Skillset.GetSkill(taskGroup.Type.SkillId), null, new object[] { survivor });
		}
		else
		{
			// Groups without a skill hide the skill slab.
			skillSlab.gameObject.SetActive(false);
		}
		actionImage.sprite = GameManager.Instance.SpriteManager.GetSprite(taskGroup.Sprite, false);
		hover = taskGroup.Hover;
		Refresh();
		// Listeners are cleared first so a reused row does not also fire earlier click actions.
		button.onClick.RemoveAllListeners();
		if (actions.onClick != null)
		{
			button.onClick.AddListener(actions.onClick);
		}
		// active is reset to true, so one toggle marks groups missing from the survivor's priority list
		// as inactive. Calling Initialize again on the same row gives the same result.
		active = true;
		if (!survivor.TaskGroupIdsByPriority.Contains(taskGroup.Type.Id))
		{
			ToggleActive();
		}
		else
		{
			RefreshActiveness();
		}
	}

	public override void Refresh()
	{
	}

	/// <summary>
	/// Flips only the local flag and visuals; the survivor's priority list is not changed here.
	/// </summary>
	public void ToggleActive()
	{
		active = !active;
		RefreshActiveness();
	}

	private void RefreshActiveness()
	{
		CanvasGroup component = base.gameObject.GetComponent<CanvasGroup>();
		if (active)
		{
			frame.enabled = true;
			if (component != null)
			{
				// Removing the CanvasGroup restores full opacity.
				UnityEngine.Object.Destroy(component);
			}
		}
		else
		{
			frame.enabled = false;
			if (component == null)
			{
				// Added only if absent, so repeated deactivation does not stack fades.
				base.gameObject.AddComponent<CanvasGroup>().alpha = ConfigUtils.ColorDisabled.a;
			}
		}
		// The sprite shows the opposite action: an active row shows the disable sprite.
		buttonSprte.sprite = (!active) ? enableButtonSprite : disableButtonSprite;
	}
}
