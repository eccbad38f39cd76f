// Stand-in for the PlayFab SDK's PlayFab namespace (client, data and authentication APIs, settings, errors), served in process by PlayFabTitle.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        InternalServerError,
        InvalidParams,
        NotAuthenticated,
        InvalidSteamTicket,
        AccountNotFound,
        EntityNotFound,
        CatalogNotFound,
        StoreNotFound,
        ItemNotFound,
        InsufficientFunds,
        PurchaseDoesNotExist,
        InvalidPaymentProvider,
        PaymentNotCompleted,
        CloudScriptNotFound
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + Error + ": " + ErrorMessage;
        }
    }

    public class PlayFabSharedSettings
    {
        public string TitleId;
    }

    public static class PlayFabSettings
    {
        public static PlayFabSharedSettings staticSettings = new PlayFabSharedSettings { TitleId = PlayFabTitle.TitleId };
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn()
        {
            return PlayFabTitle.Current != null;
        }

        public static void LoginWithSteam(LoginWithSteamRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/LoginWithSteam", resultCallback, errorCallback, () => PlayFabTitle.LoginWithSteam(request), false);
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetCatalogItems", resultCallback, errorCallback, () => new GetCatalogItemsResult { Catalog = PlayFabTitle.Catalog(request.CatalogVersion).ToList() });
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetStoreItems", resultCallback, errorCallback, () => new GetStoreItemsResult { Store = PlayFabTitle.Store(request.CatalogVersion, request.StoreId) });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetTitleData", resultCallback, errorCallback, () => new GetTitleDataResult { Data = PlayFabTitle.Pick(PlayFabTitle.Data.TitleData, request.Keys, _ => true) });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetUserData", resultCallback, errorCallback, () => PlayFabTitle.GetUserData(request, p => p.Data));
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetUserReadOnlyData", resultCallback, errorCallback, () => PlayFabTitle.GetUserData(request, p => p.ReadOnlyData));
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/UpdateUserData", resultCallback, errorCallback, () =>
            {
                PlayFabTitle.SetUserData(PlayFabTitle.Current.Data, request.Data, request.Permission ?? UserDataPermission.Private);
                return new UpdateUserDataResult();
            });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetUserInventory", resultCallback, errorCallback, () => new GetUserInventoryResult
            {
                Inventory = PlayFabTitle.Current.Inventory.ToList(),
                VirtualCurrency = new Dictionary<string, int>(PlayFabTitle.Current.VirtualCurrency)
            });
        }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetPlayerStatistics", resultCallback, errorCallback, () => new GetPlayerStatisticsResult
            {
                Statistics = PlayFabTitle.Current.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList()
            });
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetLeaderboard", resultCallback, errorCallback, () => new GetLeaderboardResult
            {
                Leaderboard = PlayFabTitle.Leaderboard(request.StatisticName, request.ProfileConstraints, false, p => true).Take(request.MaxResultsCount ?? 10).ToList()
            });
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetLeaderboardAroundPlayer", resultCallback, errorCallback, () =>
            {
                var board = PlayFabTitle.Leaderboard(request.StatisticName, request.ProfileConstraints, true, p => true);
                int count = request.MaxResultsCount ?? 10;
                int mine = board.FindIndex(e => e.PlayFabId == PlayFabTitle.Current.PlayFabId);
                int start = Math.Max(0, Math.Min(mine - count / 2, board.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = board.Skip(start).Take(count).ToList() };
            });
        }

        // The Steam stand-in has no friends, so the friend board holds the player alone.
        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/GetFriendLeaderboard", resultCallback, errorCallback, () => new GetLeaderboardResult
            {
                Leaderboard = PlayFabTitle.Leaderboard(request.StatisticName, request.ProfileConstraints, false, p => p == PlayFabTitle.Current).Take(request.MaxResultsCount ?? 10).ToList()
            });
        }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/WritePlayerEvent", resultCallback, errorCallback, () =>
            {
                PlayFabTitle.PlayerEvents.Add((PlayFabTitle.Current.PlayFabId, request.EventName, request.Body));
                return new WriteEventResponse { EventId = PlayFabTitle.PlayerEvents.Count.ToString("X16") };
            });
        }

        public static void StartPurchase(StartPurchaseRequest request, Action<StartPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/StartPurchase", resultCallback, errorCallback, () => PlayFabTitle.StartPurchase(request));
        }

        public static void PayForPurchase(PayForPurchaseRequest request, Action<PayForPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/PayForPurchase", resultCallback, errorCallback, () => PlayFabTitle.PayForPurchase(request));
        }

        public static void ConfirmPurchase(ConfirmPurchaseRequest request, Action<ConfirmPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/ConfirmPurchase", resultCallback, errorCallback, () => PlayFabTitle.ConfirmPurchase(request));
        }

        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Client/ExecuteCloudScript", resultCallback, errorCallback, () => PlayFabCloudScript.Execute(PlayFabTitle.Current, request));
        }
    }

    public static class PlayFabAuthenticationAPI
    {
        public static void GetEntityToken(AuthenticationModels.GetEntityTokenRequest request, Action<AuthenticationModels.GetEntityTokenResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Authentication/GetEntityToken", resultCallback, errorCallback, () => new AuthenticationModels.GetEntityTokenResponse());
        }
    }

    public static class PlayFabDataAPI
    {
        public static void GetObjects(DataModels.GetObjectsRequest request, Action<DataModels.GetObjectsResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabTitle.Call("/Object/GetObjects", resultCallback, errorCallback, () => PlayFabTitle.GetObjects(request.Entity));
        }
    }
}
