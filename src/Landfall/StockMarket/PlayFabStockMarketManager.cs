/*
 * Wraps the stock market's PlayFab cloud scripts and leaderboard, and keeps the player's owned
 * stocks and the selected stock in static state that the stock UI reads. One call chain runs from
 * MakeIPO to OnIpoSuccess, then GetStocks, then OnGetStocks, which buys one share of the first
 * leaderboard entry. Init must run once so that changes to the owned-stock title data key rebuild
 * the owned list through OnStockOwnedChanged. Buy, sell and info calls pass the caller's callbacks
 * straight through to PlayFabManager.RunCloudScript.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Landfall.StockMarket
{
    /// <summary>
    /// Handles the stock market calls to Playfab
    /// </summary>
    public static class PlayFabStockMarketManager
    {
        /// <summary>
        /// Calls a cloudscript which generate an IPO
        /// </summary>
        public static void MakeIPO()
        {
            PlayFabManager.RunCloudScript(MAKE_IPO_FUNCTION, "SampleUser", s => { OnIpoSuccess(s); }, OnIPOError);
        }

        public static void GetStocks()
        {
            // Stocks are read as the entries of the leaderboard for the StockValue statistic, so
            // each entry's PlayFabId serves as a stock ID and StatValue as its value.
            PlayFabManager.GetLeaderboard(STOCK_LEADERBOARD_STAT_NAME, 
                s => 
                {
                    OnGetStocks(s);
                }, 
                OnStockFail);   
        }

        #region Owned Stocks
        /// <summary>
        /// The one shared list of owned stocks. StocksInPossession returns this same list object,
        /// and Stock_Ownership_UI builds one cell per entry from it.
        /// </summary>
        private static List<InternalStockDataWrapper> _stocksInPossession = new List<InternalStockDataWrapper>();

        public static List<InternalStockDataWrapper> StocksInPossession => _stocksInPossession;

        /// <summary>
        /// Set by SelectCurrentStock when an owned-stock cell is clicked, and read by
        /// Stock_Page_UI.Init to decide which stock to load.
        /// </summary>
        public static string CurrentSelectedStock { get; private set; }

        /// <summary>
        /// Adds a new stock to currently owned stock - (Should be done after stock purchased)
        /// </summary>
        /// <param name="stockName"></param>
        /// <param name="stockID"></param>
        /// <param name="nrOfStocksOwned"></param>
        public static void AddOwnedStock(string stockName,string stockID, int nrOfStocksOwned)
        {
            LandLog.Log($"Adding new owned stock! {stockName} ID: {stockID} Nr: {nrOfStocksOwned}");
            // No duplicate check is made, so adding an ID that is already present gives two
            // entries.
            _stocksInPossession.Add(new InternalStockDataWrapper(stockName, stockID, nrOfStocksOwned));
        }

        public static void RemoveOwnedStock(string stockID)
        {
            // Find returns the first entry whose StockID matches, so only that one entry is
            // removed even if the ID appears more than once.
            _stocksInPossession.Remove(_stocksInPossession.Find(s => s.StockID == stockID));
        }
        
        /// <summary>
        /// Get the stock info of a stock owned by the player
        /// </summary>
        public static void GetStockInfo(string stockID, Action<ExecuteCloudScriptResult> OnDone, Action<PlayFabError> OnError)
        {
            LandLog.Log($"Getting stock info for: {stockID} ...");
            // The anonymous object is the cloud script's parameter, with a single member named
            // stockID. BuyStock and SellStock send stockID and nrOfStocks the same way.
            PlayFabManager.RunCloudScript(GET_STOCK_DATA_FUNCTION, new { stockID }, OnDone, OnError);
        }
        #endregion

        #region Stock Market transactions

        public static void BuyStock(string stockID, int nrOfStocks, Action<ExecuteCloudScriptResult> OnStockBuyAction, Action<PlayFabError> OnStockBuyError)
        {
            LandLog.Log($"Requesting to buy: {nrOfStocks} : {stockID} Stocks!");

            PlayFabManager.RunCloudScript(STOCK_BUY_FUNCTION, new { stockID, nrOfStocks }, OnStockBuyAction, OnStockBuyError);
        }

        public static void SellStock(string stockID, int nrOfStocks, Action<ExecuteCloudScriptResult> OnStockSellAction, Action<PlayFabError> OnStockSellError)
        {
            LandLog.Log($"Requesting to sell: {nrOfStocks} : {stockID} Stocks!");

            PlayFabManager.RunCloudScript(STOCK_SELL_FUNCTION, new { stockID, nrOfStocks }, OnStockSellAction, OnStockSellError);
        }

        #endregion

        #region Stock handling

        /// <summary>
        /// Choose which stock we are currently on
        /// </summary>
        /// <param name="stockName"></param>
        public static void SelectCurrentStock(string stockName)
        {
            CurrentSelectedStock = stockName;
        }

        #endregion

        #region string References

        private const string MAKE_IPO_FUNCTION = "makeIPOStockMarket";
        private const string STOCK_LEADERBOARD_STAT_NAME = "StockValue";
        private const string STOCK_BUY_FUNCTION = "buyStock";
        private const string STOCK_SELL_FUNCTION = "sellStock";
        private const string GET_STOCK_DATA_FUNCTION = "getStockData";

        #endregion

        #region Playfab Callbacks

        
        private static void OnStockFail(PlayFabError error)
        {
            LandLog.LogError($"Get Stocks failed: {error.ErrorMessage}");
        }

        private static void OnGetStocks(GetLeaderboardResult result)
        {
            LandLog.Log($"Got Stocks: {result.Leaderboard.Count}");
            foreach (var entry in result.Leaderboard)
            {
                LandLog.Log($"Stock: {entry.PlayFabId} Value: {entry.StatValue}");
            }

            // An empty leaderboard logs the count and buys nothing. Otherwise one share of entry 0
            // is bought, using its PlayFabId as the stock ID.
            if (result.Leaderboard.Count > 0)
                BuyStock(result.Leaderboard[0].PlayFabId, 1, OnStockBuySucess, OnStockBuyError);

        }

        private static void OnStockBuyError(PlayFabError error)
        {
            LandLog.LogError($"Error buying stock: {error.ErrorMessage}");
        }

        private static void OnStockBuySucess(ExecuteCloudScriptResult result)
        {
            LandLog.Log($"Buying Stock: {result.FunctionResult}");
            foreach (var log in result.Logs)
            {
                LandLog.Log($"Stock Logs: {log.Message}");
            }
        }

        private static void OnIPOError(PlayFabError error)
        {
            LandLog.LogError($"Error making ipo: {error.ErrorMessage}");
        }

        private static void OnIpoSuccess(ExecuteCloudScriptResult result)
        {
            LandLog.Log($"Successfully made IPO: {result.FunctionName} Result: {result.FunctionResult}");
            foreach (var log in result.Logs)
            {
                LandLog.Log($"IPO Logs: {log.Message}");
            }

            GetStocks();
        }

        private static void OnStockOwnedChanged()
        {
            // The stored value must be a JSON object that maps stock IDs to counts written as
            // strings. For example, {"a1":"3"} becomes one entry with name "Stock", ID "a1" and
            // count 3. A count that is not an integer makes int.Parse throw.
            var data = PlayFabManager.GetPlayerTitleData(PlayfabKeys.OWNED_STOCK_KEY);
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(data);

            // The list is cleared before the rebuild, so it mirrors the stored data instead of
            // adding to what was already there.
            _stocksInPossession.Clear();
            foreach (var owned in dict)
            {
                AddOwnedStock("Stock", owned.Key, int.Parse(owned.Value));
            }
        }

        #endregion

        #region Callback Wiring
        /// <summary>
        /// Guards against registering OnStockOwnedChanged more than once when Init is called
        /// repeatedly, for example from WakeUpPlayFab.Awake.
        /// </summary>
        private static bool m_Inited = false;

        public static void Init()
        {
            if (m_Inited)
                return;

            m_Inited = true;
            AddListeners();
        }
        private static void AddListeners()
        {
            PlayFabManager.AddKeyAction(PlayfabKeys.OWNED_STOCK_KEY, OnStockOwnedChanged);
        }
        #endregion
    }
}
