/*
 * Plain value holding a position, a rotation and a float speed factor.
 */
using UnityEngine;

public struct TurbineState
{
    public Vector3 Position;
    public Quaternion Rotation;
    public float SpeedFactor;
}
