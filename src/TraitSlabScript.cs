/*
 * Slab naming a trait. Its hover lists each skill effect under the skill type's name, then each
 * attribute effect under its capitalised key, one per line with signed values.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TraitSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Text traitName;

	private TraitType displayedObj;

	protected override string HoverText
	{
		get
		{
			return GetHoverLabel();
		}
	}

	public override void Initialize(object slabContent, UnityActions actions = null, object[] properties = null)
	{
		base.Initialize(slabContent, actions, properties);
		if (!(slabContent is TraitType))
		{
			Debug.LogError("slabContent is not TraitType but " + slabContent.GetType().ToString());
			return;
		}
		displayedObj = (slabContent as TraitType);
		traitName.text = displayedObj.Name;
	}

	public override void Refresh()
	{
	}

	private string GetHoverLabel()
	{
		StringBuilder stringBuilder = new StringBuilder();
		// The flag marks the first entry so newlines go only between entries, across both loops. A
		// trait with no effects yields an empty string.
		bool flag = true;
		foreach (KeyValuePair<string, int> skillEffect in displayedObj.SkillEffects)
		{
			if (!flag)
			{
				stringBuilder.Append("\n");
			}
			// Positive values get a plus, so a skill effect of 2 shows +2 and -1 stays -1.
			stringBuilder.Append(string.Format("{0}: {1}{2}", EntityTypeGetter<SkillType>.GetEntityType(skillEffect.Key).Name, (skillEffect.Value <= 0) ? string.Empty : "+", skillEffect.Value));
			flag = false;
		}
		foreach (KeyValuePair<string, int> attributeEffect in displayedObj.AttributeEffects)
		{
			if (!flag)
			{
				stringBuilder.Append("\n");
			}
			stringBuilder.Append(string.Format("{0}: {1}{2}", Utils.CapitalizeWord(attributeEffect.Key), (attributeEffect.Value <= 0) ? string.Empty : "+", attributeEffect.Value));
			flag = false;
		}
		return stringBuilder.ToString();
	}
}
