using UnityEngine;

/// <summary>
/// Marks a character's hip, the point its position is measured at.
/// </summary>
public class Hip : MonoBehaviour
{
}
