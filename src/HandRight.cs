using UnityEngine;

/// <summary>
/// Marks a character's right hand, where held weapons go.
/// </summary>
public class HandRight : MonoBehaviour
{
}
