/*
 * Wraps a string getter so that Id and DisplayName reread it on each access. Plain strings convert
 * implicitly into a constant getter, and back into strings.
 */
using System;

public class UpdatingString : IIdentifiable, IInfoSlab, IDisplayName
{
	private readonly Func<string> getString;

	public string Id
	{
		get
		{
			return getString();
		}
	}

	public string DisplayName
	{
		get
		{
			return getString();
		}
	}

	public SlabBase Prefab
	{
		get
		{
			// Shown with the inventory slab prefab, loaded through the resource loader on each
			// access.
			return ResourceLoader<InventorySlabScript>.GetLoader(StringConstants.PrefabsDir).GetResource("InventorySlabPrefab", false);
		}
	}

	public UpdatingString(Func<string> getString)
	{
		this.getString = getString;
	}

	private UpdatingString(string str)
	{
		getString = (() => str);
	}

	public static implicit operator UpdatingString(string str)
	{
		return new UpdatingString(str);
	}

	public static implicit operator string(UpdatingString str)
	{
		return str.getString();
	}
}
