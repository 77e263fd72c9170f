/// <summary>
/// Id, sprite name and display name, set only by the constructor, for code that takes
/// ITextAndSprite or IDisplayName.
/// </summary>
public class TextAndSprite : IIdentifiable, IDisplayName, ITextAndSprite
{
	public TextAndSprite(string id, string sprite, string displayName)
	{
		Id = id;
		Sprite = sprite;
		DisplayName = displayName;
	}

	public string Id { get; private set; }

	public string Sprite { get; private set; }

	public string DisplayName { get; private set; }
}
