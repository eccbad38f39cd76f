using Landfall.Network;

/// <summary>
/// The anti-cheat client. Its session runs from BeginSession, once the world state is applied,
/// to EndSession. During it each message from the server's anti-cheat is answered on the
/// anti-cheat data channel with the same bytes, showing the session is alive; messages outside a
/// session are dropped.
/// </summary>
public static class Easy_AC_Client
{
    private static PhotonServerHandler s_ServerHandler;
    private static bool s_SessionActive;

    public static void SetServerHandler(PhotonServerHandler serverHandler)
    {
        s_ServerHandler = serverHandler;
    }

    public static void BeginSession()
    {
        s_SessionActive = true;
    }

    public static void EndSession()
    {
        s_SessionActive = false;
    }

    public static void HandleACMessage(byte[] message)
    {
        if (!s_SessionActive)
        {
            LandLog.Log("Anti-cheat message outside a session, dropped");
            return;
        }
        s_ServerHandler.ClientSendACDataChannelRequest(message);
    }
}
