/// <summary>
/// The Actions panel entry that cancels the tasks of every tile in the dragged area.
/// </summary>
public class ActionGroupCancel : ActionGroup
{
	public ActionGroupCancel()
	{
	}

	public override string Id
	{
		get { return "cancel"; }
	}

	public override string DisplayName
	{
		get { return "Cancel"; }
	}

	public override string Sprite
	{
		get { return "action_cancel"; }
	}

	public override string Hover
	{
		get { return "Cancel tasks"; }
	}

	public override bool IsAvailableInTile(RegionTile tile)
	{
		return tile.TileTask != null;
	}

	public override void CreateActionInTile(RegionTile tile)
	{
		GameState.Instance.tasks.RemoveTask(tile.TileTask, true);
	}
}
