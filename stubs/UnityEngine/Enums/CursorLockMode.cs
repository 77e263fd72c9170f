// Stands in for UnityEngine.CursorLockMode: whether the cursor is kept in the game window.
namespace UnityEngine
{
	public enum CursorLockMode
	{
		None = 0,
		Confined = 2
	}
}
