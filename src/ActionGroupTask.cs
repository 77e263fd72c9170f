using System.Linq;

/// <summary>
/// The action group of one task group: on each tile it queues the object action of that group
/// (e.g. every tree in the area gets its chop task). It is also a row of the priority panels.
/// </summary>
public class ActionGroupTask : ActionGroup
{
	private string taskGroupId;

	public ActionGroupTask(string taskGroupId)
	{
		this.taskGroupId = taskGroupId;
	}

	public TaskGroupType Type
	{
		get { return EntityTypeGetter<TaskGroupType>.GetEntityType(taskGroupId); }
	}

	public override string Id
	{
		get { return taskGroupId; }
	}

	public override string DisplayName
	{
		get { return Type.Name; }
	}

	public override string Sprite
	{
		get { return Type.Sprite; }
	}

	public override string Hover
	{
		get { return string.IsNullOrEmpty(Type.Description) ? Type.Name : Type.Name + "\n\n" + Type.Description; }
	}

	public override bool IsAvailableInTile(RegionTile tile)
	{
		return GetTileAction(tile) != null;
	}

	public override void CreateActionInTile(RegionTile tile)
	{
		TileAction action = GetTileAction(tile);
		if (action != null)
		{
			GameState.Instance.tasks.CreateObjectTask(action, tile.RegionObject);
		}
	}

	/// <summary>
	/// The researched, available action of this group on the tile's object, when the object has
	/// no task yet.
	/// </summary>
	private TileAction GetTileAction(RegionTile tile)
	{
		RegionObject obj = tile.RegionObject;
		if (obj == null || obj.Task != null)
		{
			return null;
		}
		return obj.Type.Commands.OfType<TileAction>().FirstOrDefault(action => action.GroupId == taskGroupId && action.ResearchAvailable && action.IsAvailable(tile));
	}
}
