/*
 * Drives the main-menu lobby screen: it joins or reopens a Steam lobby, shows lobby and
 * player-count text, and fetches or restores PlayFab and battlepass stats. It also pings the
 * region servers and picks the fastest one. Static state outlives the component, so the lobby,
 * PlayFab account info and cached battlepass stats carry over when the scene is reloaded. Awake
 * must run before Start: Awake sets Instance and rebinds any lobby that is still alive, and Start
 * creates a lobby only when none exists. Other components report back through public callbacks
 * such as SteamLobbyChanged, OnJoinedRoom and UpdateBattlepassUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Landfall.TABG;
using Landfall.TABG.ProceduralImage;

using Landfall.TABG.UI;
using Landfall.TABG.UI.MainMenu;

using JetBrains.Annotations;
using PlayFab;
using PlayFab.ClientModels;
using Steamworks;
using static Battlepass;
using Landfall.TABG.GameMode;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.Network
{
public class PhotonServerConnector : MonoBehaviour
{
    /// <summary>
    /// Fixed map from Region enum names to addresses; GetRegionIP and the ping code read only
    /// _regionIPDic, not this one.
    /// </summary>
    private static readonly Dictionary<string, string> _regionIPDicBACKUP = new Dictionary<string, string>
    {
        { Region.US_WEST.ToString(), "203.0.113.1" },
        { Region.US_EAST.ToString(), "203.0.113.2" },
        { Region.EU.ToString(), "203.0.113.3" },
        { Region.AS.ToString(), "203.0.113.4" },
        { Region.Test.ToString(), "203.0.113.3" }
    };

    /// <summary>
    /// Region name to address map used for lookups, dropdown indexing and pinging; its enumeration
    /// order is taken as the dropdown order.
    /// </summary>
    private static Dictionary<string, string> _regionIPDic = new Dictionary<string, string>();

    /// <summary>
    /// Returns the address for a region key, or logs an error and returns null when the key is
    /// absent, so callers must handle null.
    /// </summary>
    public static string GetRegionIP(string region)
    {
        if (!_regionIPDic.ContainsKey(region))
        {
            LandLog.LogError("Region: " + region + " Is not setup!");
            return null;
        }
        return _regionIPDic[region];
    }


    private Callback<GetAuthSessionTicketResponse_t> m_TicketResponseCallback;
    /// <summary>
    /// Static ticket state outlives scene reloads; GetTicket returns a ticket only once m_HasTicket
    /// is true.
    /// </summary>
    private static Dictionary<uint, byte[]> m_RequestedSteamTickets = new Dictionary<uint, byte[]>();
    private static KeyValuePair<uint, byte[]> m_SteamTicket = new KeyValuePair<uint, byte[]>();
    private static bool m_HasTicket = false;

    private static bool m_ShowedModWarning = false;

    private Coroutine m_WaitingCoroutine;
    private bool m_Rejoining;

    private Coroutine m_TimeOutHook;
    private Action<string> m_OnConnectAction;

    //button stuff
    [SerializeField] private Button m_ConnectButton;
    [SerializeField] private Button m_ConnectEuropeButton;
    [SerializeField] private Button m_ConnectLocalButton;
    [SerializeField] private Button m_StartButton;
    [SerializeField] private Button m_LeaveGroupButton;
    [SerializeField] private Button m_HostPrivateGameButton;
    [SerializeField] private Button m_JoinPrivateGameButton;
    [SerializeField] private Button m_SearchPrivateGameButton;
    [SerializeField] private Button m_PrivateGameBackButton;

    [SerializeField] private TMP_Dropdown m_RegionDropdown;
    [SerializeField] private TMP_Dropdown m_MatchModeDropdown;
    private bool m_DontRegionCallback;

    [SerializeField] private InputField m_IPAddressField;
    [SerializeField] private TMP_InputField m_PrivateGameCodeInput;

    [SerializeField] private TextMeshProUGUI m_PlayersInLobbyText, m_NumberOfPlayersOnRegionText;

    [SerializeField] private CharacterGearHandler m_LocalPlayerGear;
    [SerializeField] private GameObject m_GameModeSelectorObject;
    [SerializeField] private DripMenu m_dripMenu;
    [SerializeField] private BattlepassPreviewUI m_battlePassPreviewUI;
    [SerializeField] private BattlepassPreviewUI m_EndScreenbattlePassPreviewUI;
    [SerializeField] private ItemPopup m_ItemPopup;

    private Button m_BrawlGameModeButton;
    private Button m_BombGameModeButton;
    private Button m_DeceptionGameModeButton;

    private PlayerVisibility m_VisiblePlayers;

    private bool m_Inited;

    private bool m_WaitingForGame;

    private int m_NumberOfConnectionAttempts;

    public static bool SHOWED_TEST { get; private set; } = false;

    public static bool IsNetworkMatch { get; private set; } = true;

    public static string PlayerGearData { get; private set; }

    public static string PlayFabID { get; private set; }
    public static PlayFab.DataModels.EntityKey EntityKey { get; private set; }

    //matchmaking stuff
    private const int NUMBER_OF_MAX_ATTEMPTS = 10;
    private const int TIMEOUT_AFTER_SECONDS = 10;

    /// <summary>
    /// Static, so entries accumulate across menu visits; AddMapToBlackList does not check for
    /// duplicates.
    /// </summary>
    private static List<string> m_MapBlackList = new List<string>();

    private const string LAST_JOINED_GAME_SERVER_KEY = "LastGameServer";
    private const string LAST_LOGIN_KEY = "LastLoginKey";
    private const string GRAVE_STONE_KEY = "GraveStoneText";

    public static ClientSteamLobby m_SteamLobby { get; private set; }

    /// <summary>
    /// Returns the grave stone text player pref if there is any
    /// </summary>
    public static string GraveStoneText
    {
        get
        {
            return PlayerPrefs.GetString(GRAVE_STONE_KEY, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(GRAVE_STONE_KEY, value);
        }
    }

    /// <summary>
    /// Returns the last server Ip and Port
    /// </summary>
    public static string LastGameServerError
    {
        get
        {
            return PlayerPrefs.GetString(LAST_JOINED_GAME_SERVER_KEY, string.Empty);
        }
        set
        {
            PlayerPrefs.SetString(LAST_JOINED_GAME_SERVER_KEY, value);
        }
    }

    public static ulong LastLoginKey
    {
        get
        {
            // PlayerPrefs has no ulong type, so the key is stored as a decimal string; a missing
            // key reads as "0", giving 0, and Convert.ToUInt64 throws on non-numeric text.
            return Convert.ToUInt64(PlayerPrefs.GetString(LAST_LOGIN_KEY, "0"));
        }
        set
        {
            PlayerPrefs.SetString(LAST_LOGIN_KEY, value.ToString());
        }
    }

    public static bool RetrieveStats = false;
    /// <summary>
    /// Clamping keeps the byte cast from wrapping: 0 members gives 1 and 300 gives 255; with no
    /// lobby the squad size is 1.
    /// </summary>
    public byte GetSquadMembers => m_SteamLobby != null ? (byte)Mathf.Clamp(m_SteamLobby.NumberOfMembers, 1, 255) : (byte)1;
    public bool GetSquadHost
    {
        get
        {
            // Without Steam there is no lobby to defer to, so the local player counts as host.
            if (!SteamManager.Initialized)
            {
                return true;
            }
            return m_SteamLobby == null || m_SteamLobby.IsMaster;
        }
    }

    public ulong GetLoginKey
    {
        get
        {
            // Uses the current lobby's Steam ID as the key, or 0 when there is no lobby.
            return m_SteamLobby != null ? m_SteamLobby.CurrentLobby.m_SteamID : 0;
        }
    }

    public static PhotonServerConnector Instance { get; private set; }

    private void Awake()
    {
        // Instance is set first because static members such as UpdateBattlepassUI go through it.
        Instance = this;
        Application.targetFrameRate = 0;
        IsNetworkMatch = true;

        // Clears static gameplay flags that may still be set from a previous match when the menu
        // loads.
        BossFightHandler.IN_BOSS_FIGHT = false;
        Player.usingInterface = false;

        LandLog.Log("Clearing Key Actions!");
        PlayFabManager.ClearKeyActions();


        // InitReferences must come first because it looks up the game mode buttons under
        // m_GameModeSelectorObject and starts the PlayFab login.
        InitReferences();
        InitListeners();

        // A lobby kept in the static field from an earlier scene is reactivated and pointed at
        // this new connector; the leave button shows only when others are in the group.
        if (m_SteamLobby != null)
        {
            m_SteamLobby.IsActive = true;
            m_SteamLobby.AssignNewServerConnector(this);
            m_LeaveGroupButton.gameObject.SetActive(m_SteamLobby.NumberOfMembers > 1);
        }
    }

    private void Start()
    {
        // Turns a null ID into an empty string so later string checks behave the same either way.
        if (string.IsNullOrEmpty(PlayFabID))
        {
            PlayFabID = string.Empty;
        }

        // No lobby exists on first launch or after GoOffline cleared it, so a fresh one is created
        // here; both branches then ready up and open the lobby.
        if (m_SteamLobby == null)
        {
            m_SteamLobby = new ClientSteamLobby(this);
            m_LeaveGroupButton.gameObject.SetActive(false);
            m_SteamLobby.ReadyUp(true);
            m_SteamLobby.OpenLobby();
        }
        else
        {
            m_SteamLobby.ReadyUp(true);
            m_SteamLobby.OpenLobby();
        }

        ShowGameLobby();

        // RetrieveStats is a one-shot request: it is cleared after use whether or not the client
        // was logged in.
        if (RetrieveStats)
        {
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                PlayFabManager.GetStats();
                // Battlepass stats are requested only after the inventory call completes, using
                // the EntityKey stored by SetPlayfabAccountInfo.
                PlayFabManager.GetPlayerInventory(() =>
                {
                    PlayFabManager.GetBattlepassStats(PhotonServerConnector.EntityKey);
                });
            }

            RetrieveStats = false;
        }
        else
        {
            LoadCachedBattlepassStats();
        }
        m_OnNameSetAction?.Invoke();

        // SHOWED_TEST is static, so the match mode check runs only on the first Start in the
        // process, not on later returns to the menu.
        if (SHOWED_TEST)
        {
            return;
        }
        else
        {
            SHOWED_TEST = true;
            MatchModeUIHandler.Instance.ValidateMatchMode(m_SteamLobby);
        }
    }

    public static void SetNetworkMatch(bool val)
    {
        IsNetworkMatch = val;
    }

    private Action m_OnNameSetAction;
    /// <summary>
    /// Handlers are combined into one multicast delegate and invoked once from Start.
    /// </summary>
    public void AddOnNameSetAction(Action a)
    {
        m_OnNameSetAction += a;
    }

    /// <summary>
    /// Finds the region's position in the dictionary's enumeration order and selects that dropdown
    /// entry; for example, the third key selects index 2. m_DontRegionCallback is set before the
    /// value changes.
    /// </summary>
    public void SetRegion(string region)
    {
        m_DontRegionCallback = true;

        int index = 0;
        foreach (var r in _regionIPDic)
        {
            if (r.Key == region)
            {
                LandLog.Log("Region found:" + index);
                break;
            }
            index++;
        }

        m_RegionDropdown.value = index;


    }

    private int[] m_regionPings;
    private int m_numPingsDone = 0;

    private bool m_refreshing = false;
    /// <summary>
    /// Starts one ping per region in parallel; the m_refreshing guard ignores new calls until
    /// PingRoutine has finished them all.
    /// </summary>
    public void RefreshRegionIP()
    {
        if (m_refreshing)
        {
            return;
        }
        m_refreshing = true;

        //get the length and reset the stuff
        int len = _regionIPDic.Count;
        m_regionPings = new int[len];
        m_numPingsDone = 0;

        //ping every single one
        for (int i = 0; i < len; i++)
        {
            // ToArray snapshots the entries so the i-th pair can be indexed; it is rebuilt on
            // every pass.
            var ip = _regionIPDic.ToArray()[i].Value;
            // Copies i into a local so each callback writes to its own slot instead of sharing the
            // loop variable.
            int index = i;
            StartCoroutine(PingRoutine(ip, time =>
            {
                m_regionPings[index] = time;
            }));
        }

    }

    /// <summary>
    /// Polls the ping once per frame for at most TIMEOUT_AFTER_SECONDS of unscaled time, reports
    /// the result through the callback and, as the last ping finishes, selects the fastest region.
    /// </summary>
    private IEnumerator PingRoutine(string address, Action<int> a)
    {
        //create the ping
        var pingSender = new Ping(address);

        //if the ping takes too long we time out
        float time = Time.unscaledTime;
        while (Time.unscaledTime - time < TIMEOUT_AFTER_SECONDS && !pingSender.isDone)
        {
            yield return null;
        }

        //complete it
        var ping = pingSender.isDone ? pingSender.time : int.MaxValue;
        a(ping);
        pingSender.DestroyPing();

        //finish
        m_numPingsDone++;
        // The shared counter makes whichever ping finishes last do the selection, whatever the
        // completion order.
        if (m_numPingsDone >= m_regionPings.Length)
        {
            //select the best one
            int index = 0;
            int bestTime = int.MaxValue;
            for (int i = 0; i < m_regionPings.Length; i++)
            {
                // Strict less-than keeps the first of equal times: pings of 80, 40, 40 select
                // index 1. If every ping timed out, none is below int.MaxValue and index 0 stays.
                if (m_regionPings[i] < bestTime)
                {
                    index = i;
                    bestTime = m_regionPings[i];
                }
            }


            m_refreshing = false;
            m_RegionDropdown.value = index;

        }

    }




    /// <summary>
    /// Returns the stored Steam ticket as lowercase hex, or an empty string until a ticket has been
    /// stored.
    /// </summary>
    public string GetTicket()
    {
        if (!m_HasTicket)
        {
            return string.Empty;
        }

        return ByteArrayToString(m_SteamTicket.Value);
    }

    private void SteamNotInit()
    {
        Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(ErrorMessages.STEAM_UNINITIALIZED, UnityEngine.Application.Quit);
    }



    private void InitReferences()
    {
        m_VisiblePlayers = FindObjectOfType<PlayerVisibility>();

        m_BrawlGameModeButton = m_GameModeSelectorObject.transform.Find("Grid/" + GameMode.Brawl).GetComponent<Button>();
        m_BombGameModeButton = m_GameModeSelectorObject.transform.Find("Grid/" + GameMode.Bomb).GetComponent<Button>();
        m_DeceptionGameModeButton = m_GameModeSelectorObject.transform.Find("Grid/" + GameMode.Deception).GetComponent<Button>();

        LoginPlayfab();
    }

    private void LoginPlayfab()
    {
        //if we arent logged in yet, then log in with steam
        if (SteamManager.Initialized && string.IsNullOrEmpty(PlayFabID))
        {
            // Logs in only when Steam is available and no PlayFab ID is known yet, which avoids a
            // second login when the scene reloads.
            PlayFabManager.LoginWithSteam();
        }
    }

    /// <summary>
    /// Runs the action after t seconds of real time, unaffected by time scale.
    /// </summary>
    private IEnumerator WaitUntilThen(Action p, float t = 10)
    {
        yield return new WaitForSecondsRealtime(t);
        p();
    }

    /// <summary>
    /// Runs the action once the condition holds or t seconds pass, whichever comes first, so it
    /// also runs after a timeout.
    /// </summary>
    private IEnumerator WaitForThen(Func<bool> func, Action p, float t = 10)
    {
        float timeNow = Time.unscaledTime;
        while (!func() && Time.unscaledTime < timeNow + t)
        {
            yield return null;
        }

        LandLog.Log("Waited for isconnected! Doing stuff");
        p();
    }

    /// <summary>
    /// Copies Id and Type from the client-model EntityKey into the data-model EntityKey type used
    /// for the battlepass calls.
    /// </summary>
    public static void SetPlayfabAccountInfo(string playfabID, PlayFab.ClientModels.EntityKey entityKey)
    {
        PlayFabID = playfabID;
        EntityKey = new PlayFab.DataModels.EntityKey()
        {
            Id = entityKey.Id,
            Type = entityKey.Type
        };
    }

    /// <summary>
    /// Static so it can be called without a menu instance; clearing m_SteamLobby makes the next
    /// Start create a new lobby.
    /// </summary>
    public static void GoOffline()
    {
        if (m_SteamLobby != null)
        {
            m_SteamLobby.GoOffline();
            m_SteamLobby = null;
        }

        IsNetworkMatch = false;
    }

    private void InitListeners()
    {
        m_LeaveGroupButton.onClick.AddListener(LeaveGroup);
    }

    public void UpdatePlayersOnline(int players)
    {
        m_NumberOfPlayersOnRegionText.text = players + " PLAYERS LOOKING FOR GAMES";
    }

    /// <summary>
    /// While Steam is running, the start and quick-match buttons stay disabled until the player is
    /// inside a lobby, whatever state is passed in.
    /// </summary>
    public void MakeStartButtonInteractable(bool state)
    {
        if (SteamManager.Initialized)
        {
            if (m_SteamLobby == null || !m_SteamLobby.IsInsideLobby)
            {
                state = false;
                LandLog.LogError("Start button Interactable BUT STEAM LOBBY IS NULL: " + state);
            }
        }
        m_StartButton.interactable = state;
        MatchmakingHandler.Instance.MakeQuickMatchButtonInteractable(state);
    }

    private void AddMapToBlackList(string mapID)
    {
        m_MapBlackList.Add(mapID);
    }

    private void OnFillUpSquadToggleChanged(bool newValue)
    {
    }

    /// <summary>
    /// Turns the gear indices into a comma list, e.g. [3, 0, 12] gives "3,0,12", and sends it to
    /// the lobby when there is one.
    /// </summary>
    public void OnAddedGear()
    {
        string[] gear = Array.ConvertAll(GetUserGear(), item => item.ToString());
        PlayerGearData = string.Join(",", gear);

        if (m_SteamLobby != null)
        {
            m_SteamLobby.UpdateGear(PlayerGearData);
        }
    }

    public void InviteFriendToGame(CSteamID id)
    {
        m_SteamLobby.InviteFriend(id);
    }

    public void SearchForFriends(Action<List<CSteamID>> a)
    {
        m_SteamLobby.GetFriendsPlayingTABG(a);
    }

    public void SetLeaveLobbyButtonActive(bool active)
    {
        m_LeaveGroupButton.gameObject.SetActive(active);
    }

    private void ShowEnterPrivateCode()
    {
        m_PrivateGameCodeInput.transform.parent.gameObject.SetActive(true);
    }

    private void BackOutFromPrivateGame()
    {
        m_PrivateGameCodeInput.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Flips the ready image on the start button and returns its new visibility.
    /// </summary>
    private bool ToggleReadyImage()
    {
        Image readyImage = m_StartButton.transform.Find("ReadyImage").GetComponent<Image>();

        var wasEnabled = readyImage.enabled;
        readyImage.enabled = !wasEnabled;

        return !wasEnabled;
    }

    private void OpenGameModeSelectorScreen()
    {
        m_GameModeSelectorObject.SetActive(true);
    }

    private void CloseGameModeSelectorScreen()
    {
        m_GameModeSelectorObject.SetActive(false);
    }

    private void LeaveGroup()
    {
        m_SteamLobby.LeaveLobby();
    }

    private void ShowGameLobby()
    {
        if (m_SteamLobby == null)
        {
            return;
        }

        // Creates a lobby when not in one, otherwise refreshes the existing one.
        if (!m_SteamLobby.IsInsideLobby)
        {
            m_SteamLobby.CreateLobby();
        }
        else
        {
            LandLog.Log("Still in lobby: " + m_SteamLobby.CurrentLobby);
            m_SteamLobby.Refresh();
        }
    }

    /// <summary>
    /// Cancels the pending connection timeout, since a room was joined.
    /// </summary>
    public void OnJoinedRoom()
    {
        if (m_TimeOutHook != null) StopCoroutine(m_TimeOutHook);
        m_TimeOutHook = null;
    }

    public void SetGraveStoneText(string text)
    {
    }

    public void SteamLobbyChanged(string textToDisplay)
    {
        m_PlayersInLobbyText.text = textToDisplay;
    }

    public void SteamLobbyGearChanged(List<SteamPlayerWrapper> otherPlayers)
    {
        foreach (var p in otherPlayers)
        {
            LandLog.Log("Player: " + p.PlayerName + " Is changing gear! " + p.GearData);
        }

        // Hands the updated member list to the scene's PlayerVisibility, found in InitReferences.
        m_VisiblePlayers.MembersUpdated(otherPlayers);
    }

    /// <summary>
    /// Writes each byte as two lowercase hex digits: bytes 0x0A and 0xFF become "0aff".
    /// </summary>
    private static string ByteArrayToString(byte[] ba)
    {
        StringBuilder hex = new StringBuilder(ba.Length * 2);
        foreach (byte b in ba)
        {
            hex.AppendFormat("{0:x2}", b);
        }
        return hex.ToString();
    }

    public int[] GetUserGear()
    {
        return m_LocalPlayerGear.GetAllGearIndices();
    }

    private void LoadGameScene()
    {
        LandLog.LogError("Load Game SCENE");
    }

    /// <summary>
    /// Shows the error, un-readies the lobby player and clears the waiting flag so matchmaking can
    /// start again.
    /// </summary>
    private void OnConnectionFailed(ConnectionError error)
    {
        LandLog.Log("Connection fail: " + error);

        string message = GetErrorMesssage(error);
        Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(message, null);

        if (m_SteamLobby != null)
        {
            m_SteamLobby.ReadyUp(false);
        }

        m_WaitingForGame = false;
    }

    private string GetErrorMesssage(ConnectionError e)
    {
        switch (e)
        {
            case ConnectionError.None:
                return "Unknown Error";
            case ConnectionError.Master:
                return "Cannot Connect To Landfall Servers...";
            case ConnectionError.RoomJoin:
                return "Error Joining Server...";
            case ConnectionError.ServerBusy:
                return "Servers Are Too Busy";
            case ConnectionError.CantFindPrivateMatch:
                return "Cant find private match!";
            case ConnectionError.NoCode:
                return "Private Code Is Empty!";
            // Any ConnectionError value not listed above falls back to the text "Error".
            default:
                return "Error";
        }
    }

    [CanBeNull]
    public static BattlepassInstanceStats CACHED_BATTLE_PASS_STATS;

    /// <summary>
    /// Static entry point that works through Instance, so a connector must exist. When cached stats
    /// exist, the end-screen preview also receives their level and xp together with the new stats.
    /// </summary>
    public static void UpdateBattlepassUI(BattlepassInstanceStats pass)
    {
        Instance.m_battlePassPreviewUI.SetProgress(pass);

        if (CACHED_BATTLE_PASS_STATS == null)
        {
            Instance.m_EndScreenbattlePassPreviewUI.SetProgress(pass);
            return;
        }
        Instance.m_EndScreenbattlePassPreviewUI.SetProgress(pass, CACHED_BATTLE_PASS_STATS.level, CACHED_BATTLE_PASS_STATS.xp);
    }

    /// <summary>
    /// Restores both previews from the static cache when entering the menu without a fresh fetch;
    /// does nothing if nothing is cached.
    /// </summary>
    public void LoadCachedBattlepassStats()
    {
        if (CACHED_BATTLE_PASS_STATS == null)
        {
            return;
        }
        Instance.m_battlePassPreviewUI.SetProgress(CACHED_BATTLE_PASS_STATS);
        Instance.m_EndScreenbattlePassPreviewUI.SetProgress(CACHED_BATTLE_PASS_STATS);
    }

    public static BattlepassInstanceStats GetCachedBattlepassStats()
    {
        return CACHED_BATTLE_PASS_STATS;
    }


    /// <summary>
    /// Shows the reward popup after a real-time delay; the label is one above the level passed in,
    /// so level 4 shows "LVL 5".
    /// </summary>
    public void EnqueRewardUI(BattlePassLevel battlepassRewardsLevel, uint level, string header = "BATTLEPASS LEVEL UP", float delay = 4.5f)
    {
        //popup the ui after the other
        StartCoroutine(ShowRewardPopup());

        IEnumerator ShowRewardPopup()
        {
            yield return new WaitForSecondsRealtime(delay);
            // Yielding a plain value in a Unity coroutine waits one more frame before the popup is
            // queued.
            yield return level;

            m_ItemPopup.EnqueItemsRecieved(battlepassRewardsLevel.Items, header, $"LVL {level + 1}");
        }
    }

    public void ValidateSquadMode()
    {
        MatchModeUIHandler.Instance.ValidateMatchMode(m_SteamLobby);
    }

    public void SetSquadModeDropdownActive(bool isMaster)
    {
        MatchModeUIHandler.Instance.SetMatchModeDropdownActive(isMaster);
    }
}
}
