using UnityEngine;

namespace Landfall.StockMarket
{
    /// <summary>
    /// Switches between the stock market pages; a page's id is its index, and one page shows at a
    /// time.
    /// </summary>
    public class StockMarketNavigation : MonoBehaviour
    {
        public static StockMarketNavigation Instance { get; private set; }

        [SerializeField] private GameObject[] m_Pages;

        private void Awake()
        {
            Instance = this;
        }

        public void GoToPageWithID(int id)
        {
            for (int i = 0; i < m_Pages.Length; i++)
            {
                m_Pages[i].SetActive(i == id);
            }
        }
    }
}
