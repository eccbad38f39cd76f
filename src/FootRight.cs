using UnityEngine;

/// <summary>
/// Marks a character's right foot.
/// </summary>
public class FootRight : MonoBehaviour
{
}
