/*
 * Slowly rotates this object. With a target, it eases toward facing the target, using the target's
 * up. Without one, it eases its up toward the parent raycast's normal.
 */
using UnityEngine;

public class FollowUpNormal : MonoBehaviour
{
    Raycast ray;
    public Transform target;
    void Start()
    {
        ray = transform.parent.GetComponentInChildren<Raycast>();
    }

    // Update is called once per frame
    void Update()
    {

        if (target)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position, target.up), Time.deltaTime * 4f);
            return;
        }
        // Adding twice world up tilts the normal upward, so a normal of (1, 0, 0) becomes about
        // (0.45, 0.89, 0).
        Vector3 normal = (ray.normal + Vector3.up * 2f).normalized;
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.Cross(transform.parent.right, normal), normal), Time.deltaTime * 1f);

    }
}
