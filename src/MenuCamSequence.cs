using UnityEngine;

/// <summary>
/// The main menu's opening camera move; the menu counts as in once it has run its length in
/// unscaled time.
/// </summary>
public class MenuCamSequence : MonoBehaviour
{
    public static MenuCamSequence instance;

    [SerializeField] private float m_SequenceLength = 2f;
    private float m_StartTime;

    private void Awake()
    {
        instance = this;
        m_StartTime = Time.unscaledTime;
    }

    public bool MenuIsIn()
    {
        return Time.unscaledTime >= m_StartTime + m_SequenceLength;
    }
}
