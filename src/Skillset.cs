/*
 * Holds a survivor's skills, trait ids and equipped item ids, and derives the effective skill
 * levels and maximum stats from them. Skill modifiers are summed from traits. Attribute modifiers
 * are summed from traits and from equipped items. Both sums are cached in non-serialized
 * dictionaries that are built on first use and thrown away by ReplaceTraits and EquipItem. Maximum
 * health, nutrition and energy are a base of 100 plus the matching attribute modifier.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class Skillset
{
	private Dictionary<string, SurvivorSkill> skills;
	private string[] traits;
    /// <summary>
    /// Maps an equipment slot id to an item id, so each slot holds at most one item.
    /// </summary>
    private Dictionary<string, string> equipment = new Dictionary<string, string>();

    static float maxValueBase = 100;

	[NonSerialized]
	private Dictionary<string, int> _skillModifiers;
	[NonSerialized]
	private Dictionary<string, int> _attributeModifiers;

	public Skillset(string[] traits)
	{
		this.traits = traits;
		skills = new Dictionary<string, SurvivorSkill>();
		foreach (var type in SkillType.ItemTypes)
		{
			// Creates one skill entry for each skill type, so lookups fail only for ids that are
			// not skill types.
			skills[type] = new SurvivorSkill(type);
		}
	}

	public IEnumerable<SurvivorSkill> AllSkills { get { return skills.Values; } }

	public string[] Traits { get { return traits; } }

	public float MaxHealth
	{
		get
		{
			// For example, traits and items adding +15 and +5 to health give a maximum of 120.
			return maxValueBase + GetAttributeModifier(ConfigConstants.PropertyHealth);
		}
	}
	public float MaxNutrition
	{
		get
		{
			return maxValueBase + GetAttributeModifier(ConfigConstants.PropertyNutrition);
		}
	}
	public float MaxEnergy
	{
		get
		{
			return maxValueBase + GetAttributeModifier(ConfigConstants.PropertyEnergy);
		}
	}

	private Dictionary<string, int> SkillModifiers
	{
		get
		{
			if (_skillModifiers == null)
			{
				_skillModifiers = new Dictionary<string, int>();
				foreach (var traitId in traits)
				{
					var traitType = EntityTypeGetter<TraitType>.GetEntityType(traitId);
					foreach (var pair in traitType.SkillEffects)
					{
						if (!_skillModifiers.ContainsKey(pair.Key))
						{
							_skillModifiers[pair.Key] = 0;
						}
						// Effects from different traits add up. Traits giving +2 and -1 to the
						// same skill produce a modifier of 1.
						_skillModifiers[pair.Key] += pair.Value;
					}
				}
			}
			return _skillModifiers;
		}
	}

	private Dictionary<string, int> AttributeModifiers
	{
		get
		{
			if (_attributeModifiers == null)
			{
				_attributeModifiers = new Dictionary<string, int>();
				foreach (var traitId in traits)
				{
					var traitType = EntityTypeGetter<TraitType>.GetEntityType(traitId);
					foreach (var pair in traitType.AttributeEffects)
					{
						if (!_attributeModifiers.ContainsKey(pair.Key))
						{
							_attributeModifiers[pair.Key] = 0;
						}
						_attributeModifiers[pair.Key] += pair.Value;
					}
				}

				// Only attributes include equipment; skill modifiers come from traits alone.
				foreach (var itemId in equipment.Values)
				{
					var itemType = EntityTypeGetter<ItemType>.GetEntityType(itemId);
					foreach (var pair in itemType.AttributeEffects)
					{
						if (!_attributeModifiers.ContainsKey(pair.Key))
						{
							_attributeModifiers[pair.Key] = 0;
						}
						_attributeModifiers[pair.Key] += pair.Value;
					}	
				}
			}
			return _attributeModifiers;
		}
	}

	public void ReplaceTraits(string[] newTraits)
	{
		traits = newTraits;
		_skillModifiers = null; // Dump our lookup
		_attributeModifiers = null;
	}

	public int GetSkillLevel(string skill, bool clamp = true)
	{
		if (skills.ContainsKey(skill))
		{
			var value = skills[skill].SkillLevel + GetSkillModifier(skill);
			if (clamp)
			{
				// The trait modifier can push the value outside the range, so it is clamped to 0
				// to maxLevel unless the caller asks for the raw sum. For example, level 9 with +3
				// becomes maxLevel if maxLevel is below 12.
				value = Mathf.Clamp(value, 0, SurvivorSkill.maxLevel);
			}
			return value;
		}
		Debug.LogError("Can't find skill: " + skill);
		return 0;
	}

	public Dictionary<TraitType, int> GetSkillModifiers(string skillId)
	{
		// Gives a per-trait breakdown for one skill. It is rebuilt on every call, reads no cache,
		// and leaves out traits that do not affect the skill.
		var ret = new Dictionary<TraitType, int>();
		foreach (var traitId in traits)
		{
			var traitType = EntityTypeGetter<TraitType>.GetEntityType(traitId);
			foreach (var pair in traitType.SkillEffects)
			{
				if (pair.Key == skillId)
				{
					ret[traitType] = pair.Value;
				}
			}
		}
		return ret;
	}

	public int GetSkillModifier(string skill)
	{
		if (SkillModifiers.ContainsKey(skill))
		{
			return SkillModifiers[skill];
		}
		return 0;
	}

	public int GetAttributeModifier(string attribute)
	{
		if (AttributeModifiers.ContainsKey(attribute))
		{
			return AttributeModifiers[attribute];
		}
		return 0;
	}

	public void GainExperience(string skill, float workDone, float skillContributionToWork, Survivor survivor)
	{
		if (skills.ContainsKey(skill))
		{
			// Unknown skill ids are ignored without logging. The experience amount is work times
			// the skill's share of that work times the global gain rate.
			skills[skill].GainExperience(workDone * skillContributionToWork * ConfigUtils.SkillGainRate, survivor);
		}
	}

	public SurvivorSkill GetSkill(string skillId)
	{
		if (skills.ContainsKey(skillId))
		{
			return skills[skillId];
		}
		Debug.LogError("Can't find skill: " + skillId);
		return null;
	}

    public void EquipItem(EquipmentSlotType slot, ItemType item)
    {
        if (item == null)
        {
            equipment.Remove(slot.Id);
        }
        else
        {
            equipment[slot.Id] = item.Id;
        }
        // Both caches are cleared so the next read rebuilds them with the new equipment.
        _attributeModifiers = null;
        _skillModifiers = null;
    }
}
