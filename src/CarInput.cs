using UnityEngine;

/// <summary>
/// What a car is steered with: x to the right, z forwards. A remote driver's comes from the
/// network, the local driver's from its movement keys.
/// </summary>
public class CarInput : MonoBehaviour
{
    public Vector3 inputDirection;
}
