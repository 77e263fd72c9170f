/*
 * Contract for an item pairing a display name with a Unity action.
 */
using UnityEngine.Events;

public interface ISlabTextAndAction : IDisplayName
{
	#region Public Properties

	UnityAction Action { get; }

	#endregion Public Properties
}
