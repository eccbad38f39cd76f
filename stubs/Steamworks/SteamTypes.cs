// Stand-in for Steamworks.NET's ids, enums and callback structs (Steamworks namespace).
using System;

namespace Steamworks
{
    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public static bool operator ==(AppId_t x, AppId_t y) => x.m_AppId == y.m_AppId;
        public static bool operator !=(AppId_t x, AppId_t y) => x.m_AppId != y.m_AppId;
        public bool Equals(AppId_t other) => m_AppId == other.m_AppId;
        public override bool Equals(object obj) => obj is AppId_t other && Equals(other);
        public override int GetHashCode() => m_AppId.GetHashCode();
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public AppId_t AppID() => new AppId_t((uint)(m_GameID & 0xFFFFFFul));
    }

    // Bits 0-31 account id, 32-51 instance, 52-55 account type, 56-63 universe.
    public struct CSteamID : IEquatable<CSteamID>
    {
        internal const ulong IndividualBase = 0x0110000100000000ul;
        // Universe public, account type chat, instance flags lobby and matchmaking lobby.
        internal const ulong LobbyBase = 0x0186000000000000ul;

        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        private uint AccountID => (uint)m_SteamID;
        private uint Instance => (uint)(m_SteamID >> 32) & 0xFFFFF;
        private int AccountType => (int)(m_SteamID >> 52) & 0xF;
        private int Universe => (int)(m_SteamID >> 56);

        public bool IsLobby() => AccountType == 8 && (Instance & 0x40000) != 0;

        public bool IsValid()
        {
            if (AccountType <= 0 || AccountType >= 11 || Universe <= 0 || Universe >= 5)
            {
                return false;
            }
            if (AccountType == 1 && (AccountID == 0 || Instance > 4))
            {
                return false;
            }
            if (AccountType == 7 && (AccountID == 0 || Instance != 0))
            {
                return false;
            }
            return AccountType != 3 || AccountID != 0;
        }

        public override string ToString() => m_SteamID.ToString();
        public static bool operator ==(CSteamID x, CSteamID y) => x.m_SteamID == y.m_SteamID;
        public static bool operator !=(CSteamID x, CSteamID y) => x.m_SteamID != y.m_SteamID;
        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object obj) => obj is CSteamID other && Equals(other);
        public override int GetHashCode() => m_SteamID.GetHashCode();
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }

    public struct HAuthTicket
    {
        public uint m_HAuthTicket;

        public HAuthTicket(uint value)
        {
            m_HAuthTicket = value;
        }
    }

    public enum EResult
    {
        k_EResultOK = 1
    }

    public enum ELobbyType
    {
        k_ELobbyTypePrivate = 0
    }

    public enum EFriendFlags
    {
        k_EFriendFlagImmediate = 0x04
    }

    public enum EChatEntryType
    {
        k_EChatEntryTypeInvalid = 0,
        k_EChatEntryTypeChatMsg = 1
    }

    public struct FriendGameInfo_t
    {
        public CGameID m_gameID;
    }

    public struct GetAuthSessionTicketResponse_t
    {
    }

    public struct MicroTxnAuthorizationResponse_t
    {
        public ulong m_ulOrderID;
        public byte m_bAuthorized;
    }

    public struct GameLobbyJoinRequested_t
    {
        public CSteamID m_steamIDLobby;
    }

    public struct LobbyInvite_t
    {
        public ulong m_ulSteamIDUser;
        public ulong m_ulSteamIDLobby;
        public ulong m_ulGameID;
    }

    public struct LobbyCreated_t
    {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    // m_EChatRoomEnterResponse: 1 success, 2 lobby doesn't exist, 3 not allowed, 4 full.
    public struct LobbyEnter_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_EChatRoomEnterResponse;
    }

    /// <summary>
    /// Steam's struct also carries m_ulSteamIDMember and m_bSuccess, which this stub lacks, so
    /// lobby-data and member-data updates look the same here.
    /// </summary>
    public struct LobbyDataUpdate_t
    {
        public ulong m_ulSteamIDLobby;
    }

    // m_rgfChatMemberStateChange: 1 entered, 2 left.
    public struct LobbyChatUpdate_t
    {
        public ulong m_ulSteamIDLobby;
        public uint m_rgfChatMemberStateChange;
    }

    public struct LobbyChatMsg_t
    {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDUser;
        public byte m_eChatEntryType;
        public uint m_iChatID;
    }
}
