/*
 * Makes this object trail the local player's camera through springs. Position and look direction
 * each keep a velocity that FRILerp moves toward spring times the gap to the camera, with drag.
 * That velocity is then integrated with frame time.
 */
using UnityEngine;

public class FollowLocalPlayerCameraSpring : MonoBehaviour
{
    public float help = 0f;
    public float spring = 30f;
    public float drag = 30f;
    public float angularSpring = 30f;
    public float angularDrag = 30f;
    Vector3 currentPos;
    Vector3 currentVel;
    Vector3 currentAngularPos;
    Vector3 currentAngularVel;
    Player localPlayer;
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
                currentPos = localPlayer.m_playerCamera.transform.position;
                return;
            }
            return;
        }
        // help pulls the position straight toward the camera by that fraction each frame, and the
        // default of 0 leaves only the spring.
        currentPos = Vector3.Lerp(currentPos, localPlayer.m_playerCamera.transform.position, help);
        currentVel = FRILerp.Lerp(currentVel, (localPlayer.m_playerCamera.transform.position - currentPos) * spring, drag, true);
        currentPos += currentVel * Time.deltaTime;
        transform.position = currentPos;

        // The angular state is a look direction that starts at zero and springs toward the
        // camera's forward vector. LookRotation turns it into a rotation.
        currentAngularVel = FRILerp.Lerp(currentAngularVel, (localPlayer.m_playerCamera.transform.forward - currentAngularPos) * angularSpring, angularDrag, true);
        currentAngularPos += currentAngularVel * Time.deltaTime;
        transform.rotation = Quaternion.LookRotation(currentAngularPos, Vector3.up);
    }


}
