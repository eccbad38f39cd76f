using System.Collections;
using UnityEngine;

namespace Landfall.TABG.UI
{
    /// <summary>
    /// The in-match inventory screen of the local player. One instance lives at a time; a new local
    /// player is bound to it with SetNewPlayer.
    /// </summary>
    public class InventoryUI : MonoBehaviour
    {
        public static InventoryUI instance;

        public BlessingTextColorLookup BlessingTextColorLookup = new BlessingTextColorLookup();
        [SerializeField] private GameObject m_LockedOutScreenPrefab;
        private Player m_Player;

        private void Awake()
        {
            instance = this;
            m_Player = Player.localPlayer;
        }

        public static void SetNewPlayer(Player player)
        {
            instance.m_Player = player;
            Redraw();
        }

        public static void Redraw()
        {
            foreach (AttatchmentSlot slot in instance.GetComponentsInChildren<AttatchmentSlot>())
            {
                slot.Configure();
            }
        }

        /// <summary>
        /// Shows the lockout screen after the delay in realtime; the screen stays until destroyed.
        /// </summary>
        public static void PlayLockoutScreen(UILockedOutScreen.LockedDoorMode mode, float delay)
        {
            instance.StartCoroutine(instance.ShowLockoutScreen(delay));
        }

        private IEnumerator ShowLockoutScreen(float delay)
        {
            yield return new WaitForSecondsRealtime(delay);
            Instantiate(m_LockedOutScreenPrefab);
        }
    }
}
