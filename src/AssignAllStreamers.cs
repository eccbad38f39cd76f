using UnityEngine;

/// <summary>
/// The point the world is streamed in around. It follows the transform it is assigned, the
/// watched player's hip; SetStreamerTransform also moves it there at once.
/// </summary>
public class AssignAllStreamers : MonoBehaviour
{
    private Transform m_Target;

    public void AssignToStreamer(Transform target)
    {
        m_Target = target;
    }

    public void SetStreamerTransform(Transform target)
    {
        m_Target = target;
        transform.position = target.position;
    }

    private void LateUpdate()
    {
        if (m_Target != null)
        {
            transform.position = m_Target.position;
        }
    }
}
