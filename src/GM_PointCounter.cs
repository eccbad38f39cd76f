using TMPro;
using UnityEngine;

/// <summary>
/// Shows the rounds won by each side; each array has one entry per round, true where it was won.
/// </summary>
public class GM_PointCounter : MonoBehaviour
{
    public static GM_PointCounter instance;

    [SerializeField] private TextMeshProUGUI m_PointsText;

    private void Awake()
    {
        instance = this;
    }

    public void SetPoints(bool[] sideOne, bool[] sideTwo)
    {
        m_PointsText.text = CountWins(sideOne) + " - " + CountWins(sideTwo);
    }

    private static int CountWins(bool[] rounds)
    {
        int wins = 0;
        foreach (bool won in rounds)
        {
            if (won)
            {
                wins++;
            }
        }
        return wins;
    }
}
