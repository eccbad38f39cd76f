using UnityEngine;

/// <summary>
/// A character's skydive: while enabled the character is in the air. Launch and NetworkLaunch
/// start it, turning the character the way it jumps (a zero direction keeps its facing);
/// NetworkLand ends it where the server says the character landed.
/// </summary>
public class Skydiving : MonoBehaviour
{
    public void Launch(Vector3 forward)
    {
        NetworkLaunch(forward);
    }

    public void NetworkLaunch(Vector3 direction)
    {
        enabled = true;
        if (direction != Vector3.zero)
        {
            Player player = GetComponent<Player>();
            player.LookAt(player.m_hip.transform.position + direction, true);
        }
    }

    public void NetworkLand(Vector3 position)
    {
        enabled = false;
        GetComponent<Player>().MovePlayer(position);
    }
}
