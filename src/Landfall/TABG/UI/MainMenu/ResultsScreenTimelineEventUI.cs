/*
 * Builds one results-screen timeline marker for a group of events. The marker is tinted by the
 * first event's type, and an icon is spawned for each event. A hover panel shows the kill details
 * and dresses the drip camera with the gear recorded in the kill.
 */
using System;
using System.Collections.Generic;
using Landfall.Network;
using Landfall.TABG.Gear;
using Landfall.TABG.GearSystem;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI.MainMenu
{
    public class ResultsScreenTimelineEventUI : SerializedMonoBehaviour
    {
        /// <summary>
        /// Both lookups need an entry for every event type passed to Setup, or the dictionary
        /// lookup throws.
        /// </summary>
        public Dictionary<ReslutsScreenTimeline.TimelineEvent.EventType, Color> EventColor;
        public Dictionary<ReslutsScreenTimeline.TimelineEvent.EventType, Sprite> EventSprite;
        public GameObject m_hoverUI;
        public GameObject iconPrefab;
        public Transform iconParent;
        public Image[] Images;
        public Image EventIcon;
        public HoverUI hoverUI;



        public void Setup(ReslutsScreenTimeline timeline, List<ReslutsScreenTimeline.TimelineEvent> timelineEvents)
        {
            // Reads the first event, so the list must hold at least one entry; the remaining
            // events only affect their own icons.
            Color color = EventColor[timelineEvents[0].evenType];
            for (int i = 0; i < Images.Length; i++)
            {
                Images[i].color = color;
            }
            
            for (int i = 0; i < timelineEvents.Count; i++)
            {
                var icon = Instantiate(iconPrefab, iconParent);
                icon.SetActive(true);
                Image iconImage = icon.GetComponent<Image>();
                iconImage.sprite = EventSprite[timelineEvents[i].evenType];
                iconImage.color = EventColor[timelineEvents[i].evenType];
                icon.GetComponent<ReslutScreenTimelineEventIconUI>().Setup(timelineEvents[i]);
            }
        }

        public void ShowHoverUI(ReslutsScreenTimeline.TimelineEvent timelineEvent)
        {
            m_hoverUI.SetActive(true);
            hoverUI.Setup(timelineEvent);
        }

        /// <summary>
        /// Hiding also resets the drip camera, undoing the dressing done by ShowHoverUI.
        /// </summary>
        public void HideHoverUI()
        {
            m_hoverUI.SetActive(false);
            hoverUI.ResetDripPlayer();
        }

        [Serializable]
        public struct HoverUI
        {
            public TextMeshProUGUI m_PlayerNameText;
            public TextMeshProUGUI m_KilledByText;
            public Image m_KilledByWeapon;
            
            public void Setup(ReslutsScreenTimeline.TimelineEvent timelineEvent)
            {
                // Death events read KILLED BY and every other type reads KILLED, followed by the
                // name of the player involved.
                m_KilledByText.text = timelineEvent.evenType == ReslutsScreenTimeline.TimelineEvent.EventType.Death ? "KILLED BY" : "KILLED";
                ResultsStats.KillInformation killInfo = timelineEvent.KillInformation;
                m_PlayerNameText.text = killInfo.PlayerName;
                // The weapon image is hidden when the kill has no weapon entry, and any previous
                // sprite stays in place.
                m_KilledByWeapon.enabled = killInfo.weaponEntry != null;
                if (killInfo.weaponEntry != null)
                {
                    m_KilledByWeapon.sprite = killInfo.weaponEntry.icon;
                }
                DripCamera.Dress(killInfo.GearData);
                
            }

            public void ResetDripPlayer()
            {
                DripCamera.Reset();
            }
        }
    }
}
