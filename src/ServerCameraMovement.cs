using UnityEngine;

/// <summary>
/// Marks the free camera of a server view.
/// </summary>
public class ServerCameraMovement : MonoBehaviour
{
}
