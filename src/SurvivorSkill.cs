using System;
using UnityEngine;

/// <summary>
/// One survivor's level and experience in one skill. Experience beyond the cost of the next level
/// raises the level and carries over; the cost per level comes from config.skilllevelcost.
/// </summary>
[Serializable]
public class SurvivorSkill : IIdentifiable
{
	public const int maxLevel = 10;

	private string skillId;
	private int skillLevel;
	private float experience;

	public SurvivorSkill(string skillId)
	{
		this.skillId = skillId;
	}

	public string Id
	{
		get { return skillId; }
	}

	public SkillType Type
	{
		get { return EntityTypeGetter<SkillType>.GetEntityType(skillId); }
	}

	/// <summary>
	/// The trained level, without trait modifiers.
	/// </summary>
	public int SkillLevel
	{
		get { return skillLevel; }
	}

	public float Experience
	{
		get { return experience; }
	}

	public void GainExperience(float amount, Survivor owner)
	{
		if (owner.Skillset.GetSkillLevel(skillId) >= maxLevel)
		{
			return;
		}

		experience += amount;
		float needed = GetExperienceForNextLevel(owner);
		while (experience >= needed && owner.Skillset.GetSkillLevel(skillId) < maxLevel)
		{
			experience -= needed;
			skillLevel++;
			needed = GetExperienceForNextLevel(owner);
		}

		if (owner.Skillset.GetSkillLevel(skillId) >= maxLevel)
		{
			experience = 0f;
		}
	}

	/// <summary>
	/// Experience needed to go from the owner's current level (with trait modifiers) to the next:
	/// the config step dictionary config.skilllevelcost.&lt;level&gt; = experience.
	/// </summary>
	public float GetExperienceForNextLevel(Survivor owner)
	{
		var costs = ConfigUtils.ParseDictionary<string>(ConfigConstants.ConfigFileGeneral, ConfigConstants.GeneralConfigRoot, ConfigConstants.SkillLevelCosts);
		return float.Parse(ConfigUtils.GetStepValue(costs, owner.Skillset.GetSkillLevel(skillId)));
	}
}
