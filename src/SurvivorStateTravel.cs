using System;

/// <summary>
/// Walks the survivor to a destination (or to within distance tiles of it) and then removes
/// itself; it also ends when no path can be found.
/// </summary>
[Serializable]
public class SurvivorStateTravel : State<Survivor>
{
	private MapPosition destination;
	private int distance;

	public SurvivorStateTravel(Survivor survivor, MapPosition destination, int distance = 0)
		: base(survivor)
	{
		this.destination = destination;
		this.distance = distance;
	}

	public override void Execute(float deltaTime)
	{
		if (Obj.Path == null || Obj.MoveTowardsTarget(deltaTime))
		{
			Obj.StateMachine.RemoveActiveState();
		}
	}

	public override void OnStateEnter(State<Survivor> fromState)
	{
		base.OnStateEnter(fromState);
		if (!Obj.SetDestination(destination, distance))
		{
			Obj.StateMachine.RemoveActiveState();
			return;
		}
		Obj.Moving = true;
	}

	public override void OnStateExit(State<Survivor> toState)
	{
		base.OnStateExit(toState);
		Obj.Moving = false;
	}

	protected override Survivor GetObject(string id)
	{
		return GameState.Instance.allObjects.GetSurvivor(long.Parse(id));
	}
}
