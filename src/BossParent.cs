using UnityEngine;

/// <summary>
/// Turns the boss arena on for a player sent to the boss fight, and off when they come back.
/// </summary>
public class BossParent : MonoBehaviour
{
    [SerializeField] private GameObject m_Boss;

    public void EnableBoss()
    {
        m_Boss.SetActive(true);
    }

    public void DisableBoss()
    {
        m_Boss.SetActive(false);
    }
}
