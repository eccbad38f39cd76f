using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
    /// <summary>
    /// The store screen: one page per store state, and purchases whose outcome goes to the message
    /// box. While open it redraws whenever PlayFab delivers a shop or the inventory: the coins, the
    /// featured tiles, a button per thrift item and per coin pack, and when each shop turns over.
    /// </summary>
    public class PlayfabStoreUIHandler : MonoBehaviour
    {
        public enum StoreState
        {
            Featured,
            ThriftShop,
            MoneyCoins
        }

        /// <summary>
        /// Any of these PlayFab keys arriving redraws the whole screen.
        /// </summary>
        private static readonly string[] RedrawKeys = { PlayfabKeys.PLAYER_INVENTORY_GOT_KEY, PlayfabKeys.FEATUREDSHOP_GOTTEN_KEY, PlayfabKeys.THRIFTSHOP_GOTTEN_KEY };

        public static PlayfabStoreUIHandler Instance { get; private set; }

        // Indexed by StoreState.
        [SerializeField] private GameObject[] m_StatePages;
        [SerializeField] private FeaturedItem[] m_FeaturedItems;
        // Inactive templates: each item gets a copy under the template's parent.
        [SerializeField] private Button m_ThriftItemTemplate;
        [SerializeField] private Button m_MoneyCoinPackTemplate;
        [SerializeField] private TextMeshProUGUI m_MoneyCoinsText;
        [SerializeField] private TextMeshProUGUI m_ThriftShopTimeText;
        [SerializeField] private TextMeshProUGUI m_FeaturedShopTimeText;

        private readonly List<GameObject> m_Cells = new List<GameObject>();

        private void Awake()
        {
            // The latest instance to wake becomes Instance.
            Instance = this;
        }

        private void OnEnable()
        {
            // Listens only while enabled, and redraws at once so data that arrived while disabled
            // is shown.
            foreach (string key in RedrawKeys)
            {
                PlayFabManager.AddKeyAction(key, Redraw);
            }
            Redraw();
        }

        private void OnDisable()
        {
            foreach (string key in RedrawKeys)
            {
                PlayFabManager.RemoveKeyAction(key, Redraw);
            }
        }

        /// <summary>
        /// A page's index in m_StatePages must match its StoreState value. Every other page is
        /// hidden.
        /// </summary>
        public void GoToStoreState(StoreState state)
        {
            for (int i = 0; i < m_StatePages.Length; i++)
            {
                m_StatePages[i].SetActive(i == (int)state);
            }
        }

        public void TryPurchaseItem(string itemID)
        {
            PlayFabManager.PurchaseItem(itemID, ShowOutcome);
        }

        public void TryBuyBattlePass()
        {
            PlayFabManager.TryBuyBattlePass(ShowOutcome);
        }

        /// <summary>
        /// The success flag is not used: the message is queued either way.
        /// </summary>
        private static void ShowOutcome(bool success, string message)
        {
            GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(message);
        }

        private void Redraw()
        {
            m_MoneyCoinsText.text = PlayFabManager.GetPlayerMoneyCoins() + " MC";
            m_ThriftShopTimeText.text = "NEW ITEMS " + PlayFabManager.GetTitleDataKey(PlayfabKeys.THRIFT_SHOP_NEXT_TIME_STAMP_KEY);
            m_FeaturedShopTimeText.text = "NEW ITEMS " + PlayFabManager.GetTitleDataKey(PlayfabKeys.WEEKLY_SHOP_NEXT_TIME_STAMP_KEY);

            List<CatalogItem> featured = PlayFabManager.GetWeeklyShopItems();
            // Tiles beyond the number of featured items are hidden. Items beyond the number of
            // tiles are not shown.
            for (int i = 0; i < m_FeaturedItems.Length; i++)
            {
                if (i < featured.Count)
                {
                    m_FeaturedItems[i].Setup(featured[i], i);
                }
                else
                {
                    m_FeaturedItems[i].gameObject.SetActive(false);
                }
            }

            // The old buttons go first so a redraw does not add a second set. Destroy takes effect
            // at the end of the frame.
            foreach (GameObject cell in m_Cells)
            {
                Destroy(cell);
            }
            m_Cells.Clear();
            AddCells(m_ThriftItemTemplate, PlayFabManager.GetThriftShopItems());
            AddCells(m_MoneyCoinPackTemplate, PlayFabManager.GetMoneyCoinPacks());
        }

        // Each button shows the item's name and price, or OWNED, and buys the item on click.
        private void AddCells(Button template, List<CatalogItem> items)
        {
            foreach (CatalogItem item in items)
            {
                Button cell = Instantiate(template, template.transform.parent);
                cell.name = item.ItemId;
                cell.gameObject.SetActive(true);
                // Prices of {"MC": 100} read "100 MC". Several currencies are joined with " / ".
                string price = PlayFabManager.ValidateOwnerShipItem(item.ItemId) ? "OWNED" : string.Join(" / ", item.VirtualCurrencyPrices.Select(p => p.Value + " " + p.Key));
                // Passing true finds the label even when it is inactive.
                cell.GetComponentInChildren<TextMeshProUGUI>(true).text = item.DisplayName + "  " + price;
                // The id is read now, when the button is built, not when it is clicked.
                string itemID = item.ItemId;
                cell.onClick.AddListener(() => TryPurchaseItem(itemID));
                m_Cells.Add(cell.gameObject);
            }
        }
    }
}
