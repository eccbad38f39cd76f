namespace Landfall.StockMarket
{
    /// <summary>
    /// One stock the player owns and how many shares of it.
    /// </summary>
    public class InternalStockDataWrapper
    {
        public string StockName { get; }
        public string StockID { get; }
        public int NrOfStocksOwned { get; }

        public InternalStockDataWrapper(string stockName, string stockID, int nrOfStocksOwned)
        {
            StockName = stockName;
            StockID = stockID;
            NrOfStocksOwned = nrOfStocksOwned;
        }
    }
}
