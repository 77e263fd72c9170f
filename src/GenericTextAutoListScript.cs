/// <summary>
/// Delegate-configured grid list of info slab items that uses the SlabBase slab type.
/// </summary>
public class GenericTextAutoListScript : DelegateAutoListScript<IInfoSlab, SlabBase>
{

}
