// Stands in for the Google Analytics V3 plug-in's HitBuilder<T>: the settings shared by every kind of hit.
using System.Collections.Generic;
using System.Linq;

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
	private readonly SortedDictionary<int, string> customDimensions = new SortedDictionary<int, string>();

	/// <summary>Sets custom dimension <paramref name="dimensionNumber"/> of the hit.</summary>
	public T SetCustomDimension(int dimensionNumber, string value)
	{
		customDimensions[dimensionNumber] = value;
		return (T)this;
	}

	/// <summary>The custom dimensions as log text, e.g. ", dimension 1 'abc'".</summary>
	internal string CustomDimensionsText()
	{
		return string.Concat(customDimensions.Select(d => string.Format(", dimension {0} '{1}'", d.Key, d.Value)));
	}
}
