/// <summary>
/// An entry of the Actions toolbar panel: the player drags an area and the action is applied to
/// every tile of it where it is available.
/// </summary>
public abstract class ActionGroup : ITextAndSprite
{
	public abstract string Id { get; }

	public abstract string DisplayName { get; }

	public abstract string Sprite { get; }

	public abstract string Hover { get; }

	public abstract bool IsAvailableInTile(RegionTile tile);

	public abstract void CreateActionInTile(RegionTile tile);
}
