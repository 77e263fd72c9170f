/*
 * Holds a named effect with a sprite and a key-to-value effect map, loaded from the effects
 * config; Name is required while the sprite defaults from the id.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectType : TypeBase, IIdentifiable, IDisplayName, ITextAndSprite {

	public static string[] AllTypes {
		get { return GetItemTypes<EffectType> (); }
	}

	protected override string TypesConfigPath { get { return "effects.entity"; } }
	
	protected override string TypesConfigFile { get { return ConfigConstants.ConfigFileEffects; } }
	
	public string Sprite { get; private set; }
	
	public string Name { get; private set; }

	public Dictionary<string, string> Effects { get; private set; }
	
	public string HoverText {
		// Name on the first line, with the inherited Description below it.
		get { return Name + "\n" + Description; }
	}

	public string DisplayName {
		get { return Name; }
	}

	public override void LoadFromConfig(string id) {
		base.LoadFromConfig(id);
		
		var entity = TypesConfig.GetChild(id);
		
		// Without a sprite entry, an id of haste gives "ability_haste".
		Sprite = entity.HasChild (ConfigConstants.PropertySprite) ? entity.GetValue (ConfigConstants.PropertySprite) : "ability_" + id;
		Name = entity.GetValue (ConfigConstants.PropertyName);
		Effects = ConfigUtils.ParseDictionary<string> (entity, ConfigConstants.PropertyEffect);
	}
}
