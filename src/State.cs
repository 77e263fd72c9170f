using System;

/// <summary>
/// One state of a StateMachine. The owner is kept by id so survivor states can be saved; the owner
/// object itself is not serialized and is looked up again through GetObject after loading.
/// </summary>
[Serializable]
public abstract class State<T> where T : IStateOwner<T>
{
	private string objId;

	[NonSerialized]
	private T _obj;

	protected State(T obj)
	{
		_obj = obj;
		objId = obj.Id;
	}

	public T Obj
	{
		get
		{
			if (_obj == null)
			{
				_obj = GetObject(objId);
			}
			return _obj;
		}
	}

	/// <summary>
	/// Name shown in debug displays of the owner's state.
	/// </summary>
	public virtual string StateStr
	{
		get { return GetType().Name; }
	}

	protected abstract T GetObject(string id);

	public abstract void Execute(float deltaTime);

	/// <summary>
	/// Called when the state becomes the active one: when it is set or pushed, and again when the
	/// state pushed on top of it is removed.
	/// </summary>
	public virtual void OnStateEnter(State<T> fromState)
	{
	}

	/// <summary>
	/// Called when the state stops being the active one: when it is removed, replaced, or covered by
	/// a pushed state.
	/// </summary>
	public virtual void OnStateExit(State<T> toState)
	{
	}
}
