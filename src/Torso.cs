using UnityEngine;

/// <summary>
/// Marks a character's torso.
/// </summary>
public class Torso : MonoBehaviour
{
}
