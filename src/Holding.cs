using UnityEngine;

/// <summary>
/// Marks the object that holds a character's items.
/// </summary>
public class Holding : MonoBehaviour
{
}
