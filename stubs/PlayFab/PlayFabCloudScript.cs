// Stand-in for the PlayFab title's cloud-script functions that the game runs through ExecuteCloudScript,
// computed from the in-process title state (PlayFabTitle).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using static PlayFab.PlayFabTitle;

namespace PlayFab
{
    internal static class PlayFabCloudScript
    {
        const string MoneyCoins = "MC";
        const string PlayerTypeKey = "PlayerType";
        const string OwnedStocksKey = "OwnedStocks";
        const string StockStatistic = "StockValue";
        const string IpoPriceKey = "StockIPOPrice";

        static readonly Dictionary<string, Func<Player, JsonElement, List<LogStatement>, object>> s_Functions = new Dictionary<string, Func<Player, JsonElement, List<LogStatement>, object>>
        {
            { "handlePlayerTypeRewards", HandlePlayerTypeRewards },
            { "onBattlepassPurchase", GrantBattlePassPremiumItems },
            { "makeIPOStockMarket", MakeIpo },
            { "buyStock", (player, arg, logs) => Trade(player, arg, logs, 1) },
            { "sellStock", (player, arg, logs) => Trade(player, arg, logs, -1) },
            { "getStockData", GetStockData }
        };

        internal static ExecuteCloudScriptResult Execute(Player player, ExecuteCloudScriptRequest request)
        {
            if (request.FunctionName == null || !s_Functions.TryGetValue(request.FunctionName, out var function))
                throw new PlayFabFault(PlayFabErrorCode.CloudScriptNotFound, "No cloud script function " + request.FunctionName);
            var logs = new List<LogStatement>();
            object result = function(player, JsonSerializer.SerializeToElement(request.FunctionParameter), logs);
            return new ExecuteCloudScriptResult { FunctionName = request.FunctionName, FunctionResult = result, Logs = logs };
        }

        static string Arg(JsonElement arg, string name)
        {
            return arg.ValueKind == JsonValueKind.Object && arg.TryGetProperty(name, out var value) ? value.ToString() : null;
        }

        static void Log(List<LogStatement> logs, string message)
        {
            logs.Add(new LogStatement { Message = message });
        }

        // The stock functions answer a JSON object of strings.
        static string Answer(params (string key, object value)[] pairs)
        {
            return JsonSerializer.Serialize(pairs.ToDictionary(p => p.key, p => Convert.ToString(p.value, CultureInfo.InvariantCulture)));
        }

        // Grants the rewards of the player's type (read-only data) that the player does not own yet; returns how many.
        static object HandlePlayerTypeRewards(Player player, JsonElement arg, List<LogStatement> logs)
        {
            string type = player.ReadOnlyData.GetValueOrDefault(PlayerTypeKey)?.Value ?? "";
            Log(logs, $"Steam user {Arg(arg, "steamID")} has player type {type}");
            int granted = 0;
            foreach (var itemId in Data.PlayerTypeRewards.GetValueOrDefault(type) ?? new List<string>())
            {
                if (player.Inventory.Exists(i => i.ItemId == itemId))
                    continue;
                Grant(player, itemId);
                Log(logs, "Granted " + itemId);
                granted++;
            }
            return granted;
        }

        // For an owner of the premium pass, grants the premium items of one reached level not granted yet and
        // answers 1; answers 0 when none is left. Levels come from the "<pass>_ITEMS" title data, the reached level
        // from the player's battle pass stats entity object.
        static object GrantBattlePassPremiumItems(Player player, JsonElement arg, List<LogStatement> logs)
        {
            string pass = Arg(arg, "passName");
            if (!player.Inventory.Exists(i => i.ItemId == pass))
            {
                Log(logs, "No premium pass " + pass);
                return 0;
            }

            string[] levels = Data.TitleData[pass + "_ITEMS"].Split('|');
            int reached = player.Objects.Values.Select(json => PassLevel(JsonDocument.Parse(json).RootElement, pass)).FirstOrDefault(l => l != null) ?? 0;
            for (int i = 0; i <= reached && i < levels.Length; i++)
            {
                if (levels[i].Length == 0 || levels[i][0] == 'F' || !player.Granted.Add(pass + "/" + i))
                    continue;
                foreach (var itemId in levels[i].Substring(1).Split('&'))
                    Grant(player, itemId);
                Log(logs, $"Granted premium level {i} of {pass}: {levels[i].Substring(1)}");
                return 1;
            }
            return 0;
        }

        static int? PassLevel(JsonElement e, string pass)
        {
            if (e.ValueKind == JsonValueKind.Object && e.TryGetProperty("passName", out var name) && name.ToString() == pass
                && e.TryGetProperty("level", out var level) && level.ValueKind == JsonValueKind.Number)
                return level.GetInt32();
            var children = e.ValueKind == JsonValueKind.Object ? e.EnumerateObject().Select(p => p.Value)
                : e.ValueKind == JsonValueKind.Array ? e.EnumerateArray() : Enumerable.Empty<JsonElement>();
            return children.Select(c => PassLevel(c, pass)).FirstOrDefault(l => l != null);
        }

        // A stock is a player listed by an IPO: its price is the player's StockValue statistic, its id the PlayFab id.
        static Player Stock(string stockId)
        {
            return Data.Players.Find(p => p.PlayFabId == stockId && p.Statistics.ContainsKey(StockStatistic));
        }

        static Dictionary<string, string> OwnedStocks(Player player)
        {
            return player.Data.TryGetValue(OwnedStocksKey, out var record)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(record.Value)
                : new Dictionary<string, string>();
        }

        static object MakeIpo(Player player, JsonElement arg, List<LogStatement> logs)
        {
            if (!player.Statistics.ContainsKey(StockStatistic))
            {
                player.Statistics[StockStatistic] = int.Parse(Data.TitleData[IpoPriceKey]);
                Log(logs, $"Listed {player.PlayFabId} at {player.Statistics[StockStatistic]}");
            }
            return Answer(("isOk", true), ("StockID", player.PlayFabId), ("StockValue", player.Statistics[StockStatistic]));
        }

        // direction 1 buys with money coins, -1 sells for them; owned stocks are kept in the player's data.
        static object Trade(Player player, JsonElement arg, List<LogStatement> logs, int direction)
        {
            string stockId = Arg(arg, "stockID");
            int count = int.Parse(Arg(arg, "nrOfStocks") ?? "0");
            var stock = Stock(stockId);
            if (stock == null)
                return Answer(("isOk", false), ("errorMessage", "No stock " + stockId));

            var owned = OwnedStocks(player);
            int have = int.Parse(owned.GetValueOrDefault(stockId, "0"));
            int price = stock.Statistics[StockStatistic] * count;
            int coins = player.VirtualCurrency.GetValueOrDefault(MoneyCoins);
            if (direction > 0 && coins < price)
                return Answer(("isOk", false), ("errorMessage", $"{price} {MoneyCoins} needed, {coins} owned"));
            if (direction < 0 && have < count)
                return Answer(("isOk", false), ("errorMessage", $"Only {have} owned"));

            coins -= direction * price;
            have += direction * count;
            player.VirtualCurrency[MoneyCoins] = coins;
            owned[stockId] = have.ToString();
            if (have == 0)
                owned.Remove(stockId);
            SetUserData(player.Data, new Dictionary<string, string> { { OwnedStocksKey, JsonSerializer.Serialize(owned) } }, UserDataPermission.Private);
            Log(logs, $"{(direction > 0 ? "Bought" : "Sold")} {count} of {stockId} for {price} {MoneyCoins}");
            return Answer(("isOk", true), ("StockID", stockId), ("Owned", have), ("MoneyCoins", coins));
        }

        static object GetStockData(Player player, JsonElement arg, List<LogStatement> logs)
        {
            string stockId = Arg(arg, "stockID");
            var stock = Stock(stockId);
            if (stock == null)
                return Answer(("isOk", false), ("errorMessage", "No stock " + stockId));
            int owners = Data.Players.Sum(p => int.Parse(OwnedStocks(p).GetValueOrDefault(stockId, "0")));
            return Answer(("isOk", true), ("StockName", stock.SteamName), ("Owners", owners), ("StockValue", stock.Statistics[StockStatistic]));
        }
    }
}
