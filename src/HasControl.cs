using UnityEngine;

/// <summary>
/// Whether this client controls the character: true for the local player only. NetworkPlayer sets
/// it when control is given or lost.
/// </summary>
public class HasControl : MonoBehaviour
{
    public bool hasControl;
}
