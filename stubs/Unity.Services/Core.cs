// Stand-in for Unity Gaming Services Core (Unity.Services.Core): initialization of the services, in process.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initializing,
        Initialized
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static string ExternalUserId { get; set; }

        public static Task InitializeAsync()
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}
