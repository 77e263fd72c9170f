/*
 * Describes a mission that can be launched from a selected map tile. LoadFromConfig reads the
 * mission's label, description, skill weights, attribute requirements, sprite, action and
 * awareness change from the missions config. IsAvailable and GetUnavailableReason both run the
 * same check against the selected tile's object. ContextCommandSelected asks the game manager to
 * pick survivors, and once they are picked it creates a taskforce aimed at that tile. Missions
 * have no research prerequisite or cost, so they are always researched and free.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class MissionType : TypeBase, IIdentifiable, IDisplayName, ITextAndSprite, IContextCommand
{
	public MissionType()
	{
	}

	public string DisplayName {
		get {
			return Label;
		}
	}

	public string Sprite { get; protected set; }

	public string Label { get; private set; }

	public string ActionStr { get; private set; }

	/// <summary>
	/// A new TaskAction is built from ActionStr on every read, so callers don't share an instance.
	/// </summary>
	public TaskAction Action {
		get {
			return new TaskAction (ActionStr);
		}
	}

	public Dictionary<string, float> Skillset { get; private set; }

	public Dictionary<string, string> Requirements { get; private set; }

	public float AwarenessChange { get; private set; }

	/// <summary>
	/// This is fixed at null, so ResearchAvailable is always true and research lookups treat
	/// missions as unlocked.
	/// </summary>
	public ResearchType ResearchRequired {
		get {
			return null;
		}
	}

	public bool ResearchAvailable {
		get {
			return ResearchRequired == null || GameState.Instance.researchedTechnologies.ContainsKey(ResearchRequired.Id);
		}
	}

	public Inventory Costs {
		get {
			return null;
		}
	}

	public bool HasCosts {
		get {
			return Costs != null && !Costs.IsEmpty;
		}
	}

	protected override string TypesConfigPath { get { return "missions.entity"; } }
	protected override string TypesConfigFile { get { return ConfigConstants.ConfigFileMissions; } }

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);

		ConfigEntity entity = TypesConfig.GetChild(id);

		// The text lookup keyed by the mission id only runs when the base loader left Description
		// empty. A missing key gives an empty string.
		if (string.IsNullOrEmpty(Description)) {
			Description = TextUtils.GetTextOrDefault(string.Format (TextUtils.KeyMissionDesc, Id), string.Empty);
		}

		// An explicit name value is passed through GetTextOrReturnKey. Otherwise the label comes
		// from the name key formatted with the mission id.
		if (entity.HasPath(ConfigConstants.PropertyName)) {
			Label = TextUtils.GetTextOrReturnKey(entity.GetValue(ConfigConstants.PropertyName));
		}
		else {
			Label = TextUtils.GetText(string.Format(TextUtils.KeyMissionName, Id));
		}
		Skillset = ConfigUtils.ParseDictionary<float>(entity, ConfigConstants.PropertySkills);
		Requirements = ConfigUtils.ParseDictionary<string>(entity, ConfigConstants.PropertyRequirements);

		Sprite = entity.GetValueOrDefault (ConfigConstants.PropertySprite, "action_" + id);
		ActionStr = entity.GetValue (ConfigConstants.PropertyAction);

		// The value is parsed with invariant culture, so "0.5" reads the same in every locale, and
		// it defaults to 0. A nonzero value is appended to Description after the fallback above:
		// 0.5 gives "Awareness: +0.5" and -2 gives "Awareness: -2".
		AwarenessChange = float.Parse(entity.GetValueOrDefault(ConfigConstants.PropertyAwarenessChange, "0"), CultureInfo.InvariantCulture);
		if (AwarenessChange != 0f) {
			Description += string.Format("\n\nAwareness: {0}", AwarenessChange > 0f ? "+" + AwarenessChange : AwarenessChange.ToString());
		}
	}

	public bool IsAvailable(ISelectable selectedEntity)
	{
		string reason;
		return IsAvailableInternal (selectedEntity, out reason);
	}

	public string GetUnavailableReason(ISelectable selectedEntity)
	{
		string reason;
		if (!IsAvailableInternal (selectedEntity, out reason)) {
			return reason;
		}
		return null;
	}

	/// <summary>
	/// Only a RegionTile passes the first check. Each requirement is then tested against the tile
	/// object's attribute, and the first failing condition supplies the reason. With no
	/// requirements, even a tile without an object counts as available.
	/// </summary>
	private bool IsAvailableInternal(ISelectable selectedEntity, out string reason)
	{
		if (!(selectedEntity is RegionTile)) {
			reason = "No tile selected";
			return false;
		}

		RegionObject obj = (selectedEntity as RegionTile).WorldObject;
		foreach (var requirement in Requirements) {
			if (obj == null) {
				reason = "No object on tile";
				return false;
			}
			float value = obj.GetAttribute (requirement.Key);
			if (!ConfigUtils.CheckCondition(requirement.Key, value, requirement.Value, out reason)) {
				return false;
			}
		}

		reason = null;
		return true;
	}

	public void ContextCommandSelected(ISelectable selectedEntity)
	{
		RegionTile tile = selectedEntity as RegionTile;
		// The cost comes from GetDistanceMultiplied between the tile and the base position, called
		// with 141, and the result is divided by 100.
		float awarenessCost = Utils.GetDistanceMultiplied (tile.position, Utils.BasePosition, 141) / 100f;
		GameManager.Instance.SelectSurvivorsForTaskforce (GameState.Instance.regions.BaseRegion, awarenessCost, (List<Survivor> members) => {
			// This runs only after survivors are chosen, and it reads the tile's object at that
			// moment. An empty tile is passed as object id -1.
			long objId = tile.WorldObject == null ? -1L : tile.WorldObject.Uid;
			GameState.Instance.regions.WorldRegion.taskforces.CreateTaskforce(this, tile.position, objId, members, GameState.Instance.regions.BaseRegion);
		});
	}

	string IContextCommand.Description { get { return Description; }}
}
