using System;
using UnityEngine;

/// <summary>
/// The plane that carries the players across the map from start to end at m_Speed units a
/// second; the server's progress (0 at the start, 1 at the end) overrides its own. Until it drops,
/// the local player rides along. It asks the server to drop the local player once: when the jump
/// key is pressed or when the plane reaches the end. ClientDropped lets the player go where the
/// plane is.
/// </summary>
public class Dropper : MonoBehaviour
{
    [SerializeField]
    private float m_Speed = 50f;

    private Vector3 m_Start;
    private Vector3 m_End;
    private float m_Progress;
    private Action<Vector3> m_RequestDrop;
    private bool m_DropRequested;
    private bool m_LocalDropped;

    public void ClientInit(Vector3 start, Vector3 end, Action<Vector3> requestDrop)
    {
        m_Start = start;
        m_End = end;
        m_RequestDrop = requestDrop;
        transform.position = start;
        transform.rotation = Quaternion.LookRotation(end - start);
    }

    public void SyncProgress(float progress)
    {
        m_Progress = progress;
    }

    private void Update()
    {
        float length = Vector3.Distance(m_Start, m_End);
        if (length > 0f)
        {
            m_Progress = Mathf.Min(m_Progress + m_Speed * Time.deltaTime / length, 1f);
        }
        transform.position = Vector3.Lerp(m_Start, m_End, m_Progress);
        if (m_LocalDropped || Player.localPlayer == null)
        {
            return;
        }
        Player.localPlayer.MovePlayer(transform.position);
        if (!m_DropRequested && (m_Progress >= 1f || Input.GetKeyDown(TABGInput.PlayerActions.Instance.m_Jump)))
        {
            m_DropRequested = true;
            m_RequestDrop((m_End - m_Start).normalized);
        }
    }

    public void ClientDropped()
    {
        m_LocalDropped = true;
        Player.localPlayer.MovePlayer(transform.position);
    }

    public void RemoteClientDropped(bool sameTeam)
    {
        LandLog.Log(sameTeam ? "A teammate jumped from the plane" : "A player jumped from the plane");
    }
}
