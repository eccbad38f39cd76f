using UnityEngine;

/// <summary>
/// Marks the camera rig of a character; Player looks it up by type.
/// </summary>
public class CameraMovement : MonoBehaviour
{
}
