// Stand-in for the Epic Online Services C# SDK's Epic.OnlineServices.Result (EOS_EResult, same numbers).
namespace Epic.OnlineServices
{
    public enum Result
    {
        Success = 0,
        InvalidAuth = 4,
        InvalidParameters = 10,
        NotConfigured = 14,
        AlreadyConfigured = 15,
        NotFound = 18
    }
}
