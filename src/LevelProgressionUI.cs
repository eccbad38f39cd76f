using TMPro;
using UnityEngine;

/// <summary>
/// Shows the player's level and XP. The values are kept in statics, since stats can arrive while
/// no menu is loaded; they are drawn once a stats read is done, and whenever the UI is enabled.
/// </summary>
public class LevelProgressionUI : MonoBehaviour
{
    private static LevelProgressionUI s_Instance;
    private static int s_Level;
    private static int s_XP;

    [SerializeField] private TextMeshProUGUI m_LevelText;
    [SerializeField] private TextMeshProUGUI m_XPText;

    private void OnEnable()
    {
        s_Instance = this;
        Draw();
    }

    public static void SetPlayerLevel(int level)
    {
        s_Level = level;
    }

    public static void SetPlayerXP(int xp)
    {
        s_XP = xp;
    }

    public static void ReadStatsDone()
    {
        if (s_Instance != null)
        {
            s_Instance.Draw();
        }
    }

    private void Draw()
    {
        m_LevelText.text = "LVL " + s_Level;
        m_XPText.text = s_XP + " XP";
    }
}
