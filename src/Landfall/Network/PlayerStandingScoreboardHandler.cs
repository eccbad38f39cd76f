/*
 * Fills one scoreboard row with a player's name and kill and death counts. The row's Image gets a
 * fixed grey tint when the player is the local one, and otherwise goes back to its original
 * colour. Populate caches the Image and its colour on its first call, then sets the name and stats
 * text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.Network
{
    public class PlayerStandingScoreboardHandler : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI m_PlayerNameText;

        [SerializeField] TextMeshProUGUI m_PlayerStatsText;

        const string BLANK_SPACE = "               ";

        string m_LocalColorHEX = "#B2B2B2FF";

        Image m_Image;

        TABGPlayerClient m_Player;

        Color m_OGColor;

        bool m_Local = false;

        bool m_Inited = false;

        void Init()
        {
            m_Image = GetComponent<Image>();
            // The original colour is cached fully opaque, so restoring it for a non-local player
            // drops any transparency it had.
            m_OGColor = m_Image.color;
            m_OGColor.a = 1.0f;

            m_Inited = true;
        }

        public void Populate(TABGPlayerClient client, TABGPlayerClient localPlayer)
        {
            if (!m_Inited)
            {
                Init();
            }

            m_Player = client;

            // Players are matched by PlayerIndex, not by reference.
            if (m_Player.PlayerIndex == localPlayer.PlayerIndex)
            {
                m_Local = true;
            }
            else
            {
                m_Local = false;
            }

            SetPlayerName();
            SetPlayerStats();
        }

        void SetPlayerName()
        {
            m_PlayerNameText.text = m_Player.PlayerName;


            if (m_Local)
            {
                Color localColor;
                // If parsing fails, localColor is left at its default value.
                ColorUtility.TryParseHtmlString(m_LocalColorHEX, out localColor);
                localColor.a = 1.0f;
                m_Image.color = localColor;
            }
            else
            {
                m_Image.color = m_OGColor;
            }
        }

        void SetPlayerStats()
        {
            // For example, 3 kills and 1 death give "KILLS: 3", then BLANK_SPACE, then "DEATHS:
            // 1".
            m_PlayerStatsText.text = "KILLS: " +  m_Player.NumberOfKills.ToString() + BLANK_SPACE +  "DEATHS: " + m_Player.NumberOfDeaths.ToString();
        }
    }
}
