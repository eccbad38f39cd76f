using UnityEngine;

/// <summary>
/// Marks that a character can sit in a seat.
/// </summary>
public class Sitting : MonoBehaviour
{
}
