/*
 * Keeps a Steam lobby in step with the game's matchmaking. It creates or joins a small private
 * Steam lobby, publishes each member's gear, player id and ready flag as lobby member data, and
 * rebuilds the roster for the PhotonServerConnector UI whenever Steam reports a change. The lobby
 * owner drives matchmaking: other members send small binary chat messages asking it to start or
 * cancel, and the owner broadcasts the room it joined so the others follow it there. Steam replies
 * arrive through CallResult and Callback objects created once in the constructor. Most public
 * calls do nothing while m_IsActive is false, which is the case without Steam or after JoinedRoom
 * or GoOffline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Landfall.Network.Services;
using Newtonsoft.Json;
using Steamworks;
using Unity.Services.Authentication;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Landfall.Network
{
	public class ClientSteamLobby
	{
		private const string TABG_VERSION_KEY = "TabgVersionKey";

		/// <summary>
		/// Member data key under which each member publishes its AuthenticationService PlayerId;
		/// Refresh reads it back for every member.
		/// </summary>
		private const string UNITY_USER_KEY = "PhotonKey";

		private const string TABG_GEAR_KEY = "GearKey";

		private const string READY_KEY = "ReadyKey";

		private const string START_KEY = "StartKey";

		private const string REGION_KEY = "RegionKey";

		private const string MATCHMODE_KEY = "MatchModeKey";

		private CallResult<LobbyEnter_t> m_OnLobbyEnteredCallresult;

		private CallResult<LobbyCreated_t> m_OnLobbyCreatedCallresult;

		private Callback<GameLobbyJoinRequested_t> m_OnLobbyJoinRequest;

		private Callback<LobbyInvite_t> m_OnInviteCallBack;

		private Callback<LobbyChatUpdate_t> m_OnLobbyUpdated;

		private Callback<LobbyDataUpdate_t> m_OnLobbyMemberDataUpdated;

		private Callback<LobbyChatMsg_t> m_OnLobbyChatMessage;

		private PhotonServerConnector m_ServerConnector;

		private bool m_IsActive;

		/// <summary>
		/// Compared against invites and friends' current game so that only this app's invites and
		/// players are considered.
		/// </summary>
		private AppId_t TABG_APPID = new AppId_t(823130u);

		/// <summary>
		/// True only for the member Steam reports as lobby owner; owner-only paths such as start,
		/// cancel and room broadcast depend on it.
		/// </summary>
		public bool IsMaster => SteamMatchmaking.GetLobbyOwner(CurrentLobby) == SteamUser.GetSteamID();

		public bool IsInsideLobby
		{
			get
			{
				if (CurrentLobby.IsValid())
				{
					return CurrentLobby.IsLobby();
				}
				return false;
			}
		}

		/// <summary>
		/// Returns 0 while inactive, so the loops in Refresh, IsEveryoneReady and
		/// GetFriendsPlayingTABG then run zero times.
		/// </summary>
		public int NumberOfMembers
		{
			get
			{
				if (!m_IsActive)
				{
					return 0;
				}
				return SteamMatchmaking.GetNumLobbyMembers(CurrentLobby);
			}
		}

		public List<SteamPlayerWrapper> OtherPlayersInLobby { get; private set; }

		public CSteamID CurrentLobby { get; private set; }

		public bool IsActive
		{
			get
			{
				return m_IsActive;
			}
			set
			{
				// The flag can never be switched on unless Steam is initialized, so the Steam
				// calls behind the guards are only reached with Steam running.
				if (!SteamManager.Initialized)
				{
					m_IsActive = false;
				}
				else
				{
					m_IsActive = value;
				}
			}
		}

		/// <summary>
		/// Callbacks are only registered when Steam is up; the guarded methods that use the
		/// CallResult fields are skipped otherwise.
		/// </summary>
		public ClientSteamLobby(PhotonServerConnector serverConnector)
		{
			m_IsActive = SteamManager.Initialized;
			m_ServerConnector = serverConnector;
			if (m_IsActive)
			{
				CreateCallbacks();
			}
		}

		private void CreateCallbacks()
		{
			m_OnLobbyCreatedCallresult = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
			m_OnLobbyEnteredCallresult = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);
			m_OnLobbyJoinRequest = Callback<GameLobbyJoinRequested_t>.Create(OnLobbyJoinRequest);
			m_OnLobbyUpdated = Callback<LobbyChatUpdate_t>.Create(OnLobbyMembersUpdated);
			m_OnLobbyMemberDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnLobbyMemberDataUpdated);
			m_OnLobbyChatMessage = Callback<LobbyChatMsg_t>.Create(OnLobbyChatMessage);
			m_OnInviteCallBack = Callback<LobbyInvite_t>.Create(OnInviteToLobby);
		}

		public void AssignNewServerConnector(PhotonServerConnector serverConnector)
		{
			m_ServerConnector = serverConnector;
		}

		/// <summary>
		/// Called once a game room is joined; the owner clears its own ready flag and tells the
		/// other members where the room is.
		/// </summary>
		public void JoinedRoom(string ip)
		{
			if (!m_IsActive)
			{
				return;
			}
			if (IsMaster)
			{
				ReadyUp(ready: false);
				byte[] roomData = GetRoomData(ip);
				LandLog.Log("Joined room: " + ip + " And is master!");
				if (SendDataThroughLobby(roomData))
				{
					LandLog.Log("Sent message to owthers in lobby about room");
				}
			}
			// Deactivates the lobby for this client whether or not it is the owner, so later lobby
			// updates and requests are ignored.
			m_IsActive = false;
		}

		private byte[] GetRoomData(string roomName)
		{
			if (!m_IsActive)
			{
				return new byte[0];
			}
			// BinaryWriter writes one type byte, then a length-prefixed UTF-8 string into this
			// fixed buffer; for "abc" the buffer is 7 bytes: type, length 3, three characters and
			// two trailing zeros.
			byte[] roomData = new byte[2 * roomName.Length + 1];
			using (MemoryStream output = new MemoryStream(roomData))
			{
				using BinaryWriter binaryWriter = new BinaryWriter(output);
				binaryWriter.Write((byte)SteamLobbyMessageType.JoinedRoom);
				binaryWriter.Write(roomName);
			}
			return roomData;
		}

		public void InviteFriend(CSteamID id)
		{
			bool invited = SteamMatchmaking.InviteUserToLobby(CurrentLobby, id);
			LandLog.Log("Sent invite to friend: " + id.ToString() + (invited ? " SUCCESS!" : " FAIL"));
		}

		private bool SendDataThroughLobby(byte[] data)
		{
			return SteamMatchmaking.SendLobbyChatMsg(CurrentLobby, data, data.Length);
		}

		/// <summary>
		/// Collects the current lobby members first so that friends already in the lobby are left
		/// out; the callback runs synchronously with the result.
		/// </summary>
		public void GetFriendsPlayingTABG(Action<List<CSteamID>> onList)
		{
			List<CSteamID> lobbyMembers = new List<CSteamID>();
			for (int i = 0; i < NumberOfMembers; i++)
			{
				lobbyMembers.Add(SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i));
			}
			List<CSteamID> friendsPlaying = new List<CSteamID>();
			int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);
			FriendGameInfo_t pFriendGameInfo = default(FriendGameInfo_t);
			for (int j = 0; j < friendCount; j++)
			{
				CSteamID friendID = SteamFriends.GetFriendByIndex(j, EFriendFlags.k_EFriendFlagImmediate);
				// A friend counts only if Steam reports a game for them whose app id matches
				// TABG_APPID and they are not a member of this lobby.
				if (SteamFriends.GetFriendGamePlayed(friendID, out pFriendGameInfo) && pFriendGameInfo.m_gameID.AppID() == TABG_APPID && !lobbyMembers.Contains(friendID))
				{
					LandLog.Log("Friend: " + j + " : " + SteamFriends.GetFriendPersonaName(friendID) + " Is playing TABG!");
					friendsPlaying.Add(friendID);
				}
			}
			onList(friendsPlaying);
		}

		public void CreateLobby()
		{
			if (m_IsActive)
			{
				// Private lobby with room for 4 members; the created lobby arrives later in
				// OnLobbyCreated through the CallResult.
				SteamAPICall_t hAPICall = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePrivate, 4);
				m_OnLobbyCreatedCallresult.Set(hAPICall);
			}
		}

		public void HideLobby()
		{
			if (m_IsActive && IsMaster)
			{
				SteamMatchmaking.SetLobbyJoinable(CurrentLobby, bLobbyJoinable: false);
			}
		}

		public void OpenLobby()
		{
			if (m_IsActive && IsMaster)
			{
				SteamMatchmaking.SetLobbyJoinable(CurrentLobby, bLobbyJoinable: true);
			}
		}

		private void JoinLobby(CSteamID lobbyID)
		{
			if (m_IsActive)
			{
				SteamAPICall_t hAPICall = SteamMatchmaking.JoinLobby(lobbyID);
				m_OnLobbyEnteredCallresult.Set(hAPICall);
			}
		}

		/// <summary>
		/// The owner stores APP_VERSION in lobby data on creation; a joiner compares it by exact
		/// string match.
		/// </summary>
		private bool CheckAppVersion(CSteamID lobbyID)
		{
			string lobbyData = SteamMatchmaking.GetLobbyData(lobbyID, TABG_VERSION_KEY);
			LandLog.Log("Checking app version: " + lobbyData + " :  Current" + PhotonLoadBalancingClient.APP_VERSION);
			return lobbyData == PhotonLoadBalancingClient.APP_VERSION;
		}

		private void LeaveCurrentLobby()
		{
			if (m_IsActive && CurrentLobby.IsLobby())
			{
				SteamMatchmaking.LeaveLobby(CurrentLobby);
			}
		}

		public void GoOffline()
		{
			LeaveCurrentLobby();
			m_IsActive = false;
		}

		/// <summary>
		/// Leaving always creates a fresh lobby, so the player ends up as owner of their own lobby
		/// again.
		/// </summary>
		public void LeaveLobby()
		{
			LeaveCurrentLobby();
			CreateLobby();
		}

		private void UpdateLobbyMembers()
		{
			if (m_IsActive)
			{
				Refresh();
			}
		}

		private void UpdateLobbyData()
		{
		}

		public bool IsEveryoneReady()
		{
			int numberOfMembers = NumberOfMembers;
			int readyCount = 0;
			for (int i = 0; i < numberOfMembers; i++)
			{
				CSteamID memberID = SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
				if (SteamMatchmaking.GetLobbyMemberData(CurrentLobby, memberID, READY_KEY) == "1")
				{
					readyCount++;
				}
			}
			// Uses >= so an empty or inactive lobby (0 members, 0 ready) counts as everyone ready.
			return readyCount >= numberOfMembers;
		}

		/// <summary>
		/// Rebuilds the roster from Steam member data and pushes it to the server connector: a
		/// debug text of all members, the other players' gear, the squad mode controls and the
		/// start button state.
		/// </summary>
		public void Refresh()
		{
			int numberOfMembers = NumberOfMembers;
			m_ServerConnector.SetLeaveLobbyButtonActive(numberOfMembers > 1);
			string message = string.Empty;
			int readyCount = 0;
			List<SteamPlayerWrapper> otherPlayers = new List<SteamPlayerWrapper>();
			for (int i = 0; i < numberOfMembers; i++)
			{
				CSteamID memberID = SteamMatchmaking.GetLobbyMemberByIndex(CurrentLobby, i);
				string memberName = SteamFriends.GetFriendPersonaName(memberID);
				string unityPlayerID = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, memberID, UNITY_USER_KEY);
				bool ready = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, memberID, READY_KEY) == "1";
				if (ready)
				{
					readyCount++;
				}
				string gearString = SteamMatchmaking.GetLobbyMemberData(CurrentLobby, memberID, TABG_GEAR_KEY);
				int[] gearData = new int[0];
				if (!string.IsNullOrEmpty(gearString))
				{
					// Gear is stored as comma-separated integers, as written by
					// UpdateCurrentLobbyCallback; "3,7,12" becomes {3, 7, 12}, and an empty value
					// leaves an empty array.
					gearData = Array.ConvertAll(gearString.Split(','), (string g) => int.Parse(g));
				}
				message = message + "Member: " + i + " : " + memberName + " Key: " + unityPlayerID + "\n";
				// The local player and a zero Steam id are left out, so OtherPlayersInLobby holds
				// only the other members.
				if (!(memberID == SteamUser.GetSteamID()) && !(memberID == new CSteamID(0uL)))
				{
					otherPlayers.Add(new SteamPlayerWrapper(memberName, unityPlayerID, gearData, ready));
				}
			}
			m_ServerConnector.SteamLobbyChanged(message);
			m_ServerConnector.SteamLobbyGearChanged(otherPlayers);
			m_ServerConnector.SetSquadModeDropdownActive(IsMaster);
			m_ServerConnector.ValidateSquadMode();
			OtherPlayersInLobby = otherPlayers;
			// The start button is enabled only when every member has READY_KEY set to "1".
			m_ServerConnector.MakeStartButtonInteractable(readyCount >= numberOfMembers);
		}

		/// <summary>
		/// Sets the lobby handle first, since UpdateCurrentLobbyCallback writes member data to
		/// CurrentLobby.
		/// </summary>
		private void UpdateCurrentLobby(CSteamID lobbyID)
		{
			if (m_IsActive)
			{
				CurrentLobby = lobbyID;
				if (!IsMaster)
				{
					SteamMatchmaking.GetLobbyData(CurrentLobby, MATCHMODE_KEY);
					m_ServerConnector.ValidateSquadMode();
				}
				UpdateCurrentLobbyCallback();
			}
		}

		/// <summary>
		/// Publishes this player's gear and authentication player id so that other members' Refresh
		/// can read them.
		/// </summary>
		private void UpdateCurrentLobbyCallback()
		{
			string[] gear = Array.ConvertAll(m_ServerConnector.GetUserGear(), (int g) => g.ToString());
			string gearString = string.Join(",", gear);
			SteamMatchmaking.SetLobbyMemberData(CurrentLobby, TABG_GEAR_KEY, gearString);
			SteamMatchmaking.SetLobbyMemberData(CurrentLobby, UNITY_USER_KEY, AuthenticationService.Instance.PlayerId);
		}

		public void UpdateGear(string gearString)
		{
			if (m_IsActive)
			{
				SteamMatchmaking.SetLobbyMemberData(CurrentLobby, TABG_GEAR_KEY, gearString);
			}
		}

		public void ReadyUp(bool ready)
		{
			if (m_IsActive)
			{
				string readyValue = (ready ? "1" : "0");
				SteamMatchmaking.SetLobbyMemberData(CurrentLobby, READY_KEY, readyValue);
				// Any ready change also resets START_KEY to "0".
				SteamMatchmaking.SetLobbyMemberData(CurrentLobby, START_KEY, "0");
			}
		}

		/// <summary>
		/// Invites for other app ids are dropped; accepting switches lobbies through
		/// LeaveCurrentLobby then JoinLobby.
		/// </summary>
		private void OnInviteToLobby(LobbyInvite_t param)
		{
			if (param.m_ulGameID != TABG_APPID.m_AppId)
			{
				return;
			}
			LandLog.Log("Invite recieved from: " + param.m_ulSteamIDUser.ToString());
			string friend = SteamFriends.GetFriendPersonaName(new CSteamID(param.m_ulSteamIDUser));
			Action callback = delegate
			{
				LeaveCurrentLobby();
				CSteamID lobbyID = new CSteamID(param.m_ulSteamIDLobby);
				JoinLobby(lobbyID);
			};
			// Without a NotificationHandler the invite is shown nowhere and cannot be accepted.
			if (NotificationHandler.Instance != null)
			{
				NotificationHandler.Instance.AddNotification("Invite from: " + friend, NotificationHandler.NotificationType.YesNo, callback);
			}
		}

		/// <summary>
		/// Handles the binary lobby chat protocol: messages from this user or from a lobby other
		/// than CurrentLobby are skipped, and only chat entries are decoded.
		/// </summary>
		private void OnLobbyChatMessage(LobbyChatMsg_t param)
		{
			CSteamID senderID = new CSteamID(param.m_ulSteamIDUser);
			if (senderID == SteamUser.GetSteamID())
			{
				LandLog.Log("Recieving callback for local message, returning...");
				return;
			}
			if (new CSteamID(param.m_ulSteamIDLobby) != CurrentLobby)
			{
				LandLog.LogError("Recieved lobby message for another lobby, returning...");
				return;
			}
			switch ((EChatEntryType)param.m_eChatEntryType)
			{
			case EChatEntryType.k_EChatEntryTypeChatMsg:
			{
				// At most 60 bytes of the entry are copied; the first byte is read as the
				// SteamLobbyMessageType.
				int maxMessageSize = 60;
				byte[] messageData = new byte[maxMessageSize];
				CSteamID pSteamIDUser;
				EChatEntryType peChatEntryType;
				int lobbyChatEntry = SteamMatchmaking.GetLobbyChatEntry(CurrentLobby, (int)param.m_iChatID, out pSteamIDUser, messageData, maxMessageSize, out peChatEntryType);
				using MemoryStream input = new MemoryStream(messageData);
				using BinaryReader binaryReader = new BinaryReader(input);
				SteamLobbyMessageType messageType = (SteamLobbyMessageType)binaryReader.ReadByte();
				LandLog.Log("Read Lobby Message: " + lobbyChatEntry + " Bytes Data Size: " + messageData.Length + " TYPE: " + messageType);
				switch (messageType)
				{
				// Only non-owners react, and only when the sender is the owner; the scene is
				// reloaded to drop out of matchmaking.
				case SteamLobbyMessageType.CancelMatchmaking:
					if (!IsMaster && senderID == SteamMatchmaking.GetLobbyOwner(CurrentLobby))
					{
						UnityEngine.Object.FindObjectOfType<ReloadScene>().Reload();
					}
					break;
				// Only the lobby owner may direct members to a room; the members clear their ready
				// flag before connecting.
				case SteamLobbyMessageType.JoinedRoom:
				{
					if (senderID == SteamUser.GetSteamID())
					{
						LandLog.Log("Recieving callback for local message, returning...");
						return;
					}
					if (senderID != SteamMatchmaking.GetLobbyOwner(CurrentLobby))
					{
						LandLog.LogError("Recieved room message from a member who is not the lobby owner, returning...");
						return;
					}
					string roomAddress = binaryReader.ReadString();
					ReadyUp(ready: false);
					LandLog.LogError("TODO: Force Join?");
					// An address with exactly one colon is split into host and a ushort port for a
					// direct connection; anything else is passed as a relay code.
					string[] hostAndPort = roomAddress.Split(":");
					if (hostAndPort.Length == 2)
					{
						LandLog.LogError("Force Join via IP: " + roomAddress);
						ServerConnector.Instance.ForceConnectToIP(hostAndPort[0], ushort.Parse(hostAndPort[1]));
					}
					else
					{
						LandLog.LogError("Force Join via Relay Code: " + roomAddress);
						ServerConnector.Instance.ConnectToRelayServer(roomAddress);
					}
					break;
				}
				case SteamLobbyMessageType.RequestStart:
					// Skips the padding byte that GetRequestStartGameData writes after the type.
					binaryReader.ReadByte();
					if (IsMaster)
					{
						LandLog.LogError("TODO: Start Game?");
						MatchmakingHandler.Instance.StartSearch();
					}
					break;
				case SteamLobbyMessageType.Searching:
					if (!IsMaster)
					{
						MatchmakingHandler.Instance.ShowSearching();
					}
					break;
				case SteamLobbyMessageType.RequestCancelMatchmaking:
					if (IsMaster)
					{
						MatchmakingHandler.Instance.CancelSearch();
					}
					break;
				}
				break;
			}
			default:
				LandLog.LogError("Recived unexpected lobbychat message: " + param.m_eChatEntryType);
				break;
			}
		}

		/// <summary>
		/// The owner broadcasts CancelMatchmaking and reloads its own scene; other members only ask
		/// the owner, who cancels on receipt.
		/// </summary>
		public void RequestCancelMatchmaking()
		{
			if (!m_IsActive)
			{
				return;
			}
			if (IsMaster)
			{
				byte[] cancelMatchmakingData = GetCancelMatchmakingData();
				if (SendDataThroughLobby(cancelMatchmakingData))
				{
					LandLog.Log("Successfully sent cancel matchmaking...");
				}
				UnityEngine.Object.FindObjectOfType<ReloadScene>().Reload();
				return;
			}
			byte[] requestCancelMatchmakingData = GetRequestCancelMatchmakingData();
			if (SendDataThroughLobby(requestCancelMatchmakingData))
			{
				LandLog.Log("Successfully requested cancel matchmaking...");
			}
		}

		/// <summary>
		/// The owner starts searching directly; other members send RequestStart, which the owner
		/// acts on in OnLobbyChatMessage.
		/// </summary>
		public void RequestStartGame()
		{
			if (m_IsActive)
			{
				if (IsMaster)
				{
					MatchmakingHandler.Instance.StartSearch();
					return;
				}
				byte[] requestStartGameData = GetRequestStartGameData();
				if (SendDataThroughLobby(requestStartGameData))
				{
					Debug.Log("Successfully requested start game...");
				}
			}
		}

		private byte[] GetRequestCancelMatchmakingData()
		{
			if (!m_IsActive)
			{
				return new byte[0];
			}
			// Two-byte message: the type byte followed by a zero byte that stays from the buffer's
			// initial contents.
			byte[] data = new byte[2];
			using (MemoryStream output = new MemoryStream(data))
			{
				using BinaryWriter binaryWriter = new BinaryWriter(output);
				binaryWriter.Write((byte)SteamLobbyMessageType.RequestCancelMatchmaking);
			}
			return data;
		}

		private byte[] GetCancelMatchmakingData()
		{
			if (!m_IsActive)
			{
				return new byte[0];
			}
			byte[] data = new byte[2];
			using (MemoryStream output = new MemoryStream(data))
			{
				using BinaryWriter binaryWriter = new BinaryWriter(output);
				binaryWriter.Write((byte)SteamLobbyMessageType.CancelMatchmaking);
			}
			return data;
		}

		/// <summary>
		/// Type byte followed by an explicit zero byte, which the receiver skips with ReadByte.
		/// </summary>
		private byte[] GetRequestStartGameData()
		{
			if (!m_IsActive)
			{
				return new byte[0];
			}
			byte[] data = new byte[2];
			using (MemoryStream output = new MemoryStream(data))
			{
				using BinaryWriter binaryWriter = new BinaryWriter(output);
				binaryWriter.Write((byte)SteamLobbyMessageType.RequestStart);
				binaryWriter.Write((byte)0);
			}
			return data;
		}

		/// <summary>
		/// Membership changes for the current lobby trigger a full Refresh through
		/// UpdateLobbyMembers.
		/// </summary>
		private void OnLobbyMembersUpdated(LobbyChatUpdate_t param)
		{
			if (new CSteamID(param.m_ulSteamIDLobby) == CurrentLobby)
			{
				UpdateLobbyMembers();
			}
			else
			{
				LandLog.LogError("Getting update for another lobby!?");
			}
		}

		/// <summary>
		/// Steam raises this for lobby data and member data changes; both rebuild the roster and
		/// revalidate squad mode.
		/// </summary>
		private void OnLobbyMemberDataUpdated(LobbyDataUpdate_t param)
		{
			if (new CSteamID(param.m_ulSteamIDLobby) == CurrentLobby)
			{
				UpdateLobbyMembers();
				UpdateLobbyData();
				m_ServerConnector.ValidateSquadMode();
			}
			else
			{
				LandLog.LogError("Getting Lobbychat update for another lobby!?");
			}
		}

		/// <summary>
		/// Raised when the user chooses to join a lobby from the Steam client; the current lobby is
		/// left before the join.
		/// </summary>
		private void OnLobbyJoinRequest(GameLobbyJoinRequested_t param)
		{
			LandLog.Log("Lobby Join Request! " + param.m_steamIDLobby);
			LeaveCurrentLobby();
			JoinLobby(param.m_steamIDLobby);
		}

		/// <summary>
		/// On success the creator becomes the current lobby's owner, stamps the app version for
		/// joiners to check, and marks itself ready.
		/// </summary>
		private void OnLobbyCreated(LobbyCreated_t param, bool bIOFailure)
		{
			if (bIOFailure)
			{
				LandLog.LogError("BioFail");
			}
			else if (param.m_eResult == EResult.k_EResultOK)
			{
				LandLog.Log("Successfully created A steam Lobby");
				CSteamID lobbyID = new CSteamID(param.m_ulSteamIDLobby);
				UpdateCurrentLobby(lobbyID);
				SteamMatchmaking.SetLobbyData(CurrentLobby, TABG_VERSION_KEY, PhotonLoadBalancingClient.APP_VERSION);
				ReadyUp(ready: true);
			}
			else
			{
				LandLog.Log("Failure creating A steam Lobby " + param.m_eResult);
			}
		}

		private void OnLobbyEnter(LobbyEnter_t param, bool bIOFailure)
		{
			if (bIOFailure)
			{
				LandLog.LogError("BioFail");
				return;
			}
			// A response of 1 is Steam's success value; other responses are ignored without a log.
			if (param.m_EChatRoomEnterResponse == 1)
			{
				LandLog.Log("Successfully Entered A steam Lobby");
				CSteamID lobbyID = new CSteamID(param.m_ulSteamIDLobby);
				UpdateCurrentLobby(lobbyID);
				ReadyUp(ready: true);
				// A version mismatch leaves the lobby right after entering and shows an error
				// message.
				if (!CheckAppVersion(lobbyID))
				{
					LeaveCurrentLobby();
					Singleton<GlobalCanvasSingleton>.Instance.UIMessageBox.QueueMessage(ErrorMessages.INVALID_VERSION_STEAM);
				}
			}
		}

		/// <summary>
		/// A single type byte with no payload; non-owners show the searching state on receipt.
		/// </summary>
		public void SendSearchStatus()
		{
			byte[] data = new byte[1];
			data[0] = (byte)SteamLobbyMessageType.Searching;
			SendDataThroughLobby(data);
		}
	}
}
