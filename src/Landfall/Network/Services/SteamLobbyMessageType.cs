namespace Landfall.Network.Services
{
    /// <summary>
    /// The leading type byte of a Steam lobby chat message, as ClientSteamLobby writes it.
    /// </summary>
    public enum SteamLobbyMessageType : byte
    {
        JoinedRoom = 1,
        RequestStart = 3,
        Searching = 4,
        RequestCancelMatchmaking = 5,
        CancelMatchmaking = 6
    }
}
