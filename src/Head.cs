using UnityEngine;

/// <summary>
/// Marks a character's head.
/// </summary>
public class Head : MonoBehaviour
{
}
