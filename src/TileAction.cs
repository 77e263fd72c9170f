using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Class handling actions that may be applied to tiles through the contextual menu. Builds the action and derives 
// functionality based on the stored config.
public class TileAction : ContextCommandBase
{
	// Creates a new tile action based on the id of the action and the config for the action.
	public TileAction(string actionId, ConfigEntity actionEntity)
	{
		Id = actionId;
		// If no task group id is specified, use the action id.
		GroupId = actionEntity.GetValueOrDefault(ConfigConstants.PropertyActionGroup, actionId);

		// Get the description of the action using either the config, the action id or the group id.
		if (actionEntity.HasPath(ConfigConstants.PropertyDescription))
		{
			Description = TextUtils.GetTextOrReturnKey(actionEntity.GetValue(ConfigConstants.PropertyDescription));
		}
		else
		{
			Description = TextUtils.GetTextOrDefault(string.Format(TextUtils.KeyActionDesc, Id), string.Empty);
		}

		if (actionEntity.HasPath(ConfigConstants.PropertyName))
		{
			Label = TextUtils.GetTextOrReturnKey(actionEntity.GetValue(ConfigConstants.PropertyName));
		}
		else
		{
			Label = TextUtils.GetTextOrDefault(string.Format(TextUtils.KeyActionName, Id), ActionGroupType.Name);
		}

		ActionStr = actionEntity.GetValue(ConfigConstants.PropertyAction);
		// The work value is required; if it is missing or not a number, float.Parse throws while
		// the action is being built.
		WorkCost = float.Parse(actionEntity.GetValue(ConfigConstants.PropertyWork));
		Restrictions = ConfigUtils.ParseDictionary<string>(actionEntity, ConfigConstants.PropertyRestrictions);

		Requirements = ConfigUtils.ParseDictionary<string>(actionEntity, ConfigConstants.PropertyRequirements);

		Costs = ConfigUtils.ParseInventory(actionEntity, ConfigConstants.PropertyCosts);

		TaskSound = actionEntity.GetValueOrDefault(ConfigConstants.PropertySound, null);
		TaskDoneSound = actionEntity.GetValueOrDefault(ConfigConstants.PropertyCompleteSound, null);

		OngoingPrefab = actionEntity.GetValueOrDefault(ConfigConstants.PropertyOngoingPrefab, null);

		// Figure out the default sprite to use from the task group and grab what's in config.
		var taskType = EntityTypeGetter<TaskGroupType>.GetEntityType(GroupId);
		// The config sprite overrides the task group's sprite.
		Sprite = actionEntity.GetValueOrDefault(ConfigConstants.PropertySprite, taskType.Sprite);

		if (actionEntity.HasChild(ConfigConstants.PropertyRequiredResearch))
		{
			ResearchRequired = EntityTypeGetter<ResearchType>.GetEntityType(actionEntity.GetValue(ConfigConstants.PropertyRequiredResearch));
		}
	}

	// Encapsulates a function that checks a requirement
	private delegate bool CheckFunc(TileAction action, string key, string value, out string reason);

	// Functions that check various requirements
	private static Dictionary<string, CheckFunc> requirementChecks = new Dictionary<string, CheckFunc>() 
	{
		{ "incomingattack", CheckIncomingAttack }
	};

	// The id of the action.
	public override string Id
	{
		get;
		protected set;
	}

	// The sprite to display when in the contextual menu
	public override string Sprite
	{
		get; 
		protected set;
	}

	// The current name displayed when hovering over the contextual menu item
	public override string DisplayName
	{
		get { return Label; }
		protected set { }
	}

	// Costs to perform the action.
	public override Inventory Costs
	{
		get;
		protected set;
	}

	// What research is required to unlock the action.
	public override ResearchType ResearchRequired
	{
		get;
		protected set;
	}

	// Id of the action group to which this action belongs. This is used to determine what task group the work is performed
	// under. Work is gained when progressing the action.
	public string GroupId
	{
		get;
		private set;
	}

	// The label of the entity, which is used when hovering over the contextual menu item. 
	public string Label
	{
		get;
		private set;
	}

	// The action (id) in the config for which the action should be executed.
	public string ActionStr
	{
		get;
		private set;
	}

	// How much work the action will provide, based on the type of task group it's performed under.
	public float WorkCost
	{
		get;
		private set;
	}

	// Restrictions to the action. This defines where the action may be performed, such as whether it needs to interact with 
	// an existing object or if it can be performed on an empty tile.
	public Dictionary<string, string> Restrictions
	{
		get;
		private set;
	}

	// Requirements. Actions will not be available until all its requirements are met.
	public Dictionary<string, string> Requirements
	{
		get;
		private set;
	}

	// The TaskAction that has been constructed. This parses the action in config to methods and returns the method and
	// arguments.
	public TaskAction Action
	{
		get { return new TaskAction(ActionStr); }
	}

	// The type of the task group affected.
	public TaskGroupType ActionGroupType
	{
		get { return EntityTypeGetter<TaskGroupType>.GetEntityType(GroupId); }
	}

	//The sound played when the action is executed
	public string TaskSound
	{
		get;
		private set;
	}

	//The sound played when the task is complete
	public string TaskDoneSound
	{
		get;
		private set;
	}

	//The prefab for the object to be spawned when the task is ongoing
	public string OngoingPrefab
	{
		get;
		private set;
	}

	// Returns true if the action may be performed on the selection or not. This checks restrictions on the selection to
	// determine if it may be available.
	public override bool IsAvailable(ISelectable selectedEntity)
	{
		string ignore;
		// The reason is discarded here; GetUnavailableReason uses the same check to report it.
		return IsAvailableInternal(selectedEntity, out ignore);
	}

	public override string GetUnavailableReason(ISelectable selectedEntity)
	{
		string result;
		return IsAvailableInternal(selectedEntity, out result) ? null : result;
	}

	// Generates an action on the selected object or selection. This just generates a new task and allocates it in the
	// pool of available tasks.
	public override void ContextCommandSelected(ISelectable selectedEntity)
	{
		// The task targets the tile's generic region object, which may be null if the action came
		// from a resource or building.
		GameState.Instance.tasks.CreateObjectTask(this, (selectedEntity as RegionTile).RegionObject);
	}

	private bool IsAvailableInternal(ISelectable selectedEntity, out string reason)
	{
		if (!(selectedEntity is RegionTile))
		{
			reason = "No tile selected";
			return false;
		}

		// The first object that is idle and offers this command decides the result; other objects
		// are not checked.
		foreach (var obj in ((RegionTile)selectedEntity).Objects)
		{
			// Skip objects that are busy or don't have this specific action.
			if (obj.Task != null || obj.Type.GetCommand(Id) == null)
			{
				continue;
			}

			foreach (var requirement in Requirements)
			{
				// Keys with a global check are tested against game state; all other keys are
				// tested against the object.
				if (requirementChecks.ContainsKey(requirement.Key))
				{
					if (!(requirementChecks[requirement.Key](this, requirement.Key, requirement.Value, out reason)))
					{
						return false;
					}
				}
				else if (!obj.DoesMeetRequirement(requirement.Key, requirement.Value, out reason))
				{
					return false;
				}
			}

			if (!GameState.Instance.inventory.CheckHasItems(Costs))
			{
				reason = "Required items unavailable";
				return false;
			}

			reason = null;
			return true;
		}

		// With no matching idle object, the reason stays null even though the action is
		// unavailable.
		reason = null;
		return false;
	}

	private static bool CheckIncomingAttack(TileAction action, string key, string condition, out string reason)
	{
		// The condition must be "true" or "false"; any other value makes bool.Parse throw.
		var requiresAttack = bool.Parse(condition);
		var actuallyIsUnderAttack = GameState.Instance.orchestrator.IsUnderAttack;
		if (requiresAttack && !actuallyIsUnderAttack)
		{
			reason = "Not under attack";
			return false;
		}
		else if (!requiresAttack && actuallyIsUnderAttack)
		{
			reason = "Under attack";
			return false;
		}

		reason = null;
		return true;
	}
}
