/// <summary>
/// Contract for anything that exposes a string identifier.
/// </summary>
public interface IIdentifiable
{
	#region Public Properties

	string Id { get; }

	#endregion Public Properties
}
