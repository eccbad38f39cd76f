using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the players of the match registered, each once, so gangsta mode can reach their gear.
/// </summary>
public class GangstaModeHandler : MonoBehaviour
{
    private List<Player> m_Players = new List<Player>();

    public void RegisterNewPlayer(Player player)
    {
        if (!m_Players.Contains(player))
        {
            m_Players.Add(player);
        }
    }

    public void UnregisterPlayer(Player player)
    {
        m_Players.Remove(player);
    }
}
