using UnityEngine;

namespace Landfall.StockMarket
{
    /// <summary>
    /// Parent of the stock pages; holds the price of the stock last shown.
    /// </summary>
    public class StockMarketHandler : MonoBehaviour
    {
        public int currentPrice;
    }
}
