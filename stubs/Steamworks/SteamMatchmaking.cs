// Stand-in for Steamworks.NET's SteamMatchmaking (ISteamMatchmaking): lobbies, their data, member data and chat, in process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamMatchmaking
    {
        internal sealed class Lobby
        {
            public CSteamID Id;
            public CSteamID Owner;
            public int MaxMembers;
            public bool Joinable = true;
            public readonly List<CSteamID> Members = new List<CSteamID>();
            public readonly Dictionary<string, string> Data = new Dictionary<string, string>();
            public readonly Dictionary<(ulong, string), string> MemberData = new Dictionary<(ulong, string), string>();
            public readonly List<(CSteamID sender, byte[] body)> Chat = new List<(CSteamID, byte[])>();
        }

        internal static readonly List<Lobby> s_Lobbies = new List<Lobby>();
        private static uint s_LastLobby;

        private static Lobby Find(CSteamID id) => s_Lobbies.Find(l => l.Id == id);

        private static bool IsIn(Lobby lobby) => lobby != null && lobby.Members.Contains(SteamUser.GetSteamID());

        private static bool IsOwner(Lobby lobby) => IsIn(lobby) && lobby.Owner == SteamUser.GetSteamID();

        // A new lobby with its owner as its one member.
        private static Lobby NewLobby(CSteamID owner, int maxMembers)
        {
            Lobby lobby = new Lobby { Id = new CSteamID(CSteamID.LobbyBase | ++s_LastLobby), Owner = owner, MaxMembers = maxMembers };
            lobby.Members.Add(owner);
            s_Lobbies.Add(lobby);
            return lobby;
        }

        // STEAM_LOBBY_EXTRA_MEMBER, when set, names a second user who enters each lobby created.
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            Lobby lobby = NewLobby(SteamUser.GetSteamID(), cMaxMembers);
            // Only LobbyCreated_t is posted here, whereas Steam also sends LobbyEnter_t because
            // the creator joins its own lobby.
            SteamAPICall_t call = SteamAPI.PostCallResult(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = lobby.Id.m_SteamID });
            // eLobbyType is ignored here, though in Steam it decides who can find and join the
            // lobby.
            string extra = Environment.GetEnvironmentVariable("STEAM_LOBBY_EXTRA_MEMBER");
            if (!string.IsNullOrEmpty(extra))
            {
                AddTestLobbyMember(extra);
            }
            return call;
        }

        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            Lobby lobby = Find(steamIDLobby);
            uint response = lobby == null ? 2u : IsIn(lobby) ? 1u : !lobby.Joinable ? 3u : lobby.Members.Count >= lobby.MaxMembers ? 4u : 1u;
            if (response == 1 && !IsIn(lobby))
            {
                lobby.Members.Add(SteamUser.GetSteamID());
            }
            return SteamAPI.PostCallResult(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_EChatRoomEnterResponse = response });
        }

        // The last to leave ends the lobby; an owner who leaves hands it to the next member.
        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            Lobby lobby = Find(steamIDLobby);
            CSteamID local = SteamUser.GetSteamID();
            if (lobby == null || !lobby.Members.Remove(local))
            {
                return;
            }
            foreach ((ulong, string) key in lobby.MemberData.Keys.Where(k => k.Item1 == local.m_SteamID).ToList())
            {
                lobby.MemberData.Remove(key);
            }
            if (lobby.Members.Count == 0)
            {
                s_Lobbies.Remove(lobby);
            }
            else if (lobby.Owner == local)
            {
                lobby.Owner = lobby.Members[0];
            }
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey)
        {
            return Find(steamIDLobby) is Lobby lobby && lobby.Data.TryGetValue(pchKey, out string value) ? value : "";
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Lobby lobby = Find(steamIDLobby);
            if (!IsOwner(lobby))
            {
                return false;
            }
            lobby.Data[pchKey] = pchValue;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID });
            return true;
        }

        public static string GetLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, string pchKey)
        {
            Lobby lobby = Find(steamIDLobby);
            return IsIn(lobby) && lobby.MemberData.TryGetValue((steamIDUser.m_SteamID, pchKey), out string value) ? value : "";
        }

        public static void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            Lobby lobby = Find(steamIDLobby);
            if (IsIn(lobby))
            {
                SetMemberData(lobby, SteamUser.GetSteamID(), pchKey, pchValue);
            }
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby)
        {
            Lobby lobby = Find(steamIDLobby);
            return IsIn(lobby) ? lobby.Owner : new CSteamID(0);
        }

        public static int GetNumLobbyMembers(CSteamID steamIDLobby)
        {
            Lobby lobby = Find(steamIDLobby);
            return IsIn(lobby) ? lobby.Members.Count : 0;
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember)
        {
            Lobby lobby = Find(steamIDLobby);
            return IsIn(lobby) && iMember >= 0 && iMember < lobby.Members.Count ? lobby.Members[iMember] : new CSteamID(0);
        }

        public static bool SetLobbyJoinable(CSteamID steamIDLobby, bool bLobbyJoinable)
        {
            Lobby lobby = Find(steamIDLobby);
            if (!IsOwner(lobby))
            {
                return false;
            }
            lobby.Joinable = bLobbyJoinable;
            return true;
        }

        // The invite goes to the invitee's own client; nothing comes back to this one.
        public static bool InviteUserToLobby(CSteamID steamIDLobby, CSteamID steamIDInvitee)
        {
            return IsIn(Find(steamIDLobby));
        }

        // Every member gets the message as LobbyChatMsg_t, the sender included.
        public static bool SendLobbyChatMsg(CSteamID steamIDLobby, byte[] pvMsgBody, int cubMsgBody)
        {
            Lobby lobby = Find(steamIDLobby);
            if (!IsIn(lobby))
            {
                return false;
            }
            // Steam limits a chat message to about 4 KB, but this stub accepts any length.
            Chat(lobby, SteamUser.GetSteamID(), pvMsgBody, cubMsgBody);
            return true;
        }

        public static int GetLobbyChatEntry(CSteamID steamIDLobby, int iChatID, out CSteamID pSteamIDUser, byte[] pvData, int cubData, out EChatEntryType peChatEntryType)
        {
            Lobby lobby = Find(steamIDLobby);
            if (!IsIn(lobby) || iChatID < 0 || iChatID >= lobby.Chat.Count)
            {
                pSteamIDUser = new CSteamID(0);
                peChatEntryType = EChatEntryType.k_EChatEntryTypeInvalid;
                return 0;
            }
            (CSteamID sender, byte[] body) = lobby.Chat[iChatID];
            int length = Math.Min(body.Length, cubData);
            Array.Copy(body, pvData, length);
            pSteamIDUser = sender;
            peChatEntryType = EChatEntryType.k_EChatEntryTypeChatMsg;
            return length;
        }

        // Test-only (and STEAM_LOBBY_EXTRA_MEMBER): a second user of this name enters the lobby the local user is in.
        public static CSteamID AddTestLobbyMember(string name)
        {
            Lobby lobby = s_Lobbies.FindLast(IsIn);
            CSteamID member = TestUser(name);
            lobby.Members.Add(member);
            SteamAPI.Post(new LobbyChatUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID, m_rgfChatMemberStateChange = 1 });
            return member;
        }

        // Test-only: a user of this name owns a lobby holding this lobby data, and the local user picks
        // "Join game" on them in the overlay (GameLobbyJoinRequested_t); returns that user.
        public static CSteamID AddTestLobbyJoinRequest(string ownerName, string key, string value)
        {
            Lobby lobby = NewLobby(TestUser(ownerName), 4);
            lobby.Data[key] = value;
            SteamAPI.Post(new GameLobbyJoinRequested_t { m_steamIDLobby = lobby.Id });
            return lobby.Owner;
        }

        private static CSteamID TestUser(string name)
        {
            ulong id = SteamFriends.s_Names.FirstOrDefault(p => p.Value == name).Key;
            if (id == 0)
            {
                id = CSteamID.IndividualBase | (0xF0000000u + (uint)SteamFriends.s_Names.Count);
                SteamFriends.s_Names[id] = name;
            }
            return new CSteamID(id);
        }

        // Test-only: that member sets its own member data in the lobby shared with the local user.
        public static void SetTestLobbyMemberData(CSteamID member, string key, string value)
        {
            SetMemberData(SharedLobby(member), member, key, value);
        }

        // Test-only: that member sends a chat message to the lobby shared with the local user.
        public static void SendTestLobbyChatMsg(CSteamID member, byte[] body)
        {
            Chat(SharedLobby(member), member, body, body.Length);
        }

        private static Lobby SharedLobby(CSteamID member) => s_Lobbies.FindLast(l => IsIn(l) && l.Members.Contains(member));

        private static void SetMemberData(Lobby lobby, CSteamID member, string key, string value)
        {
            lobby.MemberData[(member.m_SteamID, key)] = value;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = lobby.Id.m_SteamID });
        }

        private static void Chat(Lobby lobby, CSteamID sender, byte[] body, int length)
        {
            lobby.Chat.Add((sender, body.Take(length).ToArray()));
            SteamAPI.Post(new LobbyChatMsg_t
            {
                m_ulSteamIDLobby = lobby.Id.m_SteamID,
                m_ulSteamIDUser = sender.m_SteamID,
                m_eChatEntryType = (byte)EChatEntryType.k_EChatEntryTypeChatMsg,
                m_iChatID = (uint)(lobby.Chat.Count - 1)
            });
        }
    }
}
