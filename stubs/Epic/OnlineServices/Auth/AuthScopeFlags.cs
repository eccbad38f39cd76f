// Stand-in for the Epic Online Services C# SDK's Epic.OnlineServices.Auth namespace: src only imports it.
namespace Epic.OnlineServices.Auth
{
    [System.Flags]
    public enum AuthScopeFlags
    {
        NoFlags = 0,
        BasicProfile = 1,
        FriendsList = 2,
        Presence = 4
    }
}
