/*
 * Contract for a command offered on a selected entity. It has an id, display name and sprite, an
 * availability check with a reason text, and research and inventory-cost requirements.
 */
using UnityEngine.Events;

public interface IContextCommand : IIdentifiable, IDisplayName, ITextAndSprite
{
	#region Public Methods

	bool IsAvailable(ISelectable selectedEntity);

	string GetUnavailableReason(ISelectable selectedEntity);

	void ContextCommandSelected(ISelectable selectedEntity);

	#endregion Public Methods

	#region Public Properties

	string Description { get; }

	ResearchType ResearchRequired { get; }

	bool ResearchAvailable { get; }

	Inventory Costs { get; }

	bool HasCosts { get; }

	#endregion Public Properties
}
