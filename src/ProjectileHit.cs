using UnityEngine;

/// <summary>
/// Marks a projectile that can hit; the shoot actions pass them around.
/// </summary>
public class ProjectileHit : MonoBehaviour
{
}
