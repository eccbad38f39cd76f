using UnityEngine;

/// <summary>
/// The root of a character's rigidbodies. ScaleRigs sizes them all by the factor, 1 being normal.
/// </summary>
public class RigidbodyToggler : MonoBehaviour
{
    public void ScaleRigs(float scale)
    {
        transform.localScale = Vector3.one * scale;
    }
}
