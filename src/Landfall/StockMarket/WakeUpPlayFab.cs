using Landfall.StockMarket;
using UnityEngine;

namespace Landfall.StockMarket
{
    /// <summary>
    /// Initialises the stock market manager and logs in to Playfab through Steam
    /// </summary>
    public class WakeUpPlayFab : MonoBehaviour
    {
        private void Awake()
        {
            // Runs in Awake, before the login in Start, so the owned-stock listener is registered
            // first.
            PlayFabStockMarketManager.Init();
        }

        void Start()
        {
            // Login is skipped entirely when Steam is not initialised.
            if(SteamManager.Initialized)
                PlayFabManager.LoginWithSteam();
        }
    }
}
