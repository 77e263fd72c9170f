// Stands in for UnityEngine.Space: whether a transform moves in its own or in world axes.
namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}
}
