/// <summary>
/// Contract for anything that exposes a display name.
/// </summary>
public interface IDisplayName
{
	#region Public Properties

	string DisplayName { get; }

	#endregion Public Properties
}
