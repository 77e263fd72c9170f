/// <summary>
/// Delegate-configured grid list that shows warnings as sprite-and-hover slabs.
/// </summary>
public class WarningsAutoListScript : DelegateAutoListScript<ITextAndSprite, SpriteAndHoverSlabScript>
{

}
