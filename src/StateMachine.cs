using System;
using System.Collections.Generic;

/// <summary>
/// A stack of states. The initial state stays at the bottom and is the idle state; ChangeState
/// replaces everything above it, ChangeStateAdditive pushes on top of the active state, and removing
/// the active state returns to the one below.
/// </summary>
[Serializable]
public class StateMachine<T> where T : IStateOwner<T>
{
	private List<State<T>> states = new List<State<T>>();

	// True while the active state still has to be entered. A state uncovered by a removal is entered
	// again on the next Execute rather than at once, so a state that removes itself while being
	// entered cannot recurse without end.
	private bool enterPending;

	[NonSerialized]
	private State<T> pendingFromState;

	public StateMachine(State<T> initialState)
	{
		states.Add(initialState);
		enterPending = true;
	}

	public State<T> ActiveState
	{
		get { return states[states.Count - 1]; }
	}

	public bool IsIdle
	{
		get { return states.Count == 1; }
	}

	/// <summary>
	/// Drops every state above the initial one and makes newState the active state.
	/// </summary>
	public void ChangeState(State<T> newState)
	{
		State<T> prevState = ActiveState;
		ExitActiveState(newState);
		states.RemoveRange(1, states.Count - 1);
		states.Add(newState);
		newState.OnStateEnter(prevState);
	}

	/// <summary>
	/// Pushes newState on top of the active state, which resumes when newState is removed.
	/// </summary>
	public void ChangeStateAdditive(State<T> newState)
	{
		State<T> prevState = ActiveState;
		ExitActiveState(newState);
		states.Add(newState);
		newState.OnStateEnter(prevState);
	}

	/// <summary>
	/// Removes the active state; the initial state is never removed.
	/// </summary>
	public void RemoveActiveState()
	{
		if (states.Count <= 1)
		{
			return;
		}

		State<T> removed = ActiveState;
		states.RemoveAt(states.Count - 1);
		if (!enterPending)
		{
			removed.OnStateExit(ActiveState);
		}
		enterPending = true;
		pendingFromState = removed;
	}

	/// <summary>
	/// Returns to the initial state.
	/// </summary>
	public void RemoveAllStates()
	{
		if (states.Count <= 1)
		{
			return;
		}

		State<T> removed = ActiveState;
		if (!enterPending)
		{
			removed.OnStateExit(states[0]);
		}
		states.RemoveRange(1, states.Count - 1);
		enterPending = true;
		pendingFromState = removed;
	}

	public void Execute(float deltaTime)
	{
		if (enterPending)
		{
			State<T> entered = ActiveState;
			State<T> fromState = pendingFromState;
			enterPending = false;
			pendingFromState = null;
			entered.OnStateEnter(fromState);
			// Entering may have changed the state; the new one runs from the next call.
			if (enterPending || ActiveState != entered)
			{
				return;
			}
		}

		ActiveState.Execute(deltaTime);
	}

	/// <summary>
	/// After loading, the active state is entered again so it can restore what is not saved.
	/// </summary>
	public void OnGameLoaded()
	{
		enterPending = true;
		pendingFromState = null;
	}

	private void ExitActiveState(State<T> toState)
	{
		if (enterPending)
		{
			enterPending = false;
			pendingFromState = null;
			return;
		}
		ActiveState.OnStateExit(toState);
	}
}
