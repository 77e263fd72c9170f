/// <summary>
/// Contract for an info panel entry with a name and a description.
/// </summary>
public interface IInfoPanelItem
{
	#region Public Properties

	string Name { get; }

	string Description { get; }

	#endregion Public Properties
}
