/// <summary>
/// Identifiable, named owner of a state machine; the constraint makes T the owner's own type, so
/// the machine is typed to it.
/// </summary>
public interface IStateOwner<T> : IIdentifiable where T : IStateOwner<T>
{
	#region Public Properties

	StateMachine<T> StateMachine { get; }

	string Name { get; }

	#endregion Public Properties
}
