/*
 * Drives the quick-match button and the search for a server. A click on the button only asks the
 * Steam lobby to start or cancel. StartSearch checks Unity authentication and clears the last
 * address. It then switches the button to cancel, builds a request from the mode settings and
 * squad size, and sends it to the Unity matchmaker or to the community backend. A reply that
 * carries an IP connects directly; any other reply is treated as a relay code. Errors show a
 * message, hide the waiting panel, send an analytics event and reset the button. Static properties
 * record whether, when and to which address the last matchmade connection was made.
 */
using Unity.Services.Matchmaker.Models;
using Unity.Services.QoS.V2.Models;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Landfall.Network;
using System.Net;
using Unity.Services.Core;
using Unity.Services.Authentication;
using Landfall.TABG;
public class MatchmakingHandler : MonoBehaviour
{
    /// <summary>
    /// Only the first instance keeps its place in Awake; later ones remove their own component, so
    /// Instance refers to the first.
    /// </summary>
    private static MatchmakingHandler _instance;
    public static MatchmakingHandler Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Static, so every instance shares it; it is set in Start from MatchModeUIHandler.Instance.
    /// </summary>
    static MatchModeUIHandler m_MatchModeHandler;

    /// <summary>
    /// Set by OnStartSearch and cleared by OnCancelSearch; it decides whether a click asks to start
    /// or to cancel.
    /// </summary>
    bool m_Searching = false;


    [SerializeField] private bool m_UseUnityMatchmaker = false;
    [SerializeField] private bool m_UseDevQueue = false;

    [SerializeField] private Button m_MatchMakeButton;
    private WaitingForMatchmakingUIHandler m_MatchmakingUIHandler = null;
    private UnityMatchmakerTicketer m_UnityMatchmaker;
    public static float TimeAtConnect { get; set; } = 0;
    public static bool ConnectedViaMatchmaking { get; set; } = false;

    public static string LastConnectedIP { get; set; } = null;
    public static string LastConnectedPort { get; set; } = null;



    #region UnityCallbackFunctions

    private void Awake()
    {
        if (_instance != null)
        {
            Destroy(this);
            return;
        }

        _instance = this;
        // Static values outlive scene loads, so they are reset here when an instance takes the
        // singleton slot.
        ConnectedViaMatchmaking = false;
        TimeAtConnect = 0;

        InitListeners();
    }

    private void Start()
    {
        // Done in Start so that objects that set themselves up in their own Awake are ready.
        InitReferences();
    }

    #endregion

    private void InitListeners()
    {
        m_MatchMakeButton.onClick.AddListener(OnMatchMakeClicked);
        // Looked up once. It stays null if the scene has no WaitingForMatchmakingUIHandler, a case
        // UpdateMatchmakingState checks for.
        m_MatchmakingUIHandler = FindObjectOfType<WaitingForMatchmakingUIHandler>();
    }

    private void InitReferences()
    {
        m_MatchModeHandler = MatchModeUIHandler.Instance;

        if (m_UseUnityMatchmaker)
        {
            // Expected on the same game object, and only looked up when the Unity matchmaker is
            // enabled.
            m_UnityMatchmaker = GetComponent<UnityMatchmakerTicketer>();
        }
    }

    private void OnMatchMakeClicked()
    {
        // This does not start a search by itself: the search runs in StartSearch, which this
        // method does not call.
        if (m_Searching)
        {
            PhotonServerConnector.m_SteamLobby.RequestCancelMatchmaking();
        }
        else
        {
            PhotonServerConnector.m_SteamLobby.RequestStartGame();
        }
    }


    private void OnStartSearch()
    {
        m_MatchMakeButton.GetComponentInChildren<TextMeshProUGUI>().text = "CANCEL";

        m_Searching = true;

        UpdateMatchmakingState(JoinState.Searching);
    }

    private void OnCancelSearch()
    {
        m_MatchMakeButton.GetComponentInChildren<TextMeshProUGUI>().text = "PLAY";

        m_Searching = false;
    }


    public void StartSearch()
    {
        // Each failure queues a message whose callback quits the application, and no search
        // starts.
        if (!AuthenticationService.Instance.IsAuthorized)
        {
            GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage("Unity Authorization Error", () => { Application.Quit(); });
            return;
        }
        else if (!AuthenticationService.Instance.IsSignedIn)
        {
            GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage("Unity SignIn Error", () => { Application.Quit(); });
            return;
        }
        else if (AuthenticationService.Instance.IsExpired)
        {
            GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage("Unity Token Expired", () => { Application.Quit(); });
            return;
        }

        // Cleared first. Only the Unity matchmaker response fills them in again, so after a
        // backend match ServerJoinError reports an empty address.
        LastConnectedIP = string.Empty;
        LastConnectedPort = string.Empty;

        OnStartSearch();


        MatchmakingSettings settings = m_MatchModeHandler.GetMatchmakingSettings();

        var matchMakeRequest = new MatchMakeBackendModel();
        matchMakeRequest.Version = ServerConnector.APP_VERSION;
        matchMakeRequest.GameMode = settings.GameMode.ToString();
        matchMakeRequest.SquadMode = settings.MatchMode.ToString();
        // The dev queue overrides the squad mode from the settings and keeps the game mode.
        if (m_UseDevQueue)
        {
            matchMakeRequest.SquadMode = "Dev";
        }
        matchMakeRequest.SquadSize = PhotonServerConnector.Instance.GetSquadMembers;

        LandLog.Log("Sending Matchmake request: " + matchMakeRequest.Version + " : " + matchMakeRequest.GameMode + " : " + matchMakeRequest.SquadMode + " : " + matchMakeRequest.SquadSize);

        if (m_UseUnityMatchmaker)
        {
            m_UnityMatchmaker.OnFindMatch(matchMakeRequest, OnUnityMatchMakingResponse, OnUnityMatchMakingError);
        }
        else
        {
            CommunityBackendAPI.MatchMake(matchMakeRequest, OnMatchMakingResponse, OnMatchMakingError);
        }

        // Runs for both back ends once the request has been handed off.
        PhotonServerConnector.m_SteamLobby.SendSearchStatus();
    }

    private void OnUnityMatchMakingResponse(MultiplayAssignment assignment)
    {
        LandLog.Log("Unity Matchmaker response: " + assignment.Status.ToString());

        // Statuses other than Found are logged and nothing else, so the search stays shown.
        if (assignment.Status == MultiplayAssignment.StatusOptions.Found)
        {
            UpdateMatchmakingState(JoinState.Joined);

            string ip = assignment.Ip;
            var port = assignment.Port;

            ConnectedViaMatchmaking = true;
            TimeAtConnect = Time.unscaledTime;

            LastConnectedIP = ip;
            LastConnectedPort = port.ToString();

            // The port is cast to ushort, and the match id is passed along; the IP and backend
            // paths pass an empty string instead.
            ServerConnector.Instance.ConnectToServerIP(ip, (ushort)port, assignment.MatchId);
        }
    }

    private void OnUnityMatchMakingError(string error)
    {
        LandLog.Log("Unity Matchmaker Error Response: " + error);
        OnCancelSearch();
        ConnectedViaMatchmaking = false;
        TimeAtConnect = 0;
        m_MatchmakingUIHandler.Hide();
        GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(error);

        PlayFabManager.SendMatchmakingInternalErrorEvent(error, UnityServices.ExternalUserId, ServerConnector.PlayerName);
    }


    private void OnMatchMakingResponse(string resp)
    {
        LandLog.Log("Matchmaking response: " + resp);

        // A reply "a:b" whose a parses as an IP connects directly on port b. Any other reply,
        // including "a:b" with a non-IP a, goes whole to the relay as a join code. ushort.Parse
        // throws if b is not a number below 65536.
        string[] split = resp.Split(":");
        if (split.Length == 2)
        {
            string ip = split[0];
            ushort port = ushort.Parse(split[1]);

            if (IPAddress.TryParse(ip, out IPAddress addr))
            {
                ServerConnector.Instance.ConnectToServerIP(addr.ToString(), port, "");
            }
            else
            {
                ServerConnector.Instance.ConnectToRelayServer(resp);
            }
        }
        else
        {
            ServerConnector.Instance.ConnectToRelayServer(resp);
        }
    }

    public void UpdateMatchmakingState(JoinState state)
    {
        if (m_MatchmakingUIHandler != null)
        {
            m_MatchmakingUIHandler.UpdateText(state);
        }
    }


    private void OnMatchMakingError(string err)
    {
        LandLog.Log("Matchmaking response ERROR: " + err);

        GlobalCanvasSingleton.Instance.UIMessageBox.QueueMessage(err);
        m_MatchmakingUIHandler.Hide();
        PlayFabManager.SendMatchmakingErrorEvent(err, ServerConnector.LastRoom, AuthenticationService.Instance.PlayerId, ServerConnector.PlayerName);
        OnCancelSearch();
    }

    public void ServerJoinError()
    {
        m_UnityMatchmaker.StopSearching();
        // Reuses the backend error path, so the message box, hiding the panel, the analytics event
        // and the button reset all happen, with the address recorded for this search in the text.
        OnMatchMakingError("Join Server Error, " + LastConnectedIP + ":" + LastConnectedPort);
    }

    public void MakeQuickMatchButtonInteractable(bool state)
    {
        m_MatchMakeButton.interactable = state;
        LandLog.Log("Making Quickmatch button Interactable: " + state);
    }

    /// <summary>
    /// Updates the button and the panel without sending any request.
    /// </summary>
    public void ShowSearching()
    {
        OnStartSearch();
    }

    public void CancelSearch()
    {
        // Cancelling is requested only while the waiting panel shows Searching.
        if (m_MatchmakingUIHandler.CurrentState == JoinState.Searching)
        {
            PhotonServerConnector.m_SteamLobby.RequestCancelMatchmaking();
        }
    }
}
