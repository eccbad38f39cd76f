using UnityEngine;

/// <summary>
/// Reviving on the player; the player caches it in Initialize.
/// </summary>
public class Resurection : MonoBehaviour
{
}
