using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// An update action describes how a region object musy be updated. Since each update will result in a new update action,
// this stores a reference to the method to call, the parameters for the method and the requirements.
public class UpdateAction
{
	// Holds the id of the update, used to check whether it has been disabled.
	private string id;

	// Requirements for the update to be performed.
	private Dictionary<string, string> requirements;

	// Properties to be passed onto the method/action.
	private Dictionary<string, string> properties;

	// The task action that will be called when the update is executed.
	private TaskAction doAction;
	
	// Constructor which converts the action into a matching reference and arguments.
	public UpdateAction(string id, string action, Dictionary<string, string> requirements,
		Dictionary<string, string> properties)
	{
		this.id = id;
		this.requirements = requirements;
		this.properties = properties;
		doAction = new TaskAction(action);
	}

	// Returns the referenced method to be executed.
	public MethodInfo DoMethod
	{
		get { return doAction.DoMethod; }
	}

	// Returns the parameters the method should receive when it gets called.
	public object[] Params
	{
		get { return doAction.Params; }
	}

	// Returns the name of the method which will be executed when this action is performed.
	public string DoMethodName
	{
		get { return doAction.DoMethodName; }
	}

	// Returns the properties for the action.
	public Dictionary<string, string> Properties
	{
		get { return properties; }
	}

	// Returns the originating task action
	public TaskAction DoAction
	{
		get { return doAction; }
	}

	// Returns true if the update is available. This checks the requirements against the properties of the object passed in
	// as the argument.
	public bool IsAvailable(RegionObject obj)
	{
		foreach (var kvp in requirements)
		{
			// Every requirement must pass against the object's attribute; an empty requirement set
			// passes.
			var objectValue = obj.GetAttribute(kvp.Key);
			if (!ConfigUtils.CheckCondition(objectValue, kvp.Value))
			{
				return false;
			}
		}

		// A disabled id blocks the update even when every requirement is met.
		if (GameState.Instance.effectManager.IsOnUpdateDisabled(id))
		{
			return false;
		}

		return true;
	}
}
