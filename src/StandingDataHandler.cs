using UnityEngine;

/// <summary>
/// Marks the object that keeps a character standing; balancing is the engine's.
/// </summary>
public class StandingDataHandler : MonoBehaviour
{
}
