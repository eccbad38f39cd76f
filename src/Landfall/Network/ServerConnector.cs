/*
 * Connects the game client to a match server and turns the server's replies into client state.
 * ServerConnector is a persistent singleton owning one ClientNetworkerBase: OnMainMenu creates an
 * ENet one, and ConnectToRelayServer swaps in a Unity Transport one. When the ENet connection
 * opens, EnetClientNetworker.Update calls SendInitRequest, which serializes identity, gear and
 * tokens into a RoomInit message. The reply reaches HandlePlayerRoomInit through OnEvent, which
 * stores the assigned indices and loads the game scene. Most later messages are routed by OnEvent
 * to the assigned PhotonServerHandler, and failures lead back to the main menu with a queued
 * error.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ENet;
using Landfall.Network;
using System;
using UnityEngine.SceneManagement;
using Steamworks;
using Epic.OnlineServices.Auth;
using Sirenix.Serialization;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Qos;

namespace Landfall.Network
{
    public class ServerConnector : MonoBehaviour
    {
        public static readonly string APP_VERSION = "693fa81cb14a5bc46bf18456d161a7c6";
        /// <summary>
        /// PlayerPrefs key under which LastRoom is saved, so the last match ID outlives the session
        /// and is appended to menu error messages.
        /// </summary>
        private const string LAST_JOINED_ROOM_KEY = "LastRoom";

        /// <summary>
        /// Created by OnMainMenu as an EnetClientNetworker and replaced by ConnectToRelayServer
        /// with a UnityTransportClientNetworker. Update, sends and index lookups all go through
        /// whichever one is current.
        /// </summary>
        private ClientNetworkerBase m_clientNetworker;
        /// <summary>
        /// Static, so the handler given to AssignServerHandler stays set across scenes. OnEvent
        /// forwards game messages to it, and OnDisconnect defers to it when present.
        /// </summary>
        private static PhotonServerHandler m_ServerHandler;
        /// <summary>
        /// Filled in SendInitRequest from MatchModeUIHandler.Instance so the matchmaking settings
        /// can be read.
        /// </summary>
        private static MatchModeUIHandler m_MatchModeHandler;
        public static string LastRoom
        {
            get
            {
                return PlayerPrefs.GetString(LAST_JOINED_ROOM_KEY, string.Empty);
            }
            set
            {
                PlayerPrefs.SetString(LAST_JOINED_ROOM_KEY, value);
            }
        }
        /// <summary>
        /// Text of the Epic result that made SendInitRequest fail to obtain a user token.
        /// </summary>
        public string LastTokenError { get; private set; }

        /// <summary>
        /// Set from the server's accepted RoomInit reply just before the game scene is loaded.
        /// </summary>
        public static GameMode CURRENT_GAMEMODE;
        /// <summary>
        /// Holds "ip : port" of the last direct connection attempt; a relay join sets it to empty.
        /// </summary>
        public static string LastJoinedServerText { get; private set; }
        /// <summary>
        /// Becomes true once a RoomInit reply is accepted, which blocks further init requests and
        /// replies. Only OnMainMenu clears it.
        /// </summary>
        private bool m_Inited;
        /// <summary>
        /// Read and reset to None by ShowMenuError during the next OnMainMenu, so each error is
        /// shown once.
        /// </summary>
        public static MenuError MenuError { get; set; }
        public static ServerConnector Instance { get; private set; }
        /// <summary>
        /// Reads through Instance, so it needs the singleton and its networker to exist.
        /// </summary>
        public static string PlayerName { get { return Instance.m_clientNetworker.GetPlayerName(); } }
        public static string LastPassword { get; set; }

        /// <summary>
        /// The first instance becomes the singleton and survives scene loads. A later duplicate
        /// destroys only its own component and returns before any service setup. The anonymous
        /// Unity sign-in supplies the PlayerId that SendInitRequest later sends as the lobby ID.
        /// </summary>
        private async void Awake()
        {
            if (Instance != null)
            {
                UnityEngine.Object.Destroy(this);
                return;
            }

            UnityEngine.Object.DontDestroyOnLoad(this.gameObject);

            Instance = this;
            await UnityServices.InitializeAsync();
            await AuthenticationService.Instance.SignInAnonymouslyAsync();
            string playerId = AuthenticationService.Instance.PlayerId;
            LandLog.Log("Signed into Unity. Player ID: " + playerId);
            // The QoS lookup only logs how many results came back. A failure there is logged and
            // does not stop startup.
            try
            {
                string regionId = "multiplay";
                var results = await QosService.Instance.GetSortedQosResultsAsync(regionId, new List<string>());
                LandLog.Log("QOS Result: " + results.Count);
            }
            catch (Exception ex)
            {
                LandLog.LogError(ex.Message);
            }
        }
        void Start()
        {
        }

        /// <summary>
        /// Resets the client for the menu. Clearing m_Inited lets a new init request go out, the
        /// old connection is dropped, and any pending MenuError is shown. A fresh ENet networker
        /// then replaces the current one, so a relay networker never outlives a return to the menu.
        /// </summary>
        public void OnMainMenu()
        {
            m_Inited = false;
            this.Disconnect();
            ShowMenuError();
            m_clientNetworker = new EnetClientNetworker(this);
            LastPassword = string.Empty;
        }

        /// <summary>
        /// Stored statically; OnDisconnect and several OnEvent cases behave differently depending
        /// on whether a handler is set.
        /// </summary>
        public void AssignServerHandler(PhotonServerHandler handler)
        {
            m_ServerHandler = handler;
        }

        /// <summary>
        /// Does nothing while no networker exists yet.
        /// </summary>
        public void Disconnect()
        {
            if (m_clientNetworker != null)
            {
                m_clientNetworker.Disonnect();
            }
        }

        /// <summary>
        /// Each of the three known errors queues one message box with the last room ID on a second
        /// line. None or any other value shows nothing, and the error is reset to None either way.
        /// </summary>
        private void ShowMenuError()
        {
            if (MenuError == global::MenuError.Disconnect)
            {
                Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(ErrorMessages.DISCONNECTED_BY_SERVER + Environment.NewLine + LastRoom);
            }
            else if (MenuError == global::MenuError.InternalServerError)
            {
                Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(ErrorMessages.INTERNAL_SERVER_ERROR + Environment.NewLine + LastRoom);
            }
            else if (MenuError == global::MenuError.TokenError)
            {
                Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(ErrorMessages.EPIC_TOKEN_ERROR + Environment.NewLine + LastRoom);
            }
            MenuError = global::MenuError.None;
        }

        /// <summary>
        /// Called by the networker on disconnect or timeout. With a game handler assigned, that
        /// handler deals with it. Otherwise the only case acted on is a matchmaking join that drops
        /// while the main menu scene is active (name compared in lower case). That case is reported
        /// as an internal server error and the menu is reloaded.
        /// </summary>
        public void OnDisconnect()
        {
            if (m_ServerHandler != null)
            {
                m_ServerHandler.Disconnect(false);
            }
            else
            {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.ToLower().Equals("mainmenu")
                    && MatchmakingHandler.ConnectedViaMatchmaking)
                {
                    LandLog.Log("Internal Server Error");
                    MenuError = global::MenuError.InternalServerError;
                    ReloadScene.LoadMenuSceneNow();
                }
            }
        }

        /// <summary>
        /// Same as ConnectToServerIP with the default match ID, so LastRoom becomes empty.
        /// </summary>
        public void ForceConnectToIP(string ipAdd, ushort port)
        {
            LandLog.Log("Force Joining: " + ipAdd);
            ConnectToServerIP(ipAdd, port);
        }

        /// <summary>
        /// Dispatches on the concrete networker type. When the current networker is neither ENet
        /// nor Unity Transport, or is null, only LastJoinedServerText changes and no connection
        /// starts.
        /// </summary>
        public void ConnectToServerIP(string ip, ushort port, string matchID = "")
        {
            LastJoinedServerText = ip + " : " + port.ToString();
            if (m_clientNetworker is EnetClientNetworker enetClientNetworker)
            {
                LastRoom = matchID;
                enetClientNetworker.Connect(ip, port);
            }
            else if (m_clientNetworker is UnityTransportClientNetworker unityTransportClientNetworker)
            {
                LastRoom = matchID;
                unityTransportClientNetworker.Connect(ip, port);
            }
        }

        /// <summary>
        /// Relay joins need the Unity Transport networker. If another one is active, it is
        /// disconnected and replaced, and the method calls itself once more. The second call takes
        /// the first branch, so the recursion stops there.
        /// </summary>
        public void ConnectToRelayServer(string joinCode)
        {
            LastJoinedServerText = string.Empty;
            if (m_clientNetworker is UnityTransportClientNetworker unityTransportClientNetworker)
            {
                unityTransportClientNetworker.ConnectViaRelay(joinCode);
            }
            else
            {
                this.Disconnect();
                m_clientNetworker = new UnityTransportClientNetworker(this);
                this.ConnectToRelayServer(joinCode);
            }
        }

        /// <summary>
        /// Pumps the current networker once per frame, then enforces a 30-second limit on
        /// matchmaking joins. The limit uses unscaled time, so a changed time scale does not
        /// stretch it. Example: with TimeAtConnect at 100, a join still pending after 130 is
        /// cancelled and reported through ServerJoinError. HandlePlayerRoomInit clears the flag
        /// when an init reply arrives, which ends this check.
        /// </summary>
        private void Update()
        {
            m_clientNetworker?.Update();
            if (MatchmakingHandler.ConnectedViaMatchmaking && Time.unscaledTime > MatchmakingHandler.TimeAtConnect + 30f)
            {
                MatchmakingHandler.ConnectedViaMatchmaking = false;
                MatchmakingHandler.TimeAtConnect = 0f;
                LandLog.LogError("Join server time out!");
                MatchmakingHandler.Instance.ServerJoinError();
            }
        }

        /// <summary>
        /// Runs when the ENet connection opens. Without a PlayFab ID, the connection is dropped and
        /// nothing is sent. Once an init reply has been accepted, further calls are refused.
        /// </summary>
        public void SendInitRequest()
        {
            if (string.IsNullOrEmpty(PhotonServerConnector.PlayFabID))
            {
                this.Disconnect();
                return;
            }

            if (m_Inited)
            {
                LandLog.LogError("Already inited!");
                return;
            }

            string token = PlayFabManager.SteamTicket.Item1;
            Epic.OnlineServices.Result result = EOSSDKComponent.GetUserToken(out Epic.OnlineServices.Connect.IdToken? userToken);
            // MenuError is set before OnMainMenu because OnMainMenu calls ShowMenuError, which
            // shows the token message at once and clears it.
            if (result != Epic.OnlineServices.Result.Success)
            {
                LastTokenError = result.ToString();
                ServerConnector.MenuError = global::MenuError.TokenError;
                this.OnMainMenu();
                return;
            }
            // The Epic token is sent as the raw bytes of its JSON Web Token.
            byte[] epicToken = userToken.Value.JsonWebToken.Bytes;
            byte squadMembers = PhotonServerConnector.Instance.GetSquadMembers;
            bool squadHost = PhotonServerConnector.Instance.GetSquadHost;
            ulong loginKey = PhotonServerConnector.Instance.GetLoginKey;
            // If the Epic product user ID cannot be converted to UTF-8, the request is not sent
            // and the connection stays open.
            if (EOSSDKComponent.LocalUser.ToString(out Epic.OnlineServices.Utf8String outString) != Epic.OnlineServices.Result.Success)
            {
                Debug.LogError("Cant convert productid to utf8string");
                return;
            }
            byte[] epicProductUserId = outString.Bytes;
            m_MatchModeHandler = MatchModeUIHandler.Instance;
            MatchmakingSettings matchmakingSettings = m_MatchModeHandler.GetMatchmakingSettings();
            PhotonServerConnector.Instance.OnAddedGear();
            string username = m_clientNetworker.GetPlayerName();
            // An empty lobby ID is written when Unity sign-in produced no player ID.
            string lobbyID = AuthenticationService.Instance.PlayerId ?? string.Empty;
            int[] gear = PhotonServerConnector.Instance.GetUserGear();
            // The size counts 2 bytes per character for every string, 4 bytes plus 4 per gear
            // entry, 4 plus the byte count for each Epic array, and fixed amounts for the rest.
            // Example: a 3-character name, 10-character token, 5-character gravestone text,
            // 16-character PlayFab ID, two gear entries, a 100-byte Epic token, a 32-byte product
            // user ID, a 28-character lobby ID and no password give 68 + 12 + 11 + 104 + 36 + 60 =
            // 291 bytes.
            byte[] lobbyInfo = new byte[2 * (username.Length + token.Length + PhotonServerConnector.GraveStoneText.Length + PhotonServerConnector.PlayFabID.Length)
                + (4 + gear.Length * 4) + 1 + 8 + 2
                + 4 + epicToken.Length
                + 4 + epicProductUserId.Length
                + 4 + 2 * lobbyID.Length + 2 * LastPassword.Length];
            // The MemoryStream wraps the fixed array and cannot grow, so writing past its end
            // throws. The whole array is what gets sent, including any unwritten zero bytes left
            // at the end.
            using (MemoryStream memoryStream = new MemoryStream(lobbyInfo))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    // Field order here is the layout the server reads. Strings go through
                    // BinaryWriter with a length prefix, while the Epic token and product user ID
                    // are written as an int length followed by raw bytes.
                    binaryWriter.Write(username);
                    binaryWriter.Write(PhotonServerConnector.GraveStoneText);
                    binaryWriter.Write(loginKey);
                    binaryWriter.Write(squadHost);
                    binaryWriter.Write(squadMembers);
                    binaryWriter.Write(gear.Length);
                    foreach (int gearIndex in gear)
                    {
                        binaryWriter.Write(gearIndex);
                    }
                    binaryWriter.Write(token);
                    binaryWriter.Write(false);
                    binaryWriter.Write(PhotonServerConnector.PlayFabID);
                    binaryWriter.Write(epicToken.Length);
                    binaryWriter.Write(epicToken);
                    binaryWriter.Write(epicProductUserId.Length);
                    binaryWriter.Write(epicProductUserId);
                    binaryWriter.Write(PlayFabManager.GetCurrentColour());
                    binaryWriter.Write(matchmakingSettings.FillUpSquad);
                    binaryWriter.Write(lobbyID);
                    // The password is appended only when one is set, so when present it is always
                    // the final field.
                    if (!string.IsNullOrEmpty(LastPassword))
                    {
                        binaryWriter.Write(LastPassword);
                    }
                }
            }
            // Sent reliably; the ENet networker puts the RoomInit code byte in front of this
            // payload.
            SendMessageToServer(EventCode.RoomInit, lobbyInfo, true);
        }

        public void SendMessageToServer(EventCode code, byte[] buffer, bool reliable)
        {
            m_clientNetworker.SendMessageToServer(code, buffer, reliable);
        }

        /// <summary>
        /// Routes one incoming message by its event code. PlayerUpdate, Login and GameStateChanged
        /// are dropped while no game handler is assigned, and Join, Leave and Disconnect are only
        /// logged. The init reply is handled in this class. The remaining listed codes go straight
        /// to the game handler, and any code not listed is ignored.
        /// </summary>
        public void OnEvent(ClientPackage clientPackage)
        {
            switch (clientPackage.Code)
            {
                case EventCode.PlayerUpdate:
                    if (m_ServerHandler == null)
                    {
                        return;
                    }
                    m_ServerHandler.EnquePlayerUpdate(clientPackage);
                    break;
                case EventCode.Join:
                    LandLog.Log("OnEventJoin");
                    break;
                case EventCode.Leave:
                    LandLog.Log("OnEventLeave");
                    break;
                case EventCode.Disconnect:
                    LandLog.Log("OnEventDisconnect");
                    break;
                case EventCode.RoomInitRequestResponse:
                    this.HandlePlayerRoomInit(clientPackage);
                    break;
                case EventCode.Login:
                    if (m_ServerHandler == null)
                    {
                        return;
                    }
                    m_ServerHandler.HandlePlayerJoin(clientPackage);
                    break;
                case EventCode.PlayerLeft:
                    m_ServerHandler.HandlePlayerLeave(clientPackage);
                    break;
                case EventCode.WeaponPickUpAccepted:
                    m_ServerHandler.HandleWeaponPickUp(clientPackage);
                    break;
                case EventCode.LootPackGiven:
                    m_ServerHandler.HandleLootPackGiven(clientPackage);
                    break;
                case EventCode.PlayerDamaged:
                    m_ServerHandler.HandlePlayerDamageEvent(clientPackage);
                    break;
                case EventCode.CarDamage:
                    m_ServerHandler.HandleCarDamageEvent(clientPackage);
                    break;
                case EventCode.PlayerRespawn:
                    m_ServerHandler.HandlePlayerRespawn(clientPackage);
                    break;
                case EventCode.PlayerRespawnFromBoss:
                    m_ServerHandler.HandlePlayerRespawnFromBoss(clientPackage);
                    break;
                case EventCode.ItemDrop:
                    m_ServerHandler.HandleItemDrop(clientPackage);
                    break;
                case EventCode.ItemThrown:
                    m_ServerHandler.HandleItemThrow(clientPackage);
                    break;
                case EventCode.SpawnGun:
                    m_ServerHandler.HandleWeaponSpawn(clientPackage);
                    break;
                case EventCode.PlayerDeathLootDrop:
                    m_ServerHandler.HandlePlayerDeathLoot(clientPackage);
                    break;
                case EventCode.RecievedSteamID:
                    m_ServerHandler.HandleRecievedAccountIDs(clientPackage);
                    break;
                case EventCode.GameStateChanged:
                    if (m_ServerHandler == null)
                    {
                        return;
                    }
                    m_ServerHandler.HandleGameStateChange(clientPackage);
                    break;
                case EventCode.WeaponChanged:
                    m_ServerHandler.HandlePlayerChangedWeapon(clientPackage);
                    break;
                case EventCode.ServerShutDown:
                    m_ServerHandler.HandleServerShutDown();
                    break;
                case EventCode.ServerRestart:
                    m_ServerHandler.HandleServerRestart(clientPackage);
                    break;
                case EventCode.AllWeapons:
                    m_ServerHandler.HandleAllWeapons(clientPackage);
                    break;
                case EventCode.SeatAccepted:
                    m_ServerHandler.HandleSeatAccept(clientPackage);
                    break;
                case EventCode.SpectatorForce:
                    m_ServerHandler.HandleSpectatorForce(clientPackage);
                    break;
                case EventCode.PingRecieved:
                    m_ServerHandler.HandlePingRecieved(clientPackage);
                    break;
                case EventCode.PlayerMarkerEvent:
                    m_ServerHandler.HandleMarkerRecieved(clientPackage);
                    break;
                case EventCode.PlayerDead:
                    m_ServerHandler.HandlePlayerDead(clientPackage);
                    break;
                case EventCode.TeamDead:
                    m_ServerHandler.HandleTeamDead(clientPackage);
                    break;
                case EventCode.RingUpdate:
                    m_ServerHandler.HandleRingUpdate(clientPackage);
                    break;
                case EventCode.PlayerAirplaneDropped:
                    m_ServerHandler.HandlePlayerAirplaneDrop(clientPackage);
                    break;
                case EventCode.PlaneUpdate:
                    m_ServerHandler.HandlePlaneUpdate(clientPackage);
                    break;
                case EventCode.PlayerLand:
                    m_ServerHandler.HandlePlayerLand(clientPackage);
                    break;
                case EventCode.AllDrop:
                    m_ServerHandler.HandleAllPlayersAirplaneDrop(clientPackage);
                    break;
                case EventCode.ChunkEntry:
                    m_ServerHandler.HandleChunkEntry(clientPackage);
                    break;
                case EventCode.ReviveState:
                    m_ServerHandler.HandleReviveState(clientPackage);
                    break;
                case EventCode.PlayerEnteredChunk:
                    m_ServerHandler.HandlePlayerEnteredChunk(clientPackage);
                    break;
                case EventCode.ChunkExit:
                    m_ServerHandler.HandleChunkExit(clientPackage);
                    break;
                case EventCode.ChatMessage:
                    m_ServerHandler.HandleChatMessageRecieved(clientPackage);
                    break;
                case EventCode.PlayerLeftChunk:
                    m_ServerHandler.HandlePlayerLeftChunk(clientPackage);
                    break;
                case EventCode.ThrowChatMessage:
                    m_ServerHandler.HandleChatMessageThrow(clientPackage);
                    break;
                case EventCode.PlayerHealed:
                    m_ServerHandler.HandlePlayerHealed(clientPackage);
                    break;
                case EventCode.PlayerHealthStateChanged:
                    m_ServerHandler.HandlePlayerHealthChange(clientPackage);
                    break;
                case EventCode.PlayerEffect:
                    m_ServerHandler.HandlePlayerEffect(clientPackage);
                    break;
                case EventCode.GearChange:
                    m_ServerHandler.HandlePlayerGearChange(clientPackage);
                    break;
                case EventCode.PlayerFire:
                    m_ServerHandler.HandlePlayerFire(clientPackage);
                    break;
                case EventCode.PlayerRegMessage:
                    m_ServerHandler.HandlePlayerReg(clientPackage);
                    break;
                case EventCode.LootRemovedFromMap:
                    m_ServerHandler.HandleLootRemovedFromMap(clientPackage);
                    break;
                case EventCode.ACMessage:
                    m_ServerHandler.HandleACMessage(clientPackage);
                    break;
                case EventCode.KickPlayerMessage:
                    m_ServerHandler.HandleKickMessage(clientPackage);
                    break;
                case EventCode.SoulDrop:
                    m_ServerHandler.HandleSoulDrop(clientPackage);
                    break;
                case EventCode.LootDropped:
                    m_ServerHandler.HandleLootDrop(clientPackage);
                    break;
                case EventCode.ScoresChanged:
                    m_ServerHandler.HandleScoresChanged(clientPackage);
                    break;
                case EventCode.CatchPhrase:
                    m_ServerHandler.HandleCatchPhrase(clientPackage);
                    break;
                case EventCode.BlessingRecieved:
                    m_ServerHandler.HandleBlessingRecieved(clientPackage);
                    break;
                case EventCode.CurseCleansed:
                    m_ServerHandler.HandleCurseCleansed(clientPackage);
                    break;
                case EventCode.TakeDamageEvent:
                    m_ServerHandler.HandleTakeDamageEvent(clientPackage);
                    break;
                case EventCode.DropSpawned:
                    m_ServerHandler.HandleSpellDrop(clientPackage);
                    break;
                case EventCode.DropOpened:
                    m_ServerHandler.HandleSpellDropOpened(clientPackage);
                    break;
                case EventCode.SyncProjectileEvent:
                    m_ServerHandler.HandleProjectileSyncEvent(clientPackage);
                    break;
                case EventCode.PlayerFireSyncReturn:
                    m_ServerHandler.HandlePlayerFireSyncReturn(clientPackage);
                    break;
                case EventCode.GunPurchasedAccepted:
                    m_ServerHandler.HandlePlayerGunPurchase(clientPackage);
                    break;
                case EventCode.BombPlanted:
                    m_ServerHandler.HandleBombPlanted(clientPackage);
                    break;
                case EventCode.MoneyChanged:
                    m_ServerHandler.HandleMoneyChanged(clientPackage);
                    break;
                case EventCode.BombStartDefuse:
                    m_ServerHandler.HandleBombStartDefuse(clientPackage);
                    break;
                case EventCode.BombStopDefuse:
                    m_ServerHandler.HandleBombStopDefuse(clientPackage);
                    break;
                case EventCode.PlayerLootRecieved:
                    m_ServerHandler.HandlePlayerLootRecieved(clientPackage);
                    break;
                case EventCode.GraveStoneSpawned:
                    m_ServerHandler.HandleGraveStoneSpawned(clientPackage);
                    break;
                case EventCode.NetworkPlayerTransmittedPackage:
                    m_ServerHandler.HandleNetworkPlayerTransmittedPackage(clientPackage);
                    break;
            }
        }

        /// <summary>
        /// Reads the server's reply to SendInitRequest. The matchmaking flag is cleared first,
        /// which stops Update's join timeout even when the reply is a rejection.
        /// </summary>
        public void HandlePlayerRoomInit(ClientPackage data)
        {
            if (m_Inited)
            {
                return;
            }

            MatchmakingHandler.ConnectedViaMatchmaking = false;
            MatchmakingHandler.TimeAtConnect = 0f;

            byte[] buffer = data.Buffer;

            LandLog.Log("Size of init data: " + buffer.Length);
            using (MemoryStream memoryStream = new MemoryStream(buffer))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                {
                    // A zero first byte is skipped and the next byte is taken as the response, so
                    // [0, r, ...] and [r, ...] are read alike.
                    ServerResponse serverResponse = (ServerResponse)binaryReader.ReadByte();
                    if (serverResponse == 0)
                    {
                        serverResponse = (ServerResponse)binaryReader.ReadByte();
                    }
                    if (serverResponse != ServerResponse.Accepted)
                    {
                        LandLog.LogError("Not accepted by server! " + serverResponse.ToString());
                        // Only SquadDontFit carries extra data: three bytes that are logged. Every
                        // rejection then reloads the menu.
                        if (serverResponse == ServerResponse.SquadDontFit)
                        {
                            byte playersInRoom = binaryReader.ReadByte();
                            byte squadSize = binaryReader.ReadByte();
                            byte reserved = binaryReader.ReadByte();
                            LandLog.Log("Squad did not fit, server data: PLayers in room: " + playersInRoom.ToString() + " Squad size: " + squadSize.ToString() + " Reserved: " + reserved.ToString());
                        }
                        ReloadScene.LoadMenuSceneNow();
                        return;
                    }

                    // Accepted layout after the response byte is: game mode, one ignored byte,
                    // player index, group index, then a string that is read and discarded.
                    GameMode gameMode = (GameMode)binaryReader.ReadByte();
                    binaryReader.ReadByte();
                    byte playerIndex = binaryReader.ReadByte();
                    byte groupIndex = binaryReader.ReadByte();
                    binaryReader.ReadString();

                    if (m_Inited)
                    {
                        LandLog.LogError("Already inited!");
                        return;
                    }
                    // The Steam lobby is told which server was joined, using the networker's
                    // identifier ("ip:port" for ENet).
                    if (PhotonServerConnector.m_SteamLobby != null)
                    {
                        PhotonServerConnector.m_SteamLobby.JoinedRoom(m_clientNetworker.GetServerIdentifier());
                    }

                    // m_Inited is set before the scene load so a repeated reply is ignored. The
                    // indices stored here are what GetPlayerIndex and GetGroupIndex return.
                    m_Inited = true;
                    m_clientNetworker.LocalPlayer.GroupIndex = groupIndex;
                    m_clientNetworker.LocalPlayer.PlayerIndex = playerIndex;
                    LandLog.Log("Init Request OK: New index: " + playerIndex);
                    CURRENT_GAMEMODE = gameMode;
                    LoadGameScene(gameMode);
                }
            }
        }

        /// <summary>
        /// Shuts the current networker down on quit; for ENet this deinitializes the native
        /// library.
        /// </summary>
        private void OnApplicationQuit()
        {
            m_clientNetworker.Shutdown();
        }

        /// <summary>
        /// BattleRoyale loads build index 1, Brawl loads the first scene from BrawlSceneDatabase, and
        /// the other modes load by scene name. An unlisted mode loads nothing, while m_Inited is
        /// already true.
        /// </summary>
        private void LoadGameScene(GameMode gameMode)
        {
            switch (gameMode)
            {
                case GameMode.BattleRoyale:
                    UnityEngine.SceneManagement.SceneManager.LoadScene(1);
                    return;
                case GameMode.Brawl:
                    UnityEngine.SceneManagement.SceneManager.LoadScene(BrawlSceneDatabase.Instance.GetSceneFromIndex(0));
                    return;
                case GameMode.Test:
                    UnityEngine.SceneManagement.SceneManager.LoadScene("DevTest");
                    return;
                case GameMode.Bomb:
                    UnityEngine.SceneManagement.SceneManager.LoadScene("TABG_CS");
                    return;
                case GameMode.Deception:
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Deception_Network");
                    return;
            }
        }

        /// <summary>
        /// Returns the index the last accepted init reply wrote into the current networker's local
        /// player.
        /// </summary>
        public byte GetPlayerIndex()
        {
            return this.m_clientNetworker.LocalPlayer.PlayerIndex;
        }

        public byte GetGroupIndex()
        {
            return this.m_clientNetworker.LocalPlayer.GroupIndex;
        }
    }

    /// <summary>
    /// ClientNetworkerBase over ENet: one Host with a single Peer to the server, polled from
    /// ServerConnector.Update. It reports connect, disconnect, timeout and received data back to
    /// its ServerConnector.
    /// </summary>
    public class EnetClientNetworker : ClientNetworkerBase
    {
        /// <summary>
        /// Static so Library.Initialize runs once per process, however many networkers OnMainMenu
        /// creates.
        /// </summary>
        private static bool m_Initialized = false;
        private Peer m_peer;
        private Host m_host;
        private string m_serverIdentifer;
        public EnetClientNetworker(ServerConnector serverConnector) : base(serverConnector)
        {
            if (!m_Initialized)
            {
                Library.Initialize();
                m_Initialized = true;
            }
        }

        /// <summary>
        /// Sends a disconnect with data 0 only when a peer exists. Before Connect the peer is
        /// default and not set, so this does nothing.
        /// </summary>
        public override void Disonnect()
        {
            if (m_peer.IsSet)
            {
                m_peer.Disconnect(0U);
            }
        }

        /// <summary>
        /// Skipped until both a local player and a created host exist.
        /// </summary>
        public override void Update()
        {
            if (base.LocalPlayer == null)
            {
                return;
            }

            if (this.m_host == null || !this.m_host.IsSet)
            {
                return;
            }

            // Queued events are drained with CheckEvents first. When none remain, Service is
            // called with a zero timeout so the frame never waits. After an event returned by
            // Service is handled, the loop ends, so each frame makes at most one Service call.
            ENet.Event netEvent;
            bool polled = false;
            while (!polled)
            {
                if (m_host.CheckEvents(out netEvent) <= 0)
                {
                    if (m_host.Service(0, out netEvent) <= 0)
                    {
                        break;
                    }
                    polled = true;
                }

                switch (netEvent.Type)
                {
                    case ENet.EventType.None:
                        break;
                    case ENet.EventType.Connect:
                        LandLog.Log("Client connected to server");
                        this.m_serverConnector.SendInitRequest();
                        break;
                    case ENet.EventType.Disconnect:
                        LandLog.Log("Client disconnected from server");
                        this.m_serverConnector.OnDisconnect();
                        break;
                    case ENet.EventType.Timeout:
                        LandLog.Log("Client connection timeout");
                        this.m_serverConnector.OnDisconnect();
                        break;
                    // OnEvent and any handler it reaches run inside this case, before the packet
                    // is disposed.
                    case ENet.EventType.Receive:
                        ClientPackage clientPackage = new ClientPackage(netEvent);
                        this.m_serverConnector.OnEvent(clientPackage);
                        netEvent.Packet.Dispose();
                        break;
                    default:
                        break;
                }
            }
            // Flush pushes out packets queued by Send during this frame, including any sent from
            // the handlers above.
            m_host.Flush();

        }

        /// <summary>
        /// Adds the event code as the first byte, so a 291-byte payload becomes a 292-byte packet.
        /// It is sent on channel 0, reliable or unreliable as requested.
        /// </summary>
        public override void SendMessageToServer(EventCode code, byte[] buffer, bool reliable)
        {
            Packet packet = default(Packet);
            byte[] data = new byte[buffer.Length + 1];
            data[0] = (byte)code;
            Array.Copy(buffer, 0, data, 1, buffer.Length);
            packet.Create(data, reliable ? PacketFlags.Reliable : PacketFlags.None);
            this.m_peer.Send(0, ref packet);
        }

        public override string GetServerIdentifier()
        {
            return this.m_serverIdentifer;
        }

        /// <summary>
        /// Deinitializes ENet for the whole process, not only this networker.
        /// </summary>
        public override void Shutdown()
        {
            ENet.Library.Deinitialize();
        }

        /// <summary>
        /// Each call builds a new Host and stores the new peer. The connection completes later,
        /// when Update sees the Connect event and sends the init request. The stored "ip:port" is
        /// what the Steam lobby receives after an accepted init.
        /// </summary>
        public void Connect(string ip, ushort port)
        {
            m_serverIdentifer = ip + ":" + port.ToString();
            LandLog.Log(string.Format("CONNECTING TO: {0} : {1}", ip, port));
            Address address = new Address();
            address.SetHost(ip);
            address.Port = port;
            m_host = new Host();
            m_host.Create();
            m_peer = m_host.Connect(address);
        }
    }
}
