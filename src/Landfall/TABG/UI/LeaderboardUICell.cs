/*
 * Fills one leaderboard row with placement, name and value, and tints all three texts when the row
 * belongs to the local player.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    public class LeaderboardUICell : MonoBehaviour
    {
        public TextMeshProUGUI placementText;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI valueText;

        public Color localPlayerColor;

        public void Configure(string playerName, int value, int placement, bool localPlayer)
        {
            placementText.text = placement.ToString();
            // The noparse tags make TextMeshPro show any rich-text tags in a player name as plain
            // text.
            nameText.text = "<noparse>" + playerName + "</noparse>";
            valueText.text = value.ToString();

            if (localPlayer)
            {
                placementText.color = localPlayerColor;
                nameText.color = localPlayerColor;
                valueText.color = localPlayerColor;
            }
        }
    }
}
