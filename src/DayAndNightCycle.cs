using UnityEngine;

/// <summary>
/// Runs the time of day (0 to 1 is one day of m_DayLength seconds) and turns this object, the
/// sun, with it. The server's time replaces the local one on each sync.
/// </summary>
public class DayAndNightCycle : MonoBehaviour
{
    [SerializeField] private float m_DayLength = 1200f;

    private float m_TimeOfDay;

    public void SyncTimeOfDay(float time)
    {
        m_TimeOfDay = time;
    }

    private void Update()
    {
        m_TimeOfDay = (m_TimeOfDay + Time.deltaTime / m_DayLength) % 1f;
        transform.rotation = Quaternion.Euler(new Vector3(m_TimeOfDay * 360f - 90f, 170f, 0f));
    }
}
