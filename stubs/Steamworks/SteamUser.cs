// Stand-in for Steamworks.NET's SteamUser (ISteamUser): the local user, auth session tickets, micro-transaction answers.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Steamworks
{
    public static class SteamUser
    {
        internal static readonly Dictionary<uint, byte[]> s_Tickets = new Dictionary<uint, byte[]>();
        internal static bool s_MicroTxnAuthorized;
        private static uint s_LastTicket;

        // STEAM_USER_ID names the local user's 64-bit id.
        public static CSteamID GetSteamID()
        {
            return new CSteamID(ulong.TryParse(Environment.GetEnvironmentVariable("STEAM_USER_ID"), out ulong id) ? id : 76561198000000001ul);
        }

        // A ticket is the user's id (8 bytes, little-endian) and 24 random bytes; it stays valid until cancelled.
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            byte[] ticket = new byte[32];
            BitConverter.TryWriteBytes(ticket.AsSpan(0, 8), GetSteamID().m_SteamID);
            RandomNumberGenerator.Fill(ticket.AsSpan(8));
            Array.Copy(ticket, pTicket, ticket.Length);
            pcbTicket = (uint)ticket.Length;
            s_Tickets[++s_LastTicket] = ticket;
            return new HAuthTicket(s_LastTicket);
        }

        public static void CancelAuthTicket(HAuthTicket hAuthTicket)
        {
            s_Tickets.Remove(hAuthTicket.m_HAuthTicket);
        }

        // Steam's web API side (AuthenticateUserTicket), for the stand-ins of services that take a ticket:
        // the id of the user whose live ticket this is (hex as sent), or 0.
        internal static ulong AuthenticateUserTicket(string hexTicket)
        {
            foreach (byte[] ticket in s_Tickets.Values)
            {
                if (Convert.ToHexString(ticket).Equals(hexTicket, StringComparison.OrdinalIgnoreCase))
                {
                    return BitConverter.ToUInt64(ticket, 0);
                }
            }
            return 0;
        }

        // Steam's web API side (InitTxn), for the store stand-in: the overlay asks the user, whose answer
        // comes back as MicroTxnAuthorizationResponse_t and is returned.
        internal static bool InitTxn(ulong orderId)
        {
            SteamAPI.Post(new MicroTxnAuthorizationResponse_t { m_ulOrderID = orderId, m_bAuthorized = (byte)(s_MicroTxnAuthorized ? 1 : 0) });
            return s_MicroTxnAuthorized;
        }

        // Test-only: the user authorizes (true) or declines the micro-transactions asked from now on
        // (declines by default and again after SteamAPI.Shutdown).
        public static void SetMicroTxnAuthorized(bool authorized)
        {
            s_MicroTxnAuthorized = authorized;
        }
    }
}
