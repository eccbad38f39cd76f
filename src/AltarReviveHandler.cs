using UnityEngine;

/// <summary>
/// Altar revives on the player; the player caches it in Initialize.
/// </summary>
public class AltarReviveHandler : MonoBehaviour
{
}
