// Stand-in for the PlayFab SDK's PlayFab.DataModels (entity objects).
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.DataModels
{
    public class EntityKey
    {
        public string Id;
        public string Type;
    }

    public class GetObjectsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class GetObjectsResponse : PlayFabResultCommon
    {
        public Dictionary<string, ObjectResult> Objects;
    }

    public class ObjectResult
    {
        public object DataObject;
    }
}
