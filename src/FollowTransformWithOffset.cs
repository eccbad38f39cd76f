/*
 * Keeps this object at the target pickup's position plus a world-space offset, and destroys this
 * object once the pickup is gone or was never set.
 */
using UnityEngine;

public class FollowTransformWithOffset : MonoBehaviour
{

    public Vector3 m_worldOffset;
    public Pickup m_target;

    void LateUpdate()
    {
        if (m_target == null)
        {
            Destroy(gameObject);
            return;
        }
        transform.position = m_target.transform.position + m_worldOffset;
    }

    private void OnPreRender()
    {
        if (m_target == null)
        {
            Destroy(gameObject);
        }
    }
}
