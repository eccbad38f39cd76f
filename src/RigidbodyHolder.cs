using UnityEngine;

/// <summary>
/// Marks the object that holds a character's rigidbodies.
/// </summary>
public class RigidbodyHolder : MonoBehaviour
{
}
