/*
 * Places this object at target plus offset each frame. With dir set, the offset is only rotated by
 * target; otherwise it is also scaled by target.
 */
using UnityEngine;

public class FollowObjectTest : MonoBehaviour
{
    public Vector3 offset;
    public Transform target;
    public bool dir;
    void Start()
    {
        
    }

    
    void Update()
    {
        if(dir)
            transform.position = target.position + target.TransformDirection(offset);
        else
            transform.position = target.TransformPoint(offset);
    }
}
