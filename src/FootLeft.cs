using UnityEngine;

/// <summary>
/// Marks a character's left foot.
/// </summary>
public class FootLeft : MonoBehaviour
{
}
