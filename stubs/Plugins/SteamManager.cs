// Stands in for the Steamworks.NET sample script SteamManager (global namespace): keeps the Steam client running
// for the whole game and runs its callbacks every frame. The client is the in-memory one in Steamworks/, which
// is always available, so Initialized is true.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;

	private bool m_bInitialized;

	/// <summary>The one SteamManager, made on first use when the scene has none.</summary>
	private static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				return new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return s_instance;
		}
	}

	public static bool Initialized
	{
		get { return Instance.m_bInitialized; }
	}

	private void Awake()
	{
		if (s_instance != null)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);
		m_bInitialized = true;
	}

	private void OnDestroy()
	{
		if (s_instance != this)
		{
			return;
		}
		s_instance = null;
		m_bInitialized = false;
	}

	private void Update()
	{
		if (!m_bInitialized)
		{
			return;
		}
		SteamAPI.RunCallbacks();
	}
}
