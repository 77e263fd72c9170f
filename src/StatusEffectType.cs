/*
 * Describes a status effect: its name, its effect values keyed by effect name, and its sprite, all
 * from the status effects config. GetDisplayPropertiesStr turns each effect that has a description
 * text key into one localized line.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

public class StatusEffectType : TypeBase
{
	public StatusEffectType() : base()
	{
	}
	
	public static string[] AllTypes {
		get {return TypeBase.GetItemTypes<StatusEffectType> ();}
	}

	public string Name { get; private set; }
	public Dictionary<string, string> Effects { get; private set; }
	public string Sprite {get; private set;}

	protected override string TypesConfigPath {
		get {
			return "statuseffects.entity";
		}
	}

	protected override string TypesConfigFile {
		get {
			return ConfigConstants.ConfigFileStatusEffects;
		}
	}
	
	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);
		
		ConfigEntity entity = TypesConfig.GetChild(id);
		
		// Without a configured name, the id is passed through CapitalizeWord.
		Name = entity.GetValueOrDefault (ConfigConstants.PropertyName, Utils.CapitalizeWord(id));
		Effects = ConfigUtils.ParseDictionary<string>(entity, ConfigConstants.PropertyEffect);
		Sprite = entity.GetValueOrDefault (ConfigConstants.PropertySprite, "statuseffect_" + id);
	}
	
	/// <summary>
	/// Effects without a description key are skipped, and the remaining lines are joined with line
	/// breaks.
	/// </summary>
	public virtual string GetDisplayPropertiesStr()
	{
		StringBuilder result = new StringBuilder ();
		foreach (KeyValuePair<string, string> effect in Effects) {
			string key = string.Format (TextUtils.KeyStatusEffectDescription, effect.Key);
			if (!TextUtils.HasKey (key)) {
				continue;
			}
			
			if (result.Length > 0) {
				result.AppendLine (string.Empty);
			}
			// The text receives the raw value and that value times 100, parsed with invariant
			// culture. So "0.25" supplies "0.25" and "25". Replacing "+-" with "-" lets a template
			// that puts "+" before the value read "-25" for -0.25.
			string text = TextUtils.GetText(key, false, effect.Value, (float.Parse(effect.Value, CultureInfo.InvariantCulture) * 100f).ToString()).Replace ("+-", "-");
			result.Append (text);
		}
		return result.ToString ();
	}
}
