/// <summary>
/// Identifiable object that names the slab prefab used to display it.
/// </summary>
public interface IInfoSlab : IIdentifiable
{
	#region Public Properties

	SlabBase Prefab { get; }

	#endregion Public Properties
}
