// Stand-in for the PlayFab title service behind the SDK: catalog, stores, title data and starting inventory from
// playfab-data.json beside the assembly; players, orders and events in memory. Its public members are test hooks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using PlayFab.ClientModels;

namespace PlayFab
{
    internal class PlayFabFault : Exception
    {
        public readonly PlayFabErrorCode Code;

        public PlayFabFault(PlayFabErrorCode code, string message) : base(message)
        {
            Code = code;
        }
    }

    public static class PlayFabTitle
    {
        internal class TitleFile
        {
            public string TitleId;
            public string CatalogVersion;
            public List<CatalogItem> Catalog;
            public Dictionary<string, List<string>> Stores;
            public Dictionary<string, string> TitleData;
            public Dictionary<string, int> VirtualCurrency;
            public List<string> Inventory;
            public Dictionary<string, string> ReadOnlyData;
            public Dictionary<string, List<string>> PlayerTypeRewards;
            public List<Player> Players;
        }

        internal class Player
        {
            public string PlayFabId;
            public string EntityId;
            public string SteamName;
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
            public Dictionary<string, string> Objects = new Dictionary<string, string>();
            public HashSet<string> Granted = new HashSet<string>();
        }

        class Order
        {
            public ulong Number;
            public List<CatalogItem> Items;
            public bool Paid;
        }

        const string RealMoney = "RM";
        static Dictionary<string, Order> s_Orders;
        static ulong s_OrderCount;
        internal static TitleFile Data;
        internal static Player Current;

        public static List<(string playFabId, string eventName, Dictionary<string, object> body)> PlayerEvents { get; private set; }

        static PlayFabTitle()
        {
            Reset();
        }

        internal static string TitleId => Data.TitleId;

        /// <summary>Reloads the data file and forgets every account, login, order and event.</summary>
        public static void Reset()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(PlayFabTitle).Assembly.Location), "PlayFab", "playfab-data.json");
            Data = JsonSerializer.Deserialize<TitleFile>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
            s_Orders = new Dictionary<string, Order>();
            Current = null;
            PlayerEvents = new List<(string, string, Dictionary<string, object>)>();
            if (PlayFabSettings.staticSettings != null)
                PlayFabSettings.staticSettings.TitleId = Data.TitleId;
        }

        /// <summary>What the game server writes: an entity object of the logged-in player, as JSON.</summary>
        public static void SetEntityObject(string objectName, string json)
        {
            Current.Objects[objectName] = json;
        }

        // Answers on the frame loop of the caller (the context current at the call), or at once without one.
        internal static void Call<T>(string api, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<T> work, bool needsLogin = true)
        {
            var context = SynchronizationContext.Current;
            void Answer()
            {
                T result = default;
                PlayFabError error = null;
                try
                {
                    if (needsLogin && Current == null)
                        throw new PlayFabFault(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    result = work();
                }
                catch (Exception e)
                {
                    error = new PlayFabError { ApiEndpoint = api, Error = (e as PlayFabFault)?.Code ?? PlayFabErrorCode.InternalServerError, ErrorMessage = e.Message };
                }

                if (error != null)
                    errorCallback?.Invoke(error);
                else
                    resultCallback?.Invoke(result);
            }

            // Without a context the callback runs before Call returns, whereas the real SDK always
            // answers later, once its web request completes.
            if (context != null)
                context.Post(_ => Answer(), null);
            else
                Answer();
        }

        // Steam names the ticket's user; the user's Steam id gives the PlayFab id and the entity id.
        internal static LoginResult LoginWithSteam(LoginWithSteamRequest request)
        {
            ulong steamId = Steamworks.SteamUser.AuthenticateUserTicket(request.SteamTicket ?? "");
            if (steamId == 0)
                throw new PlayFabFault(PlayFabErrorCode.InvalidSteamTicket, "Steam does not know the ticket");

            // Ids are derived from the Steam id, so the same Steam user always maps to the same
            // account; the real service assigns its own ids.
            byte[] hash = SHA256.HashData(BitConverter.GetBytes(steamId));
            string id = Convert.ToHexString(hash, 0, 8);
            var player = Data.Players.Find(p => p.PlayFabId == id);
            bool created = player == null;
            if (created)
            {
                if (request.CreateAccount != true)
                    throw new PlayFabFault(PlayFabErrorCode.AccountNotFound, "User not found");
                player = new Player { PlayFabId = id, EntityId = Convert.ToHexString(hash, 8, 8) };
                player.VirtualCurrency = new Dictionary<string, int>(Data.VirtualCurrency);
                SetUserData(player.ReadOnlyData, Data.ReadOnlyData, UserDataPermission.Private);
                Data.Players.Add(player);
                foreach (var itemId in Data.Inventory)
                    Grant(player, itemId);
            }

            player.SteamName = Steamworks.SteamFriends.GetFriendPersonaName(new Steamworks.CSteamID(steamId));
            Current = player;
            // The token carries only the entity key here, while the real service also returns the
            // token string and its expiry.
            return new LoginResult
            {
                PlayFabId = id,
                NewlyCreated = created,
                EntityToken = new EntityTokenResponse { Entity = new EntityKey { Id = player.EntityId, Type = "title_player_account" } }
            };
        }

        internal static List<CatalogItem> Catalog(string version)
        {
            if (version != null && version != Data.CatalogVersion)
                throw new PlayFabFault(PlayFabErrorCode.CatalogNotFound, "No catalog version " + version);
            return Data.Catalog;
        }

        internal static CatalogItem Item(string itemId)
        {
            return Data.Catalog.Find(i => i.ItemId == itemId) ?? throw new PlayFabFault(PlayFabErrorCode.ItemNotFound, "No catalog item " + itemId);
        }

        internal static List<StoreItem> Store(string version, string storeId)
        {
            Catalog(version);
            if (storeId == null || !Data.Stores.TryGetValue(storeId, out var itemIds))
                throw new PlayFabFault(PlayFabErrorCode.StoreNotFound, "No store " + storeId);
            return itemIds.Select(id => new StoreItem { ItemId = id }).ToList();
        }

        internal static Dictionary<string, TValue> Pick<TValue>(Dictionary<string, TValue> source, List<string> keys, Func<TValue, bool> visible)
        {
            return source.Where(p => (keys == null || keys.Contains(p.Key)) && visible(p.Value)).ToDictionary(p => p.Key, p => p.Value);
        }

        // Another player's data shows only its public records.
        internal static GetUserDataResult GetUserData(GetUserDataRequest request, Func<Player, Dictionary<string, UserDataRecord>> records)
        {
            var player = request.PlayFabId == null ? Current : Data.Players.Find(p => p.PlayFabId == request.PlayFabId)
                ?? throw new PlayFabFault(PlayFabErrorCode.AccountNotFound, "No account " + request.PlayFabId);
            return new GetUserDataResult { Data = Pick(records(player), request.Keys, r => player == Current || r.Permission == UserDataPermission.Public) };
        }

        // A null value removes the key.
        internal static void SetUserData(Dictionary<string, UserDataRecord> records, Dictionary<string, string> data, UserDataPermission permission)
        {
            foreach (var pair in data)
            {
                if (pair.Value == null)
                    records.Remove(pair.Key);
                else
                    records[pair.Key] = new UserDataRecord { Value = pair.Value, Permission = permission };
            }
        }

        // Players with the statistic, highest first; withPlayer also ranks the logged-in player at 0 if it has none.
        internal static List<PlayerLeaderboardEntry> Leaderboard(string statistic, PlayerProfileViewConstraints constraints, bool withPlayer, Func<Player, bool> among)
        {
            return Data.Players.Where(p => among(p) && (p.Statistics.ContainsKey(statistic ?? "") || withPlayer && p == Current))
                .OrderByDescending(p => p.Statistics.GetValueOrDefault(statistic ?? ""))
                .Select((p, i) => new PlayerLeaderboardEntry
                {
                    PlayFabId = p.PlayFabId,
                    Position = i,
                    StatValue = p.Statistics.GetValueOrDefault(statistic ?? ""),
                    Profile = new PlayerProfileModel
                    {
                        LinkedAccounts = constraints?.ShowLinkedAccounts == true
                            ? new List<LinkedPlatformAccountModel> { new LinkedPlatformAccountModel { Platform = LoginIdentityProvider.Steam, Username = p.SteamName } }
                            : null
                    }
                }).ToList();
        }

        // Real money is paid through Steam, virtual currency through the title itself.
        static string Provider(string currency)
        {
            return currency == RealMoney ? "Steam" : "Title" + Data.TitleId;
        }

        static Order FindOrder(string orderId)
        {
            return orderId != null && s_Orders.TryGetValue(orderId, out var order) ? order
                : throw new PlayFabFault(PlayFabErrorCode.PurchaseDoesNotExist, "No open order " + orderId);
        }

        internal static StartPurchaseResult StartPurchase(StartPurchaseRequest request)
        {
            Catalog(request.CatalogVersion);
            var items = request.Items.SelectMany(r => Enumerable.Repeat(Item(r.ItemId), (int)Math.Max(1u, r.Quantity))).ToList();
            if (items.Count == 0)
                throw new PlayFabFault(PlayFabErrorCode.InvalidParams, "The cart is empty");
            var currencies = items.Select(i => i.VirtualCurrencyPrices.Keys.AsEnumerable()).Aggregate((a, b) => a.Intersect(b));

            var order = new Order { Number = ++s_OrderCount, Items = items };
            s_Orders[order.Number.ToString("X16")] = order;
            return new StartPurchaseResult
            {
                OrderId = order.Number.ToString("X16"),
                Contents = items.Select(i => new CartItem { DisplayName = i.DisplayName }).ToList(),
                PaymentOptions = currencies.Select(c => new PaymentOption { Currency = c, ProviderName = Provider(c) }).ToList()
            };
        }

        // Virtual currency is taken from the balance at once; a real-money order goes to Steam (InitTxn), whose
        // overlay asks the user, and is paid only if the user authorizes it.
        internal static PayForPurchaseResult PayForPurchase(PayForPurchaseRequest request)
        {
            var order = FindOrder(request.OrderId);
            if (order.Paid)
                throw new PlayFabFault(PlayFabErrorCode.InvalidParams, "Order " + request.OrderId + " is paid already");
            string currency = request.Currency ?? "";
            if (request.ProviderName != Provider(currency) || !order.Items.TrueForAll(i => i.VirtualCurrencyPrices.ContainsKey(currency)))
                throw new PlayFabFault(PlayFabErrorCode.InvalidPaymentProvider, $"{request.ProviderName} cannot pay this order in {currency}");

            if (currency != RealMoney)
            {
                long price = order.Items.Sum(i => (long)i.VirtualCurrencyPrices[currency]);
                int balance = Current.VirtualCurrency.GetValueOrDefault(currency);
                if (balance < price)
                    throw new PlayFabFault(PlayFabErrorCode.InsufficientFunds, $"Insufficient funds: {balance} {currency} for a price of {price}");
                Current.VirtualCurrency[currency] = balance - (int)price;
                order.Paid = true;
            }
            else
            {
                order.Paid = Steamworks.SteamUser.InitTxn(order.Number);
            }

            return new PayForPurchaseResult
            {
                OrderId = request.OrderId,
                Status = order.Paid ? TransactionStatus.Succeeded : TransactionStatus.Init,
                PurchaseCurrency = currency
            };
        }

        internal static ConfirmPurchaseResult ConfirmPurchase(ConfirmPurchaseRequest request)
        {
            var order = FindOrder(request.OrderId);
            if (!order.Paid)
                throw new PlayFabFault(PlayFabErrorCode.PaymentNotCompleted, "Order " + request.OrderId + " is not paid");
            s_Orders.Remove(request.OrderId);
            return new ConfirmPurchaseResult { Items = order.Items.SelectMany(i => Grant(Current, i.ItemId)).ToList(), PurchaseDate = DateTime.UtcNow };
        }

        // Adds the item, its bundled currencies and its bundled items to the player's inventory.
        internal static List<ItemInstance> Grant(Player player, string itemId)
        {
            var item = Item(itemId);
            var granted = new List<ItemInstance> { new ItemInstance { ItemId = item.ItemId, ItemClass = item.ItemClass, DisplayName = item.DisplayName } };
            player.Inventory.Add(granted[0]);
            foreach (var pair in item.Bundle?.BundledVirtualCurrencies ?? new Dictionary<string, uint>())
                player.VirtualCurrency[pair.Key] = player.VirtualCurrency.GetValueOrDefault(pair.Key) + (int)pair.Value;
            foreach (var bundled in item.Bundle?.BundledItems ?? new List<string>())
                granted.AddRange(Grant(player, bundled));
            return granted;
        }

        internal static DataModels.GetObjectsResponse GetObjects(DataModels.EntityKey entity)
        {
            var player = Data.Players.Find(p => p.EntityId != null && p.EntityId == entity?.Id)
                ?? throw new PlayFabFault(PlayFabErrorCode.EntityNotFound, "No entity " + entity?.Id);
            return new DataModels.GetObjectsResponse
            {
                Objects = player.Objects.ToDictionary(o => o.Key, o => new DataModels.ObjectResult { DataObject = JsonDocument.Parse(o.Value).RootElement.Clone() })
            };
        }
    }
}
