// Stands in for UnityEngine.CursorMode: how Cursor.SetCursor draws the cursor (default Auto).
namespace UnityEngine
{
	public enum CursorMode
	{
		Auto = 0
	}
}
