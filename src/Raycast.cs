using UnityEngine;

/// <summary>
/// The normal of the ground below the object. It stays straight up until the engine reports a
/// hit.
/// </summary>
public class Raycast : MonoBehaviour
{
    public Vector3 normal = Vector3.up;
}
