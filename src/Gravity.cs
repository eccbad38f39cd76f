using UnityEngine;

/// <summary>
/// Gravity on a character's body; turned off while the body is locked to a streamer.
/// </summary>
public class Gravity : MonoBehaviour
{
}
