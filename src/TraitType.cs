/*
 * Reads personality trait types from config: name, skill and attribute modifiers, the traits each
 * one cancels, and a generation chance.
 */
using System;
using System.Collections.Generic;

public class TraitType : TypeBase
{
	#region Public Properties

	public static string[] AllTypes
	{
		get { return GetItemTypes<TraitType>(); }
	}

	public string Name { get; private set; }

	public Dictionary<string, int> SkillEffects { get; private set; }

	public Dictionary<string, int> AttributeEffects { get; private set; }

	public string[] CancelsTraits { get; private set; }

	public float Chance { get; private set; }

	protected override string TypesConfigPath
	{
		get { return ConfigConstants.TypePathTrait; }
	}

	#endregion Public Properties

	#region Methods

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);
		var traitType = TypesConfig.GetChild(id);

		// Name falls back to the id passed through Utils.CapitalizeWord.
		Name = traitType.GetValueOrDefault(ConfigConstants.PropertyName, Utils.CapitalizeWord(id));
		SkillEffects = ParseDictionary<int>(traitType, ConfigConstants.PropertySkills);
		AttributeEffects = ParseDictionary<int>(traitType, ConfigConstants.PropertyAttributes);

		var cancels = traitType.GetValueOrDefault(ConfigConstants.PropertyCancels, string.Empty);
		// An absent or empty cancels value gives an empty array, not an array holding one empty
		// string.
		CancelsTraits = string.IsNullOrEmpty(cancels)
			? new string[0]
			: cancels.Split(',');

		// A missing chance defaults to "1"; the parsed value uses the current culture's float
		// format.
		Chance = float.Parse(traitType.GetValueOrDefault(ConfigConstants.PropertyGenerateChance, "1"));
	}

	#endregion Methods
}
