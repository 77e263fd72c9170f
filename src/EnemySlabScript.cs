/*
 * Shows an enemy's icon with a count label. Initialize unpacks an EnemyCount into the enemy type
 * and the number, Refresh writes the number, and hovering shows the enemy's name.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class EnemySlabScript : SlabBase, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	[SerializeField]
	Button button;
	[SerializeField]
	Image image;
	[SerializeField]
	Text countLabel;

	private EnemyType displayedObj;
	private int count;

	public override bool Enabled
	{
		get { return button.interactable; }
		// Unlike the item slabs, toggling this leaves the icon's color unchanged.
		set { button.interactable = value; }
	}

	protected override string HoverText
	{
		get { return displayedObj.Name; }
	}

	public override void Initialize(object slabContent, UnityActions actions, object[] properties)
	{
		base.Initialize(slabContent, actions, properties);
		
		if (!(slabContent is EnemyCount)) {
			Debug.LogError ("slabContent is not KeyValuePair<Enemy, int>, but " + slabContent.GetType ().ToString ());
			return;
		}

		// The is-check above guarantees this cast succeeds.
		EnemyCount ec = (EnemyCount)slabContent;
		displayedObj = ec.enemy;
		count = ec.count;
		
		// A missing icon falls back to the "item_empty" sprite.
		image.sprite = GameManager.Instance.SpriteManager.GetSpriteOrDefault(displayedObj.IconSprite, "item_empty");
		Refresh();
	}

	public override void Refresh()
	{
		countLabel.text = count.ToString();
	}

	void TaskRemoved (Region region, TaskBase task)
	{
		if (task is CraftingTask)
		{
			this.Refresh ();
		}
	}
}
