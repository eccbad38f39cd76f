using TMPro;
using UnityEngine;

/// <summary>
/// The game-mode clock: counts down from the time it is set to and shows minutes and seconds,
/// stopping at 0:00. The tag says what it times ("RoundTime", "BombPlant", "RoundOver").
/// </summary>
public class GM_Timer : MonoBehaviour
{
    public static GM_Timer instance;

    [SerializeField] private TextMeshProUGUI m_TimerText;

    private float m_TimeLeft;

    private void Awake()
    {
        instance = this;
    }

    public void SetTimer(float time, string timerTag)
    {
        m_TimeLeft = time;
        ShowTime();
    }

    private void Update()
    {
        if (m_TimeLeft > 0f)
        {
            m_TimeLeft = Mathf.Clamp(m_TimeLeft - Time.deltaTime, 0f, Mathf.Infinity);
            ShowTime();
        }
    }

    /// <summary>
    /// Whole seconds round up, so 61.2 shows 1:02 and 0.3 shows 0:01.
    /// </summary>
    private void ShowTime()
    {
        int seconds = Mathf.CeilToInt(m_TimeLeft);
        m_TimerText.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
    }
}
