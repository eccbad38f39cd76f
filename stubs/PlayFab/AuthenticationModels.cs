// Stand-in for the PlayFab SDK's PlayFab.AuthenticationModels.
using PlayFab.SharedModels;

namespace PlayFab.AuthenticationModels
{
    public class GetEntityTokenRequest : PlayFabRequestCommon
    {
    }

    public class GetEntityTokenResponse : PlayFabResultCommon
    {
    }
}
