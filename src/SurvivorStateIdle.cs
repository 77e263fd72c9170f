using System;

/// <summary>
/// The survivor's resting state: as soon as a task is assigned, the survivor goes to perform it.
/// </summary>
[Serializable]
public class SurvivorStateIdle : State<Survivor>
{
	public SurvivorStateIdle(Survivor survivor)
		: base(survivor)
	{
	}

	public override void Execute(float deltaTime)
	{
		TaskBase task = Obj.Task;
		if (task != null)
		{
			Obj.StateMachine.ChangeState(new SurvivorStatePerformTask(Obj, task));
		}
	}

	protected override Survivor GetObject(string id)
	{
		return GameState.Instance.allObjects.GetSurvivor(long.Parse(id));
	}
}
