using UnityEngine;

/// <summary>
/// Healing items on the player; the player caches it in Initialize.
/// </summary>
public class Healing : MonoBehaviour
{
}
