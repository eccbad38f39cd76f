using Landfall.Network;

/// <summary>
/// Texts of the message box errors.
/// </summary>
public static class ErrorMessages
{
    public const string FAILED_PLAYFAB_LOGIN = "Could not log in to the Landfall servers. The game will now quit.";
    public const string INVALID_VERSION_STEAM = "Could not join the lobby: it runs another version of the game.";
    public const string STEAM_UNINITIALIZED = "Steam is not running. Start Steam and then the game.";

    public static readonly string DISCONNECTED_BY_SERVER = "Disconnected by the server.";
    public static readonly string INTERNAL_SERVER_ERROR = "Internal server error.";

    /// <summary>
    /// Names the result of the failed token fetch, which ServerConnector keeps in LastTokenError.
    /// </summary>
    public static string EPIC_TOKEN_ERROR => "Could not get an Epic token: " + ServerConnector.Instance.LastTokenError;
}
