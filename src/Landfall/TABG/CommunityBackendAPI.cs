/*
 * Calls the community backend's HTTP endpoints and turns their replies into callbacks. Each method
 * serialises its request model with JsonUtility, POSTs it to RegionURL plus an endpoint name, and
 * maps both transport errors and error replies onto the caller's error callback. The Serializable
 * classes below are the request and response shapes.
 */
using Landfall.API;
using UnityEngine;

namespace Landfall.TABG
{
    public static class CommunityBackendAPI 
    {
        /// <summary>
        /// Read once, when the class is first used. The COMMUNITY_BACKEND_URL environment variable
        /// takes precedence over the built-in default. Requests go to this base plus "/" and the
        /// endpoint name, for example "{RegionURL}/Matchmake".
        /// </summary>
        private static string RegionURL = System.Environment.GetEnvironmentVariable("COMMUNITY_BACKEND_URL") ?? "https://community-backend.example";

        private static string GetServersURL => "GetServerList";
        private static string GetServerInfoURL => "GetServerInfo";
        private static string MatchMakeURL => "Matchmake";


        public static void MatchMake(MatchMakeBackendModel request, System.Action<string> OnSuccess, System.Action<string> OnError)
        {
            LandfallAPISend.HTTPJsonPostCall(
                $"{RegionURL}/{MatchMakeURL}",
                JsonUtility.ToJson(request),
                (string s) =>
                {
                    LandLog.Log("Request MatchMake Got!" + s);
                    // The backend answers a failed matchmake with the body "False", which is
                    // compared exactly. That body goes to OnError as is, and any other body counts
                    // as success.
                    if(bool.FalseString.Equals(s))
                    {
                        OnError?.Invoke(s);
                        return;
                    }

                    OnSuccess?.Invoke(s);
                },
                (string s) =>
                {
                    LandLog.LogError("Failed to MatchMake: " + s);
                    // Transport failures are logged with Unity's error text, but callers receive
                    // only "UnknownError". RequestServerInfo follows the same rule.
                    OnError?.Invoke("UnknownError");
                });
        }


        public static void GetServerList(BackendGetServerLIstVersionRequest request, System.Action<ServerListResult> OnSuccess, System.Action error)
        {
            LandfallAPISend.HTTPJsonPostCall(
                $"{RegionURL}/{GetServersURL}",
                JsonUtility.ToJson(request),
                (string s) =>
                {
                    LandLog.Log("Request Serverlist Got!" + s);
                    // The body must be a JSON object with a "servers" array. Its elements are
                    // filled into CommunityServerInfo through JsonUtility field matching.
                    var result = JsonUtility.FromJson<ServerListResult>(s);
                    OnSuccess?.Invoke(result);
                },
                (string s) =>
                {
                    LandLog.LogError("Failed to Get game server list: " + s);
                    // This error callback takes no argument, so the failure reason is only logged.
                    error?.Invoke();
                });
        }

        public static void RequestServerInfo(GetServerInfoRequest request, System.Action<string> OnSuccess, System.Action<string> OnError)
        {
            LandfallAPISend.HTTPJsonPostCall(
                $"{RegionURL}/{GetServerInfoURL}",
                JsonUtility.ToJson(request),
                (string s) =>
                {
                    LandLog.Log("Request ServerInfo Got!" + s);
                    var res = JsonUtility.FromJson<BackendGetServerInfoResponse>(s);
                    // An errorCode that is missing, empty or whitespace means success, and only
                    // the join code is passed on. Otherwise the backend's error code goes to
                    // OnError.
                    if(string.IsNullOrWhiteSpace(res.errorCode))
                    {
                        OnSuccess?.Invoke(res.joinCode);
                    }
                    else
                    {
                        OnError?.Invoke(res.errorCode);
                    }
                },
                (string s) =>
                {
                    LandLog.LogError("Failed to Get game server info: " + s);
                    OnError?.Invoke("UnknownError");
                });
        }
    }

    /// <summary>
    /// JsonUtility uses public field names as JSON keys, so renaming a field here or in the classes
    /// below changes what the backend sends or receives.
    /// </summary>
    [System.Serializable]
    public class MatchMakeBackendModel
    {
        public string SquadMode;
        public string GameMode;
        public int SquadSize;
        
        public string Version;
    }

    [System.Serializable]
    public class ServerListResult
    {
        public Landfall.Network.CommunityServerInfo[] servers;
    }

    [System.Serializable]
    public class BackendGetServerLIstVersionRequest
    {
        public string Version;
    }

	[System.Serializable]
	public class GetServerInfoRequest
	{
		public string id;
		public string password;
	}

	[System.Serializable]
	public class BackendGetServerInfoResponse
	{
		public string joinCode;
		public string errorCode;
	}
}
