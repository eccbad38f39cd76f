using UnityEngine;

/// <summary>
/// Marks the object that plays a character's non-spatial sounds.
/// </summary>
public class Player2dSFX : MonoBehaviour
{
}
