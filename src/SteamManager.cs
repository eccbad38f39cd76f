using Steamworks;
using UnityEngine;

/// <summary>
/// Starts Steam once for the whole run and delivers its callbacks every frame. The first instance
/// survives scene loads; later copies remove themselves.
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_Instance;
    private bool m_Initialized;

    public static bool Initialized => s_Instance != null && s_Instance.m_Initialized;

    private void Awake()
    {
        if (s_Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_Instance = this;
        DontDestroyOnLoad(gameObject);

        m_Initialized = SteamAPI.Init();
        if (!m_Initialized)
        {
            Debug.LogError("SteamAPI.Init() failed: Steam is not running or the app is not owned.");
        }
    }

    private void Update()
    {
        if (m_Initialized)
        {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy()
    {
        if (s_Instance != this)
        {
            return;
        }
        s_Instance = null;
        if (m_Initialized)
        {
            SteamAPI.Shutdown();
        }
    }
}
