/// <summary>
/// Shared part of the context (tile menu) commands: display data, research and costs. A command
/// is available unless a subclass says otherwise.
/// </summary>
public abstract class ContextCommandBase : IContextCommand
{
	public ContextCommandBase()
	{
	}

	public abstract string Id { get; protected set; }

	public abstract string DisplayName { get; protected set; }

	public abstract string Sprite { get; protected set; }

	public string Description { get; protected set; }

	public virtual Inventory Costs { get; protected set; }

	public virtual ResearchType ResearchRequired { get; protected set; }

	public bool ResearchAvailable
	{
		get { return ResearchRequired == null || GameState.Instance.researchedTechnologies.ContainsKey(ResearchRequired.Id); }
	}

	public bool HasCosts
	{
		get { return Costs != null && !Costs.IsEmpty; }
	}

	public virtual bool IsAvailable(ISelectable selectedEntity)
	{
		return true;
	}

	public virtual string GetUnavailableReason(ISelectable selectedEntity)
	{
		return null;
	}

	public abstract void ContextCommandSelected(ISelectable selectedEntity);
}
