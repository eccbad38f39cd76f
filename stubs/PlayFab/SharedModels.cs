// Stand-in for the PlayFab SDK's PlayFab.SharedModels (base classes of every request and result).
using System.Text.Json;

namespace PlayFab.SharedModels
{
    public class PlayFabBaseModel
    {
        public string ToJson()
        {
            return JsonSerializer.Serialize(this, GetType(), new JsonSerializerOptions { IncludeFields = true });
        }
    }

    public class PlayFabRequestCommon : PlayFabBaseModel
    {
    }

    public class PlayFabResultCommon : PlayFabBaseModel
    {
    }
}
