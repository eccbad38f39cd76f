using UnityEngine;

namespace Landfall.TABG.UI
{
    /// <summary>
    /// The store screen: one page per store state, and purchases whose outcome goes to the message
    /// box.
    /// </summary>
    public class PlayfabStoreUIHandler : MonoBehaviour
    {
        public enum StoreState
        {
            Featured,
            ThriftShop,
            MoneyCoins
        }

        public static PlayfabStoreUIHandler Instance { get; private set; }

        // Indexed by StoreState.
        [SerializeField] private GameObject[] m_StatePages;

        private void Awake()
        {
            Instance = this;
        }

        public void GoToStoreState(StoreState state)
        {
            for (int i = 0; i < m_StatePages.Length; i++)
            {
                m_StatePages[i].SetActive(i == (int)state);
            }
        }

        public void TryPurchaseItem(string itemID)
        {
            PlayFabManager.PurchaseItem(itemID, (success, message) => GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(message));
        }
    }
}
