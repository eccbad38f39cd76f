using UnityEngine;
using UnityEngine.EventSystems;

namespace Landfall.TABG.UI.MainMenu
{
    /// <summary>
    /// One event's icon on the results timeline; hovering it shows that event's details in the
    /// cluster's hover panel.
    /// </summary>
    public class ReslutScreenTimelineEventIconUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private ReslutsScreenTimeline.TimelineEvent m_Event;

        public void Setup(ReslutsScreenTimeline.TimelineEvent timelineEvent)
        {
            m_Event = timelineEvent;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            GetComponentInParent<ResultsScreenTimelineEventUI>().ShowHoverUI(m_Event);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            GetComponentInParent<ResultsScreenTimelineEventUI>().HideHoverUI();
        }
    }
}
