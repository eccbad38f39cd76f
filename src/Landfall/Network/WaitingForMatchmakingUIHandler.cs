/*
 * Shows a matchmaking status panel with a message for the join state and, while searching, a
 * running mm:ss clock. UpdateText records the state, sets the message and shows the panel, which
 * restarts the clock at zero. Update then advances the clock in unscaled time, but only while the
 * state is Searching. The panel is hidden whenever this component is enabled, and CurrentState
 * reports None while the panel is hidden.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.Network
{
    public class WaitingForMatchmakingUIHandler : MonoBehaviour
    {
        private JoinState m_JoinState;
        private float m_InternalMatchmakingClock;

        public JoinState CurrentState
        {
            get
            {
                if (m_CanvasHolder.activeSelf == true)
                {
                    return m_JoinState;
                }
                else
                {
                    return JoinState.None;
                }
            }
        }

        [SerializeField] GameObject m_CanvasHolder;
        [SerializeField] TextMeshProUGUI m_TextObject;
        [SerializeField] TextMeshProUGUI m_ClockTextObject;
        [SerializeField] Button m_CancelButton;


        void OnEnable()
        {
            Hide();
        }


        void Update()
        {
            if (m_JoinState == JoinState.Searching)
            {
                TickClock();
            }
        }

        void TickClock()
        {
            // Unscaled time keeps the clock running normally when Time.timeScale changes.
            m_InternalMatchmakingClock += Time.unscaledDeltaTime;

            m_ClockTextObject.text = FormatClockText();
        }

        string FormatClockText()
        {
            // For example, 125.7 seconds gives 2 minutes and 5 seconds, shown as 02:05; from 100
            // minutes on, the minutes take three digits.
            int minutes = (int)Mathf.Floor(m_InternalMatchmakingClock / 60f);
            int seconds = (int)Mathf.Floor(m_InternalMatchmakingClock - 60f * minutes);

            string clockTextString = (minutes < 10 ? "0" : "") + minutes.ToString() + ":";
            if (seconds < 10)
            {
                clockTextString += "0";
                clockTextString += seconds.ToString();
            }
            else
            {
                clockTextString += seconds.ToString();
            }

            return clockTextString;
        }

        void Show()
        {
            m_InternalMatchmakingClock = 0f;
            m_CanvasHolder.SetActive(true);
            m_TextObject.gameObject.SetActive(true);
            m_ClockTextObject.gameObject.SetActive(true);
        }


        public void Hide()
        {
            // Leaves m_JoinState unchanged; CurrentState returns None because the canvas is now
            // inactive.
            m_CanvasHolder.SetActive(false);
            m_TextObject.gameObject.SetActive(false);
            m_ClockTextObject.gameObject.SetActive(false);
        }

        public void UpdateText(JoinState newState)
        {
            // States other than these three keep the previous message, but they are still stored
            // and shown.
            switch (newState)
            {
                case JoinState.Searching:
                    m_TextObject.text = "SEARCHING...";
                    break;

                case JoinState.Created:
                    m_TextObject.text = "CREATED MATCH";
                    break;

                case JoinState.Joined:
                    m_TextObject.text = "FOUND MATCH";
                    break;
            }

            m_JoinState = newState;
            // Show resets the clock, so every call restarts it, even for the same state.
            Show();
        }
    }
}
