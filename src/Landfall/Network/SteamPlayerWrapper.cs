/*
 * Holds one lobby member's name, Unity player ID, gear indices and ready flag for the lobby
 * display.
 */
namespace Landfall.Network
{
    public class SteamPlayerWrapper
    {
        public int[] GearData { get; private set; }
        public string PlayerName { get; private set; }
        public string UnityPlayerID { get; private set; }
        public bool Ready { get; private set; }

        public SteamPlayerWrapper(string playerName, string unityPlayerID, int[] gearData, bool ready)
        {
            PlayerName = playerName;
            UnityPlayerID = unityPlayerID;
            GearData = gearData;
            Ready = ready;
        }

        /// <summary>
        /// Ready is the only field that can change after construction.
        /// </summary>
        public void UpdateReady(bool ready)
        {
            Ready = ready;
        }
    }
}
