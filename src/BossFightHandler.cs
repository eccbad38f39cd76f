using Landfall.Network;
using UnityEngine;

/// <summary>
/// Lives in the boss arena. When the arena turns on it spawns a local player at the spawn point
/// for the fight; the server's respawn then takes that player's position and removes it.
/// </summary>
public class BossFightHandler : MonoBehaviour
{
    public static bool IN_BOSS_FIGHT;

    [SerializeField] private Transform m_PlayerSpawn;

    private Player m_Player;

    /// <summary>
    /// The flag is set before the spawn so Player.Awake leaves Initialize to this handler.
    /// </summary>
    private void OnEnable()
    {
        IN_BOSS_FIGHT = true;
        m_Player = Instantiate(PhotonServerHandler.instance.PlayerObject, m_PlayerSpawn.position, Quaternion.identity).GetComponent<Player>();
        m_Player.Initialize(true);
    }

    public Vector3 GetCurrentPlayerPosition()
    {
        return m_Player.Hip.transform.position;
    }

    public void DestroyPlayer()
    {
        Destroy(m_Player.gameObject);
        IN_BOSS_FIGHT = false;
    }
}
