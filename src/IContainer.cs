/*
 * Contract for a typed collection exposing its contents and raising events on change, refresh and
 * destruction.
 */
using System;
using System.Collections.Generic;

public interface IContainer<T>
{
	#region Events

	event Action onChanged;

	event Action onRefreshed;

	event Action onDestroyed;

	#endregion Events

	#region Public Properties

	IEnumerable<T> Contents { get; }

	#endregion Public Properties
}
