/*
 * Contract for a selectable entity that exposes its context commands.
 */
using System.Collections.Generic;

public interface ISelectable
{
	#region Public Properties

	IEnumerable<IContextCommand> Commands { get; }

	#endregion Public Properties
}
