using UnityEngine;

/// <summary>
/// Holder of the visual effects on a player; the player caches it in Initialize.
/// </summary>
public class PlayerEffects : MonoBehaviour
{
}
