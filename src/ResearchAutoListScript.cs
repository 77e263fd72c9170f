/// <summary>
/// Delegate-configured grid list that shows research entries as research slabs.
/// </summary>
public class ResearchAutoListScript : DelegateAutoListScript<Research, ResearchSlabScript>
{

}
