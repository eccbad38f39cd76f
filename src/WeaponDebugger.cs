using UnityEngine;

/// <summary>
/// Debug helper on a character, turned off in network matches.
/// </summary>
public class WeaponDebugger : MonoBehaviour
{
}
