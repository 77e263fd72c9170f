/*
 * Lists command buttons whose clicks run each command's own action. A button is enabled only when
 * it is in the set given to Initialize, and a null set enables all of them. The slab prefab is
 * loaded on first use and cached.
 */
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Panel on the left of the main window
/// </summary>
public class MainCommandsPanelScript : ListWindowBaseScript<CommandButton, CommandButtonScript>
{
	private CommandButtonScript _slabPrefab;
	/// <summary>
	/// Held by reference, so later changes to the caller's set apply the next time ShouldEnable is
	/// asked.
	/// </summary>
	private HashSet<CommandButton> enabledCommands;

	protected override CommandButtonScript SlabPrefab
	{
		get
		{
			if (_slabPrefab == null)
			{
				_slabPrefab = ResourceLoader<CommandButtonScript>.GetLoader(StringConstants.PrefabsDir).GetResource("MainButtonSlabPrefab", false);
			}
			return _slabPrefab;
		}
	}

	public void Initialize(IContainer<CommandButton> container, HashSet<CommandButton> enabledCommands)
	{
		Initialize(container, string.Empty);
		this.enabledCommands = enabledCommands;
	}

	protected override UnityAction GetOnClick(CommandButton item)
	{
		return item.Action;
	}

	protected override bool ShouldEnable(CommandButton item)
	{
		return enabledCommands == null || enabledCommands.Contains(item);
	}
}
