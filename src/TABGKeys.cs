/// <summary>
/// PlayerPrefs keys of the game's own settings.
/// </summary>
public static class TABGKeys
{
    public static readonly string MATCHMODE_KEY = "MatchMode";
}
