/*
 * Base for combat unit states that exposes the owner as Unit; loading a state by id throws.
 */
using UnityEngine;

public abstract class CombatUnitState : State<CombatUnit>
{
	public CombatUnitState(CombatUnit unit)
		: base(unit)
	{

	}

	protected CombatUnit Unit { get { return this.Obj; } }

	protected override CombatUnit GetObject(string id) { throw new System.NotImplementedException("Combat units are not serialized so _obj should always be set"); }
}
