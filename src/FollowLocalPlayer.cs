/*
 * Places this object on the local player's hip each LateUpdate, or on the hip's x and z only when
 * lockY is set. The hip is cached on the first frame a local player exists, and that frame itself
 * does not move the object.
 */
using UnityEngine;

public class FollowLocalPlayer : MonoBehaviour
{
    private Transform localPlayer;
    public bool lockY;
    void Start()
    {

    }

    // Update is called once per frame
    void LateUpdate()
    {
        if (!localPlayer)
        {
            if (Player.localPlayer)
            {
                localPlayer = Player.localPlayer.m_hip.transform;
                return;
            }
            return;
        }
        
		if(lockY)
		{
            transform.position = new Vector3(localPlayer.position.x, transform.position.y, localPlayer.position.z);
        }
		else
		{
            transform.position = localPlayer.position;
        }
    }
}
