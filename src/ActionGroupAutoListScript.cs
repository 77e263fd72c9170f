/// <summary>
/// Lists action groups using the delegate-configured setup.
/// </summary>
public class ActionGroupAutoListScript : DelegateAutoListScript<ActionGroup, SpriteAndHoverSlabScript>
{

}
