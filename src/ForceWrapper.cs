using UnityEngine;

/// <summary>
/// A force that goes with damage: the force, the index of the rigidbody it pushes (255 for no
/// force) and the force mode as a byte.
/// </summary>
public class ForceWrapper
{
    public Vector3 Force { get; private set; }
    public byte RigIndex { get; private set; }
    public byte ForceMode { get; private set; }

    public ForceWrapper(Vector3 force, byte rigIndex, byte forceMode)
    {
        Force = force;
        RigIndex = rigIndex;
        ForceMode = forceMode;
    }
}
