/*
 * Loads a survivor type from the "survivors.entity" config node and produces randomised appearance
 * and names from it. LoadFromConfig stores colour ranges, texture, model, hair, hat and face lists
 * as raw config strings. It must run before any generator is called. Each generator parses its
 * string again on every call through extension methods, which produce a random colour or pick a
 * random entry. GenerateHairFace and GenerateName draw values not already taken by the existing
 * survivors or names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SurvivorType : TypeBase
{
	#region Private Fields

	/// <summary>
	/// Raw config strings. The colour strings are read with GetValue; the texture, model, hair, hat
	/// and face strings fall back to null when their key is absent.
	/// </summary>
	private string bodyColors, hairColors, shirtColors, pantsColors, shoesColors,
	shirtTextures, pantTextures, hairPrefabs, hatPrefabs, faceNames, shirtModels, pantModels;

	private string[] names;

	#endregion Private Fields

	#region Public Properties

	/// <summary>
	/// Ids of every child under the survivor config node.
	/// </summary>
	public static string[] AllTypes
	{
		get { return GetItemTypes<SurvivorType>(); }
	}

	public string AnimationController { get; private set; }

	public string ModelName { get; private set; }

	/// <summary>
	/// 1 in combat mode, 0.6 otherwise; it is read from the game state on each access, not from
	/// config.
	/// </summary>
	public float MaxSpeed
	{
		get { return GameManager.Instance.IsCombatMode ? 1f : .6f; }
	}

	/// <summary>
	/// True when the model name contains "male" but not "female", in any letter case.
	/// </summary>
	public bool IsMale
	{
		get { return ModelName.ToLower().Contains("male") && !ModelName.ToLower().Contains("female"); }
	}

	/// <summary>
	/// These list properties parse the stored string on each access.
	/// </summary>
	public string[] HairPrefabs
	{
		get { return hairPrefabs.GetStringArray(); }
	}

	public string[] HatPrefabs
	{
		get { return hatPrefabs.GetStringArray(); }
	}

	public string[] ShirtTextures
	{
		get { return shirtTextures.GetStringArray(); }
	}

	public string[] PantTextures
	{
		get { return pantTextures.GetStringArray(); }
	}

	public string[] ShirtModels
	{
		get { return shirtModels.GetStringArray(); }
	}

	public string[] PantModels
	{
		get { return pantModels.GetStringArray(); }
	}

	public string[] FaceNames
	{
		get { return faceNames.GetStringArray(); }
	}

	protected override string TypesConfigPath
	{
		get { return "survivors.entity"; }
	}

	#endregion Public Properties

	#region Public Methods

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);
		var type = TypesConfig.GetChild(id);

		// Empty string when the type sets no animation.
		AnimationController = type.GetValueOrDefault(ConfigConstants.PropertyAnimation, string.Empty);

		// The display-colour child holds the five colour strings and the optional texture and
		// model lists.
		var colors = type.GetChild(ConfigConstants.PropertyDisplayColor);
		bodyColors = colors.GetValue(ConfigConstants.PropertyBody);
		hairColors = colors.GetValue(ConfigConstants.PropertyHair);
		shirtColors = colors.GetValue(ConfigConstants.PropertyShirt);
		pantsColors = colors.GetValue(ConfigConstants.PropertyPants);
		shoesColors = colors.GetValue(ConfigConstants.PropertyShoes);

		shirtTextures = colors.GetValueOrDefault(ConfigConstants.PropertyShirtTexture, null);
		pantTextures = colors.GetValueOrDefault(ConfigConstants.PropertyPantsTexture, null);
		shirtModels = colors.GetValueOrDefault(ConfigConstants.PropertyShirtModel, null);
		pantModels = colors.GetValueOrDefault(ConfigConstants.PropertyPantsModel, null);

		// Hair prefabs are read from the type node itself, while hair colour uses the same key
		// inside the display-colour child.
		hairPrefabs = type.GetValueOrDefault(ConfigConstants.PropertyHair, null);
		faceNames = type.GetValueOrDefault(ConfigConstants.PropertyFace, null);
		hatPrefabs = type.GetValueOrDefault(ConfigConstants.PropertyHat, null);

		ModelName = type.GetValue(ConfigConstants.PropertyPrefab);

		// The name list is comma-separated and split without trimming, so "Ann, Bo" gives "Ann"
		// and " Bo".
		names = type.GetValue(ConfigConstants.PropertyName).Split(',');
	}

	public Color GenerateBodyColor()
	{
		return bodyColors.GenerateRandomColor();
	}

	public Color GenerateHairColor()
	{
		return hairColors.GenerateRandomColor();
	}

	public Color GenerateShirtColor()
	{
		return shirtColors.GenerateRandomColor();
	}

	public Color GeneratePantsColor()
	{
		return pantsColors.GenerateRandomColor();
	}

	public Color GenerateShoesColor()
	{
		return shoesColors.GenerateRandomColor();
	}

	public string GenerateShirtTexture()
	{
		return shirtTextures.GetRandomFromString();
	}

	public string GeneratePantsTexture()
	{
		return pantTextures.GetRandomFromString();
	}

	public string GenerateShirtModel()
	{
		return shirtModels.GetRandomFromString();
	}

	public string GeneratePantsModel()
	{
		return pantModels.GetRandomFromString();
	}

	public string GenerateHatPrefab()
	{
		return hatPrefabs.GetRandomFromString();
	}

	/// <summary>
	/// Builds every hair and face pair and picks one that no existing survivor already wears.
	/// Callers may pass narrowed hair or face arrays; null falls back to the full config lists.
	/// </summary>
	public void GenerateHairFace(IEnumerable<Survivor> existingSurvivors, out string faceResult, out string hairResult, string[] hairs = null, string[] faces = null)
	{
		if (hairs == null)
		{
			hairs = hairPrefabs.GetStringArray();
		}
		if (faces == null)
		{
			faces = faceNames.GetStringArray();
		}

		var hairFaces = new List<string>();
		foreach (var hair in hairs)
		{
			foreach (var face in faces)
			{
				// Pairs are joined with '~', so 2 hairs and 3 faces give 6 strings such as
				// "h1~f2".
				hairFaces.Add(string.Format("{0}~{1}", hair, face));
			}
		}

		// Existing survivors are encoded the same way so they can be matched as whole pairs.
		// Splitting on '~' assumes neither name contains that character.
		var hairFace = hairFaces.GetNonRecurringRandom(existingSurvivors.Select(x => string.Format("{0}~{1}", x.HairPrefab, x.FaceName))).Split('~');
		hairResult = hairFace[0];
		faceResult = hairFace[1];
	}

	/// <summary>
	/// Picks from the configured names, passing the names already in use.
	/// </summary>
	public string GenerateName(IEnumerable<string> existingNames)
	{
		return names.GetNonRecurringRandom(existingNames);
	}

	#endregion Public Methods
}
