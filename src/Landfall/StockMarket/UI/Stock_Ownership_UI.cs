/*
 * Rebuilds the grid of owned-stock cells each time the object is enabled. It uses
 * PlayFabStockMarketManager.StocksInPossession as it stands at that moment, so later changes
 * appear only on the next enable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.StockMarket.UI
{
    /// <summary>
    /// Handles the UI layer of the stocks owned pages
    /// </summary>
    public class Stock_Ownership_UI : MonoBehaviour
    {
        [SerializeField] GameObject m_StockCell;
        [SerializeField] GameObject m_EmptyStockCell;

        [SerializeField] Transform m_Grid;

        private void OnEnable()
        {
            Populate();
        }

        private void Clear()
        {
            // Children are walked from the last index down, so every index stays valid while the
            // loop runs. Destroy takes effect at the end of the frame.
            for (int i = m_Grid.childCount - 1; i >= 0; i--)
            {
                Destroy(m_Grid.GetChild(i).gameObject);
            }
        }

        private void Populate()
        {
            Clear();

            List<InternalStockDataWrapper> stocksInPossession = PlayFabStockMarketManager.StocksInPossession;
            for (int i = 0,m = stocksInPossession.Count; i < m; i++)
            {
                var go = Instantiate<GameObject>(m_StockCell, m_Grid);
                go.GetComponent<Stock_Owned_Cell_UI>().Init(stocksInPossession[i].StockID);
                go.SetActive(true);
            }

            // One empty cell is always added after all stock cells, so it is the last child even
            // when no stocks are owned.
            var emptyCell = Instantiate<GameObject>(m_EmptyStockCell, m_Grid);
            emptyCell.SetActive(true);
        }
    }
}
