using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    /// <summary>
    /// A health bar: the bar's width follows health out of 100, in the downed colour while
    /// downed. With specificHP it shows hpToDistplay, otherwise the local player's health.
    /// </summary>
    public class HealthBarHandler : MonoBehaviour
    {
        public bool specificHP;
        public float hpToDistplay;
        public bool displayDowned;

        [SerializeField] private Image m_Bar;
        [SerializeField] private Color m_HealthColor;
        [SerializeField] private Color m_DownedColor;

        private void Update()
        {
            if (!specificHP)
            {
                if (Player.localPlayer == null)
                {
                    return;
                }
                hpToDistplay = Player.localPlayer.m_playerDeath.health;
            }
            m_Bar.rectTransform.localScale = new Vector3(Mathf.Clamp(hpToDistplay / 100f, 0f, 1f), 1f, 1f);
            m_Bar.color = displayDowned ? m_DownedColor : m_HealthColor;
        }
    }
}
