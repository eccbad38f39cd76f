/*
 * Copies target's world position on the enabled axes. Each disabled axis keeps the world value of
 * the starting local position, so it still moves with the parent.
 */
using UnityEngine;

public class FollowPosition : MonoBehaviour
{
    public Transform target;
    private Vector3 startPos;
    public bool x = true;
    public bool y = true;
    public bool z = true;
    void Start()
    {
        startPos = transform.localPosition;
    }

    void LateUpdate()
    {
        transform.position = new Vector3(x ? target.position.x : transform.parent.TransformPoint(startPos).x, y ? target.position.y : transform.parent.TransformPoint(startPos).y, z ? target.position.z : transform.parent.TransformPoint(startPos).z);
    }
}
