using System.Collections.Generic;

/// <summary>
/// A task group from config (taskgroups.entity): the name and sprite shown for its tasks, the skill
/// that speeds its work, and whether it is offered as an area action. Survivors order the groups by
/// priority; the config order is the default order.
/// </summary>
public class TaskGroupType : TypeBase, IIdentifiable, IDisplayName, ITextAndSprite
{
	public TaskGroupType() : base()
	{
	}

	public static string[] AllTypes
	{
		get { return GetItemTypes<TaskGroupType>(); }
	}

	public string Name { get; private set; }

	public string DisplayName
	{
		get { return Name; }
	}

	public string Sprite { get; private set; }

	/// <summary>
	/// Id of the skill used and trained by the group's tasks; null when none.
	/// </summary>
	public string SkillId { get; private set; }

	/// <summary>
	/// "area" puts the group in the Actions panel, where it is applied to a dragged area.
	/// </summary>
	public string ActionButton { get; private set; }

	protected override string TypesConfigPath
	{
		get { return "taskgroups.entity"; }
	}

	public override void LoadFromConfig(string id)
	{
		base.LoadFromConfig(id);

		ConfigEntity entity = TypesConfig.GetChild(id);

		Name = TextUtils.GetTextOrReturnKey(entity.GetValueOrDefault(ConfigConstants.PropertyName, id));
		Sprite = entity.GetValueOrDefault(ConfigConstants.PropertySprite, "action_" + id);
		SkillId = entity.GetValueOrDefault("skill", null);
		ActionButton = entity.GetValueOrDefault(ConfigConstants.PropertyActionButton, null);
	}
}
