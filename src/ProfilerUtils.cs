/*
 * Hands out one shared ProfilerUtils per string id; each only records whether ProfileArea has been
 * called without a later ProfileEnd.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProfilerUtils
{
	private static Dictionary<string, ProfilerUtils> instances = new Dictionary<string, ProfilerUtils>();
	
	public static ProfilerUtils GetInstance(string id){
		// The first request for an id creates its instance; later requests reuse it.
		if (!instances.ContainsKey(id)){
			instances[id] = new ProfilerUtils();
		}

		return instances[id];
	}

	private bool inProfile;

	public void ProfileArea(string areaName)
	{
		if (inProfile)
		{
		}
		inProfile = true;
	}
	
	public void ProfileEnd(string areaName = "")
	{
		if (inProfile)
		{
			inProfile = false;
		}
	}
}
