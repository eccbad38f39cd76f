using Landfall.Network;
using UnityEngine;

namespace Landfall.TABG.UI.MainMenu
{
    /// <summary>
    /// The results screen's timeline of the last match's kills and deaths.
    /// </summary>
    public class ReslutsScreenTimeline : MonoBehaviour
    {
        public class TimelineEvent
        {
            public enum EventType
            {
                Kill,
                Death
            }

            public EventType evenType;
            public ResultsStats.KillInformation KillInformation;
        }
    }
}
