using System.Collections;
using UnityEngine;

public class CoroutineUtils
{
	// evil. do not start this coroutine unless the object has disabled any restart triggers. never disable the object that is running this coroutine.
	public static IEnumerator DestroyInSeconds(GameObject obj, float seconds)
	{
		var destroyTime = Time.time + seconds;
		while (Time.time < destroyTime)
		{
			yield return null;
		}
		Object.Destroy(obj);
	}

	/// <summary>
	/// Uses real time, so it still completes when time scale is zero.
	/// </summary>
	public static IEnumerator DestroyInSecondsRealtime(GameObject obj, float seconds)
	{
		var destroyTime = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < destroyTime)
		{
			yield return null;
		}
		Object.Destroy(obj);
	}
}
