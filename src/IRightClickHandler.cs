/*
 * Contract for right-click handlers, ordered by ClickHandleOrder and told whether the click was
 * already handled.
 */
using UnityEngine;

public interface IRightClickHandler
{
	#region Public Methods

	bool RightClicked(bool previouslyHandled);

	#endregion Public Methods

	#region Public Properties

	int ClickHandleOrder { get; }

	#endregion Public Properties
}
