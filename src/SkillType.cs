/*
 * Holds a skill's localized name, description and sprite, read from the skills config by id. When
 * name or description are not set, text keys built from the skill id are used.
 */
using System.Collections.Generic;

public class SkillType : TypeBase
{
    public SkillType() : base()
	{
	}

	public static string[] ItemTypes {
		get {
			return GetItemTypes<SkillType>();	
		}
	}

	public string Name { get; private set; }
	public string Sprite { get; private set; }

	protected override string TypesConfigPath {
		get{return "skills.entity";}
	}
	
	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);
		
		ConfigEntity entity = TypesConfig.GetChild(id);
		
		// An explicit value is itself treated as a text key, and otherwise the key format is
		// filled with the id. The sprite falls back to "skill_" plus the id.
		Name = TextUtils.GetText(entity.GetValueOrDefault(ConfigConstants.PropertyName, string.Format(TextUtils.KeySkillName, id)));
		Description = TextUtils.GetText(entity.GetValueOrDefault(ConfigConstants.PropertyDescription, string.Format(TextUtils.KeySkillDesc, id)));
		Sprite = entity.GetValueOrDefault (ConfigConstants.PropertySprite, "skill_" + id);
	}	
}
