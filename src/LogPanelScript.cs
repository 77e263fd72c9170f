/*
 * Mirrors a NotificationCenter's log list as text slabs in a grid. Initialize moves the change
 * listener to the new center and rebuilds the grid from every stored log. After that, each change
 * either appends a slab for the newest log or clears the grid when the list is empty. Awake must
 * run before Initialize, since it finds the grid and loads the prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogPanelScript : MonoBehaviour
{
	private GridLayoutGroup slabs;
	private Text slabPrefab;

	private NotificationCenter notifications;

	void Awake()
	{
		slabs = GetComponentInChildren<GridLayoutGroup>();
		slabPrefab = ResourceLoader<Text>.GetLoader(StringConstants.PrefabsDir).GetResource("LogMessagePrefab", false);
	}

	void OnDestroy()
	{
		if (notifications != null)
		{
			notifications.changeListeners -= OnLogChanged;
		}
	}

	public void Initialize(NotificationCenter notifications)
	{
		// Unsubscribing from the previous center first keeps a reinitialized panel from reacting
		// to changes in two centers.
		if (this.notifications != null)
		{
			this.notifications.changeListeners -= OnLogChanged;
		}

		this.notifications = notifications;
		notifications.changeListeners += OnLogChanged;

		int childCount = slabs.transform.childCount;
		for (int i = childCount - 1; i >= 0; --i)
		{ 
			// DestroyImmediate removes the old slabs at once, before the logs are re-added.
			DestroyImmediate(slabs.transform.GetChild(i).gameObject);
		}

		foreach (Log log in notifications.Logs)
		{
			CreateLog(log);
		}
	}

	private void OnLogChanged()
	{
		if (notifications.Logs.Count == 0)
		{
			// clear all slabs
			foreach (Transform t in slabs.transform)
			{
				Destroy(t.gameObject);
			}
		}
		else
		{
			// Only the last log is added, so each change is treated as one new log. Once more than
			// 50 slabs exist, the oldest is dropped; for example, the 51st slab removes the first.
			CreateLog(notifications.Logs[notifications.Logs.Count - 1]);

			if(slabs.transform.childCount > 50)
			{
				Destroy(slabs.transform.GetChild(0).gameObject);
			}
		}
	}

	private void CreateLog(Log log)
	{
		Text log_slab = Instantiate<Text>(slabPrefab);
		log_slab.transform.SetParent(slabs.transform, false);
		log_slab.text = log.DisplayText;
		log_slab.color = log.Color;
	}
}
