/// <summary>
/// Delegate-configured grid list that shows blueprints as build slabs.
/// </summary>
public class BuildAutoListScript : DelegateAutoListScript<Blueprint, BuildSlabScript>
{

}
