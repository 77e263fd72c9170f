/// <summary>
/// Contract for an identifiable item with a display name and a sprite name.
/// </summary>
public interface ITextAndSprite : IIdentifiable, IDisplayName
{
	#region Public Properties

	string Sprite { get; }

	#endregion Public Properties
}
