/*
 * Shows one stock's owners, price and total value, and sends buy or sell requests for it. Awake
 * finds the StockMarketHandler in the parent chain and wires the two buttons. Init must be called
 * afterwards to load CurrentSelectedStock from PlayFabStockMarketManager and fetch its data
 * through a cloud script. The same stock ID is later used for transactions. A successful buy or
 * sell moves StockMarketNavigation to page 4.
 */
using Landfall.StockMarket;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Landfall.StockMarket
{
    /// <summary>
    /// Handles the stock market UI,
    /// <para> Needs a stock handler as a parent </para>
    /// </summary>
    public class Stock_Page_UI : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI m_OwnersText;
        [SerializeField] TextMeshProUGUI m_StockPriceText;
        [SerializeField] TextMeshProUGUI m_TotalValueText;
        [SerializeField] TextMeshProUGUI m_StockNameText;

        [SerializeField] Button m_SellButton;
        [SerializeField] Button m_BuyButton;

        [SerializeField] TMP_InputField m_NrOfStocksInput;

        StockMarketHandler m_StockHandler;
        string m_CurrentStock;

        private void Awake()
        {
            InitReferences();
            InitListeners();
        }

        private void InitReferences()
        {
            // GetComponentInParent also checks this object itself. If no StockMarketHandler is
            // found, the field stays null and the currentPrice update in OnStockDataRetrieved
            // fails.
            m_StockHandler = GetComponentInParent<StockMarketHandler>();
        }

        /// <summary>
        /// Inits UI when called
        /// </summary>
        public void Init()
        {
            // The stock ID is copied here, so selecting another stock later does not change what
            // this page buys or sells until Init runs again.
            m_CurrentStock = PlayFabStockMarketManager.CurrentSelectedStock;
            PlayFabStockMarketManager.GetStockInfo(m_CurrentStock, OnStockDataRetrieved, OnPlayfabError);
        }

        private void OnPlayfabError(PlayFabError error)
        {
            LandLog.LogError($"There was an error loading the stock: {error.ErrorMessage}");
        }

        private void OnStockDataRetrieved(ExecuteCloudScriptResult result)
        {
            // Json parse result data
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>((string)result.FunctionResult);

            // The cloud script must return a JSON string in which every value is a string. "isOk"
            // must be a text that bool.Parse accepts, such as "true" or "False".
            dict.TryGetValue("isOk", out string isOk);
            if (bool.Parse(isOk))
            {
                // Retrivies the stock data from CloudScript result
                var stockName = dict["StockName"];
                var owners = dict["Owners"];
                var stockValue = dict["StockValue"];

                // Price and owners must both be integer text. For example, StockValue "25" and
                // Owners "4" show "Total Value\n100".
                var stockV = int.Parse(stockValue);

                LandLog.Log($"Retrieved stock Data: {stockName} : {owners} : {stockValue}");

                m_OwnersText.text = "Owners\n" + owners;
                m_StockPriceText.text = "Stock Price\n" + stockValue;
                m_StockNameText.text = stockName;
                m_TotalValueText.text = "Total Value\n" + (stockV * int.Parse(owners)).ToString();

                // The parsed price is handed to the parent StockMarketHandler.
                m_StockHandler.currentPrice = stockV;
            }
            else
            {
                LandLog.Log($"Error getting stock Data: {dict["errorMessage"]}");
            }
        }


        private void InitListeners()
        {
            m_BuyButton.onClick.AddListener(OnBuyClicked);
            m_SellButton.onClick.AddListener(OnSellClicked);
        }

        private void OnSellClicked()
        {
            LandLog.Log("Sell clicked!");

            // Buy and sell run the same checks. The input must parse as an int and be at least 1,
            // otherwise an error is logged and no request is sent.
            bool parseSuccess = int.TryParse(m_NrOfStocksInput.text, out int parsedAmount);
           
            if (!parseSuccess)
            {
                LandLog.LogError("Error Parsing number of stocks");
                return;
            }

            if(parsedAmount <= 0)
            {
                LandLog.LogError("Cant buy Zero or Negative Amount of stocks");
                return;
            }

            // Sells from the stock ID captured in Init, not from the current value of
            // CurrentSelectedStock.
            PlayFabStockMarketManager.SellStock(m_CurrentStock, parsedAmount, OnSellSuccess, OnTransactionError);
        }

        private void OnBuyClicked()
        {
            LandLog.Log("Buy clicked!");

            bool parseSuccess = int.TryParse(m_NrOfStocksInput.text, out int parsedAmount);

            if(!parseSuccess)
            {
                LandLog.LogError("Error Parsing number of stocks");
                return;
            }

            if (parsedAmount <= 0)
            {
                LandLog.LogError("Cant buy Zero or Negative Amount of stocks");
                return;
            }

            PlayFabStockMarketManager.BuyStock(m_CurrentStock, parsedAmount, OnBuySuccess, OnTransactionError);
        }

        private void OnTransactionError(PlayFabError error)
        {
            // Transaction errors are only logged, and the page stays open.
            LandLog.Log("Transaction stock errror!" + error.ErrorMessage);
        }

        private void OnBuySuccess(ExecuteCloudScriptResult result)
        {
            LandLog.Log("Buy stock success!" + result.FunctionName);
            foreach (var log in result.Logs)
            {
                LandLog.Log("Logs: " + log.Message);
            }

            StockMarketNavigation.Instance.GoToPageWithID(4);
        }

        private void OnSellSuccess(ExecuteCloudScriptResult result)
        {
            LandLog.Log("Sell stock success!" + result.FunctionName);
            foreach (var log in result.Logs)
            {
                LandLog.Log("Logs: " + log.Message);
            }

            StockMarketNavigation.Instance.GoToPageWithID(4);
        }
    }
}
