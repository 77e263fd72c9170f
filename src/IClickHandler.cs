/// <summary>
/// Contract for objects that take part in left-click handling, ordered by ClickHandleOrder and told
/// whether an earlier handler already took the click.
/// </summary>
public interface IClickHandler
{
	#region Public Methods

	bool Clicked(bool previouslyHandled);

	#endregion Public Methods

	#region Public Properties

	int ClickHandleOrder { get; }

	#endregion Public Properties
}
