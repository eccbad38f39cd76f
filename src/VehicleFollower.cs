using UnityEngine;

/// <summary>
/// Marks the object that follows the vehicle a character sits in.
/// </summary>
public class VehicleFollower : MonoBehaviour
{
}
