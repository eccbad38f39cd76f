// Stand-in for Steamworks.NET's SteamFriends (ISteamFriends): persona names; the user has no friends.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamFriends
    {
        // Names of the other users met in lobbies.
        internal static readonly Dictionary<ulong, string> s_Names = new Dictionary<ulong, string>();

        // STEAM_USER_NAME names the local user.
        public static string GetPersonaName()
        {
            // Read from the environment here; Steam returns the logged-in user's profile name.
            string name = Environment.GetEnvironmentVariable("STEAM_USER_NAME");
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamUser.GetSteamID())
            {
                return GetPersonaName();
            }
            return s_Names.TryGetValue(steamIDFriend.m_SteamID, out string name) ? name : "[unknown]";
        }

        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            return 0;
        }

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return new CSteamID(0);
        }

        public static bool GetFriendGamePlayed(CSteamID steamIDFriend, out FriendGameInfo_t pFriendGameInfo)
        {
            pFriendGameInfo = default(FriendGameInfo_t);
            return false;
        }
    }
}
