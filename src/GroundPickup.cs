using UnityEngine;

/// <summary>
/// Marks that a character can pick items up from the ground.
/// </summary>
public class GroundPickup : MonoBehaviour
{
}
