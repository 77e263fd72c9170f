/*
 * Base for config-backed type definitions. A subclass names its config path and optionally its
 * file, and TypesConfig resolves that node on every access. LoadFromConfig fills the shared id,
 * properties, description, tags and achievement values; subclasses call it first and then read
 * their own keys. GetTypeById can swap in a different TypeBase subclass named by the entry's class
 * key, so one lookup may return a more specific type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class TypeBase : IIdentifiable
{
	protected TypeBase()
	{
	}

	#region Public Methods

	/// <summary>
	/// A throwaway instance is created only to reach the subclass's config node; the result is that
	/// node's child names.
	/// </summary>
	public static string[] GetItemTypes<T>() where T : TypeBase, new()
	{
		var obj = new T();
		return obj.TypesConfig.ChildNames;
	}

	#endregion Public Methods

	#region Public Properties

	public virtual string Id { get; protected set; }

	public Dictionary<string, string> Properties { get; protected set; }

	public Dictionary<string, bool> Tags { get; protected set; }

	public string Description { get; protected set; }

	public Dictionary<string, float> Achievments { get; private set; }

	#endregion Public Properties

	#region Protected Properties

	protected virtual string TypesConfigFile
	{
		get { return ConfigConstants.ConfigFileGeneral; }
	}

	protected ConfigEntity TypesConfig
	{
		get { return ConfigParser.GetInstance(TypesConfigFile).GetConfig(TypesConfigPath); }
	}

	protected abstract string TypesConfigPath { get; }

	#endregion Protected Properties

	#region Public Methods

	public virtual TypeBase GetTypeById(string id)
	{
		var type = TypesConfig.GetChild(id);
		// The sentinel stands for "no class key", in which case this instance loads the entry and
		// is returned.
		var className = type.GetValueOrDefault(ConfigConstants.PropertyClass, "~~Default~~");
		if (className == "~~Default~~")
		{
			LoadFromConfig(id);
			return this;
		}

		try
		{
			// Type.GetType with a bare name only finds types in the calling assembly or mscorlib.
			// A null type makes Activator throw, which the catch below handles.
			TypeBase regionObjType = Activator.CreateInstance(Type.GetType(className)) as TypeBase;
			// A type that exists but does not derive from TypeBase yields null here, so this
			// instance loads the entry instead.
			if (regionObjType == null)
			{
				Debug.LogErrorFormat("Can't instantiate object of type: {0} from base type {1} with id {2}", className, GetType(), id);
				LoadFromConfig(id);
				return this;
			}

			regionObjType.LoadFromConfig(id);
			return regionObjType;
		}
		catch (Exception ex)
		{
			// After an exception this instance is returned without LoadFromConfig having run for
			// the id.
			Debug.LogException(ex);
			Debug.LogErrorFormat("Error instantiating object of type: {0} from base type {1} with id {2}", className, GetType(), id);
			return this;
		}
	}

	public virtual void LoadFromConfig(string id)
	{
		var typeConfig = TypesConfig.GetChild(id);
		Id = id;
		// All four dictionaries are parsed from child blocks of the entry.
		Properties = ParseDictionary<string>(typeConfig, "properties");
		Description = TextUtils.GetTextOrReturnKey(typeConfig.GetValueOrDefault(ConfigConstants.PropertyDescription, string.Empty));
		Tags = ParseDictionary<bool>(typeConfig, ConfigConstants.PropertyTags);
		Achievments = ParseDictionary<float>(typeConfig, ConfigConstants.PropertyAchievements);
	}

	public string GetPropertyValue(string property, string defaultValue = "")
	{
		// Missing keys give the default, "" unless one is passed.
		return !Properties.ContainsKey(property) ? defaultValue : Properties[property];
	}

	public T GetPropertyValue<T>(string property, T defaultValue)
	{
		// The stored string is converted with Convert.ChangeType: "3" read as int gives 3, and
		// text that does not convert throws.
		return !Properties.ContainsKey(property) ? defaultValue : (T)Convert.ChangeType(Properties[property], typeof(T));
	}

	public bool HasTag(string tag)
	{
		// A tag counts only if present and true; a missing tag reads as false.
		return Tags.ContainsKey(tag) && Tags[tag];
	}

	protected Dictionary<string, T> ParseDictionary<T>(ConfigEntity parentEntity, string dictName)
	{
		return parentEntity.ParseDictionary<T>(dictName);
	}

	#endregion Public Methods
}
