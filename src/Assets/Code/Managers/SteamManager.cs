using System;
using System.Text;
using Steamworks;
using UnityEngine;

/// <summary>
/// Lazily created singleton. It initializes the Steam API once per process, pumps its callbacks
/// each frame and shuts it down when destroyed.
/// </summary>
[DisallowMultipleComponent]
class SteamManager : MonoBehaviour
{
	static private SteamManager s_instance;
	/// <summary>
	/// Reading Instance creates a manager if none exists, so even checking Initialized can spawn
	/// one.
	/// </summary>
	static SteamManager Instance
	{ get { return s_instance ?? (new GameObject ("SteamManager").AddComponent<SteamManager> ()); } }

	/// <summary>
	/// This stays true after the instance is destroyed. A manager created later in the same session
	/// therefore throws in Awake instead of initializing again.
	/// </summary>
	static private bool s_EverInialized = false;

	bool m_bInitialized = false;
	public static bool Initialized
	{ get { return Instance.m_bInitialized; } }

	#region Callbacks
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
	#endregion
	#region Callback Hooks
	SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;

	CGameID m_GameID;
	#endregion

	static private void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
	{
		Debug.LogWarning(pchDebugText);
	}

	void Awake()
	{
		// Only one instance of SteamManager at a time!
		if (s_instance != null)
		{
			// A duplicate destroys its whole GameObject, not just this component.
			Destroy(gameObject);
			return;
		}
		s_instance = this;

		if (s_EverInialized)
		{
			// This is almost always an error.
			// The most common case where this happens is when SteamManager gets destroyed because of Application.Quit(),
			// and then some Steamworks code in some other OnDestroy gets called afterwards, creating a new SteamManager.
			// You should never call Steamworks functions in OnDestroy, always prefer OnDisable if you need such a function.
			throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
		}

		DontDestroyOnLoad(gameObject);

		// Both checks only log; SteamAPI.Init is attempted regardless of their result.
		if (!Packsize.Test())
		{
			Debug.LogError("[Steamworks.NET] Packsize Test returned false, the wrong version of Steamworks.NET is being run in this platform.", this);
		}

		if (!DllCheck.Test())
		{
			Debug.LogError("[Steamworks.NET] DllCheck Test returned false, One or more of the Steamworks binaries seems to be the wrong version.", this);
		}

		m_bInitialized = SteamAPI.Init();
		if (!m_bInitialized)
		{
			// On failure the flag stays false, so OnEnable, Update and OnDestroy skip every Steam
			// call. s_EverInialized also stays false.
			Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed. Running without steam integration.", this);
			return;
		}
		s_EverInialized = true;
	}

	// OnEnable gets called every time the SteamManager gets Initialized or one of its objects is created.
	void OnEnable()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}

		if (!m_bInitialized)
			return;

		// The hook is registered once, even though OnEnable runs on every enable.
		if (m_SteamAPIWarningMessageHook == null)
		{
			// Set up our callback to receive warning messages from Steam.
			// You must launch with "-debug_steamapi" in the launch args to receive warnings.
			m_SteamAPIWarningMessageHook = new SteamAPIWarningMessageHook_t(SteamAPIDebugTextHook);
			SteamClient.SetWarningMessageHook(m_SteamAPIWarningMessageHook);
		}

		// The callback handles are recreated on every enable, replacing the earlier ones.
		m_GameID = new CGameID(SteamUtils.GetAppID());
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);
	}

    void OnDestroy()
    {
        // Only the registered instance shuts Steam down; destroyed duplicates leave it running.
        if (s_instance != this)
            return;
        s_instance = null;

        if (!m_bInitialized)
            return;

        SteamAPI.Shutdown();
    }

    void Update()
    {
        if (!m_bInitialized)
            return;
        
        // Steam callbacks, including the three stat handlers below, are dispatched only from here,
        // on the main thread.
        SteamAPI.RunCallbacks();
    }

	void OnUserStatsReceived (UserStatsReceived_t pCallback)
	{
        if (!Initialized)
            return;
        
        // we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log ("Received stats and achievements from Steam\n");
			}
			else
			{
				Debug.Log ("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log ("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log ("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t ();
				// A synthetic OK result for this game reruns the received-stats handler.
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				OnUserStatsReceived (callback);
			}
			else
			{
				Debug.Log ("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	void OnAchievementStored (UserAchievementStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// A maximum progress of zero is treated as an unlock; anything else is logged as a
			// progress report.
			if (0 == pCallback.m_nMaxProgress)
			{
				Debug.Log ("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log ("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}
}
