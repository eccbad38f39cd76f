using System.Collections;
using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// Places team mates' markers and pings. Each team mate has at most one marker, keyed by their
/// team index; a new one replaces the old. Pings go away after m_PingLifeTime seconds.
/// </summary>
public class MarkerHandler : MonoBehaviour
{
    [SerializeField] private GameObject m_MarkerPrefab;
    [SerializeField] private GameObject m_PingPrefab;
    [SerializeField] private float m_PingLifeTime = 5f;

    private Dictionary<byte, GameObject> m_NetworkMarkers = new Dictionary<byte, GameObject>();

    public void AddNetworkMarker(TABGPlayerClient player, Vector3 position, Vector3 normal)
    {
        RemoveNetworkMarker(player.PlayerTeamIndex);
        m_NetworkMarkers.Add(player.PlayerTeamIndex, Instantiate(m_MarkerPrefab, position, Quaternion.LookRotation(normal), transform));
    }

    public void AddNetworkPingMarker(TABGPlayerClient player, Vector3 position, Vector3 normal)
    {
        StartCoroutine(RemovePing(Instantiate(m_PingPrefab, position, Quaternion.LookRotation(normal), transform)));
    }

    public void RemoveNetworkMarker(byte teamIndex)
    {
        if (m_NetworkMarkers.TryGetValue(teamIndex, out GameObject marker))
        {
            Destroy(marker);
            m_NetworkMarkers.Remove(teamIndex);
        }
    }

    private IEnumerator RemovePing(GameObject ping)
    {
        yield return new WaitForSeconds(m_PingLifeTime);
        Destroy(ping);
    }
}
