using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// A name tag over a player: the name on its background image, and the distance in metres
    /// from the local (or spectated) player to worldPos.
    /// </summary>
    public class TeamMateNameUI : MonoBehaviour
    {
        public Image image;
        public Vector3 worldPos;

        [SerializeField] private TextMeshProUGUI m_NameText;
        [SerializeField] private TextMeshProUGUI m_DistanceText;

        public void SetPlayerName(string playerName)
        {
            m_NameText.text = playerName;
        }

        public void SetDistance()
        {
            Player viewer = Player.localPlayer != null ? Player.localPlayer : Player.spectatingPlayer;
            m_DistanceText.text = viewer == null ? string.Empty : Mathf.RoundToInt(Vector3.Distance(viewer.m_hip.transform.position, worldPos)) + "m";
        }
    }
}
