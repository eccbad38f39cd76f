// Stand-in for the PlayFab SDK's PlayFab.ClientModels (requests and results of the client API).
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum LoginIdentityProvider { Unknown, Steam }

    public enum UserDataPermission { Private, Public }

    public enum TransactionStatus { CreateCart, Init, Approved, Succeeded }

    public class EntityKey
    {
        public string Id;
        public string Type;
    }

    public class EntityTokenResponse
    {
        public EntityKey Entity;
    }

    public class LoginWithSteamRequest : PlayFabRequestCommon
    {
        public string SteamTicket;
        public bool? CreateAccount;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public EntityTokenResponse EntityToken;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class StoreItem
    {
        public string ItemId;
    }

    public class GetStoreItemsRequest : PlayFabRequestCommon
    {
        public string CatalogVersion;
        public string StoreId;
    }

    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public List<StoreItem> Store;
    }

    public class GetTitleDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    public class UserDataRecord
    {
        public string Value;
        public UserDataPermission? Permission;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
        public string PlayFabId;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon
    {
    }

    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
    }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon
    {
    }

    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
        public List<StatisticValue> Statistics;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowLinkedAccounts;
    }

    public class LinkedPlatformAccountModel
    {
        public LoginIdentityProvider? Platform;
        public string Username;
    }

    public class PlayerProfileModel
    {
        public List<LinkedPlatformAccountModel> LinkedAccounts;
    }

    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public int Position;
        public int StatValue;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetFriendLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class ItemPurchaseRequest
    {
        public string ItemId;
        public uint Quantity;
        public string Annotation;
    }

    public class StartPurchaseRequest : PlayFabRequestCommon
    {
        public List<ItemPurchaseRequest> Items;
        public string CatalogVersion;
    }

    public class CartItem
    {
        public string DisplayName;
    }

    public class PaymentOption
    {
        public string Currency;
        public string ProviderName;
    }

    public class StartPurchaseResult : PlayFabResultCommon
    {
        public string OrderId;
        public List<CartItem> Contents;
        public List<PaymentOption> PaymentOptions;
    }

    public class PayForPurchaseRequest : PlayFabRequestCommon
    {
        public string OrderId;
        public string ProviderName;
        public string Currency;
    }

    public class PayForPurchaseResult : PlayFabResultCommon
    {
        public string OrderId;
        public TransactionStatus? Status;
        public string PurchaseCurrency;
        public string PurchaseConfirmationPageURL;
    }

    public class ConfirmPurchaseRequest : PlayFabRequestCommon
    {
        public string OrderId;
    }

    public class ConfirmPurchaseResult : PlayFabResultCommon
    {
        public List<ItemInstance> Items;
        public DateTime PurchaseDate;
    }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
    }

    public class LogStatement
    {
        public string Message;
    }

    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public object FunctionResult;
        public List<LogStatement> Logs;
    }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public string EventName;
        public Dictionary<string, object> Body;
    }

    public class WriteEventResponse : PlayFabResultCommon
    {
        public string EventId;
    }
}
