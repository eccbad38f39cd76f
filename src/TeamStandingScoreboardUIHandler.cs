using System.Collections.Generic;
using Landfall.Network;
using TMPro;
using UnityEngine;

/// <summary>
/// One team's box on the scoreboard: its place, name, kills and lives, and a row per player.
/// Rows are reused; spare ones are hidden.
/// </summary>
public class TeamStandingScoreboardUIHandler : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_TeamNameText;
    [SerializeField] private TextMeshProUGUI m_TeamStatsText;
    [SerializeField] private GameObject m_PlayerRowPrefab;
    [SerializeField] private Transform m_PlayerRowParent;

    private List<PlayerStandingScoreboardHandler> m_PlayerRows = new List<PlayerStandingScoreboardHandler>();

    /// <summary>
    /// place is 0-based and shown 1-based. Unlimited lives (int.MaxValue) are not shown.
    /// </summary>
    public void Populate(TeamWrapper team, int place, TABGPlayerClient localPlayer)
    {
        m_TeamNameText.text = "#" + (place + 1) + " " + team.TeamName;
        m_TeamStatsText.text = "KILLS: " + team.Kills + (team.LivesLeft == int.MaxValue ? string.Empty : "    LIVES: " + team.LivesLeft);

        int count = team.PlayersInTeam.Count;
        for (int i = 0; i < count; i++)
        {
            if (i >= m_PlayerRows.Count)
            {
                m_PlayerRows.Add(Instantiate(m_PlayerRowPrefab, m_PlayerRowParent).GetComponent<PlayerStandingScoreboardHandler>());
            }
            m_PlayerRows[i].gameObject.SetActive(true);
            m_PlayerRows[i].Populate(team.PlayersInTeam[i], localPlayer);
        }
        for (int i = count; i < m_PlayerRows.Count; i++)
        {
            m_PlayerRows[i].gameObject.SetActive(false);
        }
    }
}
