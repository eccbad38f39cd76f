using UnityEngine;

/// <summary>
/// Marks the object that animates a character's body; the animation itself is the engine's.
/// </summary>
public class AnimationHandler : MonoBehaviour
{
}
