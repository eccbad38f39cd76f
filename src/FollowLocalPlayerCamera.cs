/*
 * Copies the local player's camera rotation and/or position in LateUpdate, as the rot and pos
 * flags say. The player is cached on the first frame one exists, and that frame copies nothing.
 */
using UnityEngine;

public class FollowLocalPlayerCamera : MonoBehaviour
{
    Player localPlayer;
    public bool rot;
    public bool pos;
    void Start()
    {
        
    }

    void LateUpdate()
    {
        if (!localPlayer)
        {
            if (Player.localPlayer)
            {
                localPlayer = Player.localPlayer;
                return;
            }
            return;
        }
        if(rot)
        transform.rotation = localPlayer.m_playerCamera.transform.rotation;
        if(pos)
            transform.position = localPlayer.m_playerCamera.transform.position;
    }

    
}
