using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Game-mode events for a spawned player: onSpawnPlayer fires for every player, onSpawnLocalPlayer
/// for the local one as well.
/// </summary>
public class GM_SpawnPlayerAction : MonoBehaviour
{
    public static GM_SpawnPlayerAction instance;

    public UnityEvent onSpawnPlayer = new UnityEvent();
    public UnityEvent onSpawnLocalPlayer = new UnityEvent();

    private void Awake()
    {
        instance = this;
    }

    public void SpawnPlayer(GameObject player)
    {
        onSpawnPlayer.Invoke();
    }

    public void SpawnLocalPlayer(GameObject player)
    {
        onSpawnLocalPlayer.Invoke();
    }
}
