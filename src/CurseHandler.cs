using UnityEngine;

/// <summary>
/// Marks the player object that carries curses; the player caches it in Initialize.
/// </summary>
public class CurseHandler : MonoBehaviour
{
}
