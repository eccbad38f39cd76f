// Stand-in for the Epic Online Services C# SDK's Epic.OnlineServices.ExternalCredentialType (EOS_EExternalCredentialType).
namespace Epic.OnlineServices
{
    public enum ExternalCredentialType
    {
        Epic = 0,
        SteamSessionTicket = 18
    }
}
