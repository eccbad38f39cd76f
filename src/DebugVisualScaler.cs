/*
 * Destroys its own component in Awake; Start and Update are empty, and the camera fields are never
 * assigned.
 */
using UnityEngine;

public class DebugVisualScaler : MonoBehaviour
{
    Camera m_camera;
    ServerCameraMovement m_cameraMovement;

    private float m_currentCameraSize = -1f;


    private void Awake()
    {
        Destroy(this);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
