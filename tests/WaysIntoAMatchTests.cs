using System;
using System.IO;
using System.Linq;
using ENet;
using Landfall.Network;
using Landfall.TABG.UI;
using StandInServers;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The main menu's ways into a match besides an address, as the program builds it, against the stand-in
// servers on loopback: join code, quick match, server browser and the party lobby.
public class WaysIntoAMatchTests : IDisposable
{
    private readonly TextWriter m_Out = Console.Out, m_Error = Console.Error;
    private readonly StringWriter m_Log = new StringWriter();
    private GameServer m_Game;
    private BrowserRegistry m_Registry;
    private CommunityBackend m_Backend;

    public WaysIntoAMatchTests()
    {
        EngineHost.Reset();
        // The party lobby outlives menu reloads in a static; a new run of the program starts without one.
        PhotonServerConnector.GoOffline();
        Library.Initialize();
        Loopback.BackendUrl();
        // Synchronized so writes from any thread go through one lock into the shared StringWriter.
        TextWriter log = TextWriter.Synchronized(m_Log);
        Console.SetOut(log);
        Console.SetError(log);
    }

    public void Dispose()
    {
        Console.SetOut(m_Out);
        Console.SetError(m_Error);
        m_Backend?.Stop();
        m_Registry?.Stop();
        m_Game?.Stop();
        // Environment variables are process-wide, so each one a test sets is cleared for the next.
        foreach (string setting in new[] { "USE_UNITY_MATCHMAKER", "MATCHMAKER_SERVER", "RELAY_JOIN_CODES" })
        {
            Environment.SetEnvironmentVariable(setting, null);
        }
    }

    private void Poll()
    {
        m_Game?.Poll();
        m_Registry?.Poll();
    }

    private bool RunUntil(Func<bool> done, int frames = 600)
    {
        return Loopback.RunUntil(done, Poll, frames);
    }

    private void StartGameServer(ushort port)
    {
        // The server also takes port + 1, which is why tests keep their ports apart.
        m_Game = new GameServer(port, (ushort)(port + 1), TextWriter.Null);
        m_Game.Start();
    }

    private void StartBackend(bool listen = true)
    {
        m_Backend = Loopback.Backend(m_Game, out m_Registry);
        if (listen)
        {
            m_Backend.Start();
        }
    }

    // The game server registers itself with the browser registry, as a dedicated server does.
    private void Register(string name, MatchMode mode, string password)
    {
        ServerBrowserRegisterClient client = new ServerBrowserRegisterClient(8, ServerConnector.APP_VERSION, name, "", mode, "BattleRoyale", password);
        client.AttemptRegister("127.0.0.1", m_Game.Port);
        Assert.True(RunUntil(() =>
        {
            client.Update();
            // Polled until the registry lists the server's port.
            return m_Registry.Entries.Exists(e => e.Port == m_Game.Port);
        }));
    }

    // The main menu, loaded, signed in and with its party lobby made and shown.
    private void OpenMenu()
    {
        Loopback.OpenMenu(Poll, () => Lobby != null && Lobby.IsMaster && Lobby.OtherPlayersInLobby != null && Find<MatchmakingHandler>() != null);
    }

    private static ClientSteamLobby Lobby => PhotonServerConnector.m_SteamLobby;

    private static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    private static T Field<T>(object owner, string name) => (T)SceneBuilder.Get(owner, name);

    /// <summary>
    /// Clicks go straight to the button's handler, without an event system.
    /// </summary>
    private static void Click(Button button) => button.OnPointerClick(new PointerEventData());

    private static Button Play => Field<Button>(Find<MatchmakingHandler>(), "m_MatchMakeButton");

    private static string Label(Button button) => button.GetComponentInChildren<TextMeshProUGUI>().text;

    private static bool InMatch() => PhotonServerHandler.instance != null && PhotonServerHandler.instance.LocalPlayer != null;

    private static byte[] RoomMessage(string room)
    {
        MemoryStream stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            // A leading byte of 1, then the room as BinaryWriter's length-prefixed string.
            writer.Write((byte)1);
            writer.Write(room);
        }
        return stream.ToArray();
    }

    [Fact]
    public void AJoinCodeJoinsThroughTheRelayAndIsPassedToTheLobby()
    {
        // The code maps to 17302, the game server's second port (17301 + 1), and the player
        // arrives flagged Relay.
        Environment.SetEnvironmentVariable("RELAY_JOIN_CODES", "K7Q2X9=127.0.0.1:17302");
        StartGameServer(17301);
        OpenMenu();
        EnetServerConnectorUI ui = Find<EnetServerConnectorUI>();
        TMP_InputField code = Field<TMP_InputField>(ui, "m_JoinCodeInput");

        code.text = "NOPE42";
        Click(Field<Button>(ui, "m_JoinCodeButon"));
        // An unknown code only logs. The 30 extra frames check that the menu stays loaded and
        // nobody joins.
        Assert.True(RunUntil(() => m_Log.ToString().Contains("Join code not found: NOPE42")));
        RunUntil(() => false, 30);
        Assert.Equal(MainMenuScene.Name, SceneManager.GetActiveScene().name);
        Assert.Empty(m_Game.Players);

        SteamMatchmaking.AddTestLobbyMember("Friend");
        code.text = "K7Q2X9";
        Click(Field<Button>(ui, "m_JoinCodeButon"));
        Assert.True(RunUntil(InMatch));
        Assert.Equal("BattleRoyale", SceneManager.GetActiveScene().name);
        GameServer.Player player = Assert.Single(m_Game.Players);
        Assert.True(player.Relay && player.InGame);
        // The owner tells the lobby the room it joined, for the members to follow.
        byte[] room = RoomMessage("K7Q2X9"), entry = new byte[60];
        SteamMatchmaking.GetLobbyChatEntry(Lobby.CurrentLobby, 0, out CSteamID sender, entry, entry.Length, out _);
        Assert.Equal(SteamUser.GetSteamID(), sender);
        // Compared on a prefix, since the 60-byte entry buffer is longer than the message.
        Assert.Equal(room, entry.Take(room.Length));
    }

    [Fact]
    public void QuickMatchJoinsTheServerTheCommunityBackendFindsOrShowsThatNoneFits()
    {
        StartGameServer(17311);
        StartBackend();
        OpenMenu();
        TMP_Dropdown modes = Field<TMP_Dropdown>(MatchModeUIHandler.Instance, "m_MatchModeDropdown");
        modes.value = modes.options.FindIndex(o => o.text == "SOLO");
        Assert.Equal(MatchMode.SOLO, MatchModeUIHandler.Instance.CurrentMatchMode);

        Click(Play);
        // With no server registered the search reports "False" and resets the button and the
        // state.
        Assert.True(RunUntil(() => Menu.Message() == "False"));
        Assert.Equal("PLAY", Label(Play));
        Assert.Equal(JoinState.None, Find<WaitingForMatchmakingUIHandler>().CurrentState);
        // Taken so the next wait cannot match this message again.
        Menu.TakeMessage();

        Register("Quick", MatchMode.SOLO, "");
        Click(Play);
        // The button turns to CANCEL and the state to Searching on the click itself, before any
        // frame runs.
        Assert.Equal("CANCEL", Label(Play));
        Assert.Equal(JoinState.Searching, Find<WaitingForMatchmakingUIHandler>().CurrentState);
        Assert.True(RunUntil(InMatch));
        Assert.True(Assert.Single(m_Game.Players).InGame);
    }

    [Fact]
    public void WithTheUnityMatchmakerQuickMatchJoinsTheAssignedServer()
    {
        Environment.SetEnvironmentVariable("USE_UNITY_MATCHMAKER", "1");
        Environment.SetEnvironmentVariable("MATCHMAKER_SERVER", "127.0.0.1:17321");
        StartGameServer(17321);
        OpenMenu();
        WaitingForMatchmakingUIHandler waiting = Find<WaitingForMatchmakingUIHandler>();
        TextMeshProUGUI status = Field<TextMeshProUGUI>(waiting, "m_TextObject");

        Click(Play);
        Assert.Equal("SEARCHING...", status.text);
        Assert.True(RunUntil(() => status.text == "FOUND MATCH", 3000));
        // The flag is set between the assignment and the join, and cleared once in the match.
        Assert.True(MatchmakingHandler.ConnectedViaMatchmaking);
        Assert.True(RunUntil(InMatch));
        Assert.False(MatchmakingHandler.ConnectedViaMatchmaking);
        Assert.StartsWith("match-", ServerConnector.LastRoom);
        Assert.True(Assert.Single(m_Game.Players).InGame);
    }

    [Fact]
    public void ACancelledQuickMatchJoinsNothingAndAnUnjoinedMatchTimesOutAfterThirtySeconds()
    {
        Environment.SetEnvironmentVariable("USE_UNITY_MATCHMAKER", "1");
        Environment.SetEnvironmentVariable("MATCHMAKER_SERVER", "127.0.0.1:17325");
        StartGameServer(17325);
        OpenMenu();

        // The second click cancels: the owner tells the lobby and reloads the menu, which drops the ticket.
        MatchmakingHandler searching = Find<MatchmakingHandler>();
        Click(Play);
        Click(Play);
        // A new MatchmakingHandler instance shows that the menu was reloaded.
        Assert.True(RunUntil(() => Find<MatchmakingHandler>() != null && Find<MatchmakingHandler>() != searching));
        // Gives a player 100 frames in which to arrive; none may.
        RunUntil(() => m_Game.Players.Count > 0, 100);
        Assert.Empty(m_Game.Players);
        Assert.Equal("PLAY", Label(Play));

        // Nothing answers at the assigned address.
        Environment.SetEnvironmentVariable("MATCHMAKER_SERVER", "127.0.0.1:17329");
        Click(Play);
        Assert.True(RunUntil(() => MatchmakingHandler.ConnectedViaMatchmaking, 3000));
        // There is no error at 29 s. By 31 s the join has timed out, with the assigned address in
        // the message.
        EngineHost.RunFrame(29f);
        Assert.Null(Menu.Message());
        EngineHost.RunFrame(2f);
        Assert.Equal("Join Server Error, 127.0.0.1:17329", Menu.Message());
        Assert.False(MatchmakingHandler.ConnectedViaMatchmaking);
        Assert.Equal("PLAY", Label(Play));
        Assert.Equal(JoinState.None, Find<WaitingForMatchmakingUIHandler>().CurrentState);
    }

    [Fact]
    public void TheServerBrowserListsARegisteredServerAndJoinsItWithItsPassword()
    {
        StartGameServer(17331);
        // The backend exists but does not listen yet, so the first fetch fails.
        StartBackend(listen: false);
        OpenMenu();
        Button open = Find<PhotonServerConnector>().transform.parent.Find("Screens/ServerBrowser").GetComponent<Button>();
        Click(open);
        Assert.True(RunUntil(() => Menu.Message() == "Error, failed to fetch server list"));
        Menu.TakeMessage();
        Click(Find<ServerBrowserUI>().transform.parent.Find("Back").GetComponent<Button>());

        m_Backend.Start();
        Register("Club Nord", MatchMode.SQUAD, "hunter2");
        Click(open);
        Assert.True(RunUntil(() => Find<ServerBrowserServerCell>() != null));
        ServerBrowserServerCell cell = Assert.Single(UnityEngine.Object.FindObjectsOfType<ServerBrowserServerCell>());
        Assert.Equal("Club Nord", Field<TextMeshProUGUI>(cell, "serverName").text);
        // 0 players of the 8 the server registered with.
        Assert.Equal("0/8", Field<TextMeshProUGUI>(cell, "playerCountText").text);
        cell.OnPointerClick(new PointerEventData());
        ServerBrowserSelectedServerUI selected = Find<ServerBrowserSelectedServerUI>();
        Assert.Equal("Club Nord", Field<TextMeshProUGUI>(selected, "m_serverName").text);
        TMP_InputField password = Field<TMP_InputField>(selected, "m_inputField");
        // The password field shows because the server registered with a password.
        Assert.True(password.gameObject.activeSelf);

        password.text = "hunter1";
        Click(Field<Button>(selected, "m_ConnectButton"));
        // A wrong password is refused and nobody joins.
        Assert.True(RunUntil(() => m_Log.ToString().Contains("Show ERROR: WrongPassword")));
        Assert.Empty(m_Game.Players);

        password.text = "hunter2";
        Click(Field<Button>(selected, "m_ConnectButton"));
        Assert.True(RunUntil(InMatch));
        Assert.True(Assert.Single(m_Game.Players).InGame);
    }

    [Fact]
    public void ThePartyLobbyFollowsItsMembersAndTheirRequestsReachTheOwner()
    {
        OpenMenu();
        CSteamID me = SteamUser.GetSteamID();
        // The owner marks itself ready and stamps the lobby with its version.
        Assert.Equal("1", SteamMatchmaking.GetLobbyMemberData(Lobby.CurrentLobby, me, "ReadyKey"));
        Assert.Equal(PhotonLoadBalancingClient.APP_VERSION, SteamMatchmaking.GetLobbyData(Lobby.CurrentLobby, "TabgVersionKey"));
        PhotonServerConnector connector = Find<PhotonServerConnector>();
        Assert.False(Field<Button>(connector, "m_LeaveGroupButton").gameObject.activeSelf);
        TMP_Dropdown modes = Field<TMP_Dropdown>(MatchModeUIHandler.Instance, "m_MatchModeDropdown");
        Assert.Contains(modes.options, o => o.text == "SOLO");

        CSteamID friend = SteamMatchmaking.AddTestLobbyMember("Friend");
        SteamMatchmaking.SetTestLobbyMemberData(friend, "GearKey", "3,2");
        Assert.True(RunUntil(() => Field<Button>(connector, "m_LeaveGroupButton").gameObject.activeSelf));
        // With a member who is not ready, Play stays off until that member's ReadyKey is 1.
        Assert.False(Play.interactable);
        CharacterGearHandler[] characters = Field<CharacterGearHandler[]>(Find<PlayerVisibility>(), "m_Characters");
        Assert.Equal(new[] { true, false, false }, characters.Select(c => c.gameObject.activeSelf));
        // The member's GearKey value 3 is read at index Pants * 2 of the first character's gear
        // indices.
        Assert.Equal(3, characters[0].GetAllGearIndices()[(int)Gear.GearType.Pants * 2]);
        // With two members SOLO is no longer offered, and the mode falls to SQUAD.
        Assert.DoesNotContain(modes.options, o => o.text == "SOLO");
        Assert.Equal(MatchMode.SQUAD, MatchModeUIHandler.Instance.CurrentMatchMode);
        SteamMatchmaking.SetTestLobbyMemberData(friend, "ReadyKey", "1");
        Assert.True(RunUntil(() => Play.interactable));

        // The member asks the owner to start, then to cancel: the owner searches, then reloads the menu.
        MatchmakingHandler before = Find<MatchmakingHandler>();
        SteamMatchmaking.SendTestLobbyChatMsg(friend, new byte[] { 3, 0 });
        SteamMatchmaking.SendTestLobbyChatMsg(friend, new byte[] { 5, 0 });
        Assert.True(RunUntil(() => Find<MatchmakingHandler>() != null && Find<MatchmakingHandler>() != before));
        byte[] entry = new byte[2];
        // Entries 0 and 1 are the member's two messages. The owner's own replies follow at 2 and
        // 3, led by bytes 4 and 6.
        Assert.Equal(new byte[] { 4, 6 }, new[] { 2, 3 }.Select(i =>
        {
            SteamMatchmaking.GetLobbyChatEntry(Lobby.CurrentLobby, i, out CSteamID sender, entry, 2, out _);
            Assert.Equal(me, sender);
            return entry[0];
        }));

        // The reload destroyed the old connector, so it is looked up again.
        connector = Find<PhotonServerConnector>();
        Assert.True(RunUntil(() => Field<Button>(connector, "m_LeaveGroupButton").gameObject.activeSelf));
        Click(Field<Button>(connector, "m_LeaveGroupButton"));
        Assert.True(RunUntil(() => !Field<Button>(connector, "m_LeaveGroupButton").gameObject.activeSelf));
        // Leaving drops the owner back to a lobby of one, as master, with SOLO offered again.
        Assert.Equal(1, Lobby.NumberOfMembers);
        Assert.True(Lobby.IsMaster);
        Assert.Contains(Field<TMP_Dropdown>(MatchModeUIHandler.Instance, "m_MatchModeDropdown").options, o => o.text == "SOLO");
    }

    [Fact]
    public void AMemberForceJoinsTheRoomOfItsOwnerAndALobbyOfAnotherVersionIsLeft()
    {
        StartGameServer(17341);
        OpenMenu();

        // A lobby of a different version is left at once, and the version error is shown.
        SteamMatchmaking.AddTestLobbyJoinRequest("Stranger", "TabgVersionKey", "an older version");
        Assert.True(RunUntil(() => Menu.Message() == ErrorMessages.INVALID_VERSION_STEAM));
        Assert.Equal(0, SteamMatchmaking.GetNumLobbyMembers(Lobby.CurrentLobby));
        Menu.TakeMessage();

        CSteamID owner = SteamMatchmaking.AddTestLobbyJoinRequest("Host", "TabgVersionKey", PhotonLoadBalancingClient.APP_VERSION);
        // Joining another's lobby makes this client a member, not master.
        Assert.True(RunUntil(() => Lobby.NumberOfMembers == 2 && SteamMatchmaking.GetLobbyOwner(Lobby.CurrentLobby) == owner));
        Assert.False(Lobby.IsMaster);
        SteamMatchmaking.SendTestLobbyChatMsg(owner, RoomMessage("127.0.0.1:17341"));
        Assert.True(RunUntil(InMatch));
        GameServer.Player player = Assert.Single(m_Game.Players);
        Assert.True(player.InGame);
        // The server sees the lobby's Steam ID as the login key.
        Assert.Equal(Lobby.CurrentLobby.m_SteamID, player.LoginKey);
    }
}
