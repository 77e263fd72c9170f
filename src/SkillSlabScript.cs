/*
 * Shows one survivor skill as a slab. Initialize checks that the content is a SurvivorSkill and
 * that properties[0] is the owning Survivor, then sets the icon and name once. Refresh then draws
 * the current level and an experience bar sized to the next level. The hover text combines the
 * base level, experience progress while below the maximum, each trait modifier, and the skill
 * description.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillSlabScript : SlabBase, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler
{
	[SerializeField]
	private Text levelText;

	[SerializeField]
	private Text skillNameText;

	[SerializeField]
	private Image skillIcon;

	[SerializeField]
	private MySliderScript expBar;

	private SurvivorSkill displayedObj;

	private Survivor survivor;

	protected override string HoverText
	{
		get
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(string.Format("{0}\n\nBase: {1}", displayedObj.Type.Name, displayedObj.SkillLevel.ToString()));
			// The level checked here is the one Refresh shows, not the base SkillLevel printed
			// above.
			if (survivor.Skillset.GetSkillLevel(displayedObj.Id, true) < SurvivorSkill.maxLevel)
			{
				stringBuilder.Append(string.Format(" ({0}/{1} exp)", displayedObj.Experience, Mathf.RoundToInt(displayedObj.GetExperienceForNextLevel(survivor))));
			}
			foreach (KeyValuePair<TraitType, int> skillModifier in survivor.Skillset.GetSkillModifiers(displayedObj.Id))
			{
				// Positive modifiers get an explicit plus, negatives already carry their minus,
				// and zero prints bare, for example +2, -1, 0.
				stringBuilder.Append(string.Format("\n{0}: {1}{2}", skillModifier.Key.Name, (skillModifier.Value <= 0) ? string.Empty : "+", skillModifier.Value));
			}
			string arg = (!string.IsNullOrEmpty(displayedObj.Type.Description)) ? string.Format("\n\n{0}", displayedObj.Type.Description) : string.Empty;
			return string.Format("{0}{1}", stringBuilder.ToString(), arg);
		}
	}

	public override void Initialize(object slabContent, UnityActions actions = null, object[] properties = null)
	{
		base.Initialize(slabContent, actions, properties);
		if (!(slabContent is SurvivorSkill))
		{
			Debug.LogError("slabContent is not SurvivorSkill but " + slabContent.GetType().ToString());
			return;
		}
		// The Survivor must come first in properties. A non-Survivor first element aborts before
		// any field is set.
		if (properties.Length < 1 || !(properties[0] is Survivor))
		{
			Debug.LogError("Properties did not provide a survivor");
			return;
		}
		displayedObj = (slabContent as SurvivorSkill);
		survivor = (properties[0] as Survivor);
		if (skillIcon != null)
		{
			skillIcon.sprite = GameManager.Instance.SpriteManager.GetSprite(displayedObj.Type.Sprite, false);
		}
		if (skillNameText != null)
		{
			skillNameText.text = displayedObj.Type.Name;
		}
		Refresh();
	}

	public override void Refresh()
	{
		if (levelText != null)
		{
			levelText.text = survivor.Skillset.GetSkillLevel(displayedObj.Id, true).ToString();
			// Green marks a positive total modifier and red a negative one. At zero the colour is
			// left as it was.
			if (survivor.Skillset.GetSkillModifier(displayedObj.Id) > 0)
			{
				levelText.color = ConfigUtils.DarkGreenColor;
			}
			else if (survivor.Skillset.GetSkillModifier(displayedObj.Id) < 0)
			{
				levelText.color = ConfigUtils.RedColor;
			}
		}
		if (expBar != null)
		{
			// The bar's range is rebuilt on every Refresh because the experience needed depends on
			// the survivor and the current level.
			expBar.Initialize(0f, displayedObj.GetExperienceForNextLevel(survivor));
			expBar.Value = displayedObj.Experience;
		}
	}
}
