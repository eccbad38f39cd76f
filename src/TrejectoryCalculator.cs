using UnityEngine;

/// <summary>
/// Throws its object in an arc over FLIGHT_TIME seconds: forwardForce units along its forward
/// flattened to the ground, upForce units high at the top, landing at the height it started
/// from; then the calculator removes itself. mask holds the bits of the layers it may land on.
/// </summary>
public class TrejectoryCalculator : MonoBehaviour
{
    private const float FLIGHT_TIME = 0.5f;

    public float forwardForce;
    public float upForce;
    public int mask;

    private Vector3 m_Start;
    private Vector3 m_Direction;
    private float m_Time;

    private void Start()
    {
        m_Start = transform.position;
        Vector3 forward = transform.forward;
        forward.y = 0f;
        m_Direction = forward.normalized;
    }

    private void Update()
    {
        m_Time = Mathf.Min(m_Time + Time.deltaTime, FLIGHT_TIME);
        float t = m_Time / FLIGHT_TIME;
        transform.position = m_Start + m_Direction * (forwardForce * t) + Vector3.up * (upForce * 4f * t * (1f - t));
        if (t >= 1f)
        {
            Destroy(this);
        }
    }
}
