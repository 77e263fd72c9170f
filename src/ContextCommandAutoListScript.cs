/// <summary>
/// Delegate-configured grid list that shows context commands as sprite-and-hover slabs.
/// </summary>
public class ContextCommandAutoListScript : DelegateAutoListScript<IContextCommand, SpriteAndHoverSlabScript>
{

}
