// Stand-in for the Epic Online Services C# SDK's Epic.OnlineServices.Platform.PlatformInterface: in-process, callbacks run from Tick.
using System;
using System.Collections.Generic;
using Epic.OnlineServices.Connect;

namespace Epic.OnlineServices.Platform
{
    public struct InitializeOptions
    {
        public Utf8String ProductName { get; set; }

        public Utf8String ProductVersion { get; set; }
    }

    public struct ClientCredentials
    {
        public Utf8String ClientId { get; set; }

        public Utf8String ClientSecret { get; set; }
    }

    public struct Options
    {
        public Utf8String ProductId { get; set; }

        public Utf8String SandboxId { get; set; }

        public Utf8String DeploymentId { get; set; }

        public ClientCredentials ClientCredentials { get; set; }
    }

    public sealed class PlatformInterface
    {
        private static bool s_initialized;

        private readonly Queue<Action> m_pending = new Queue<Action>();
        private readonly ConnectInterface m_connect;

        private PlatformInterface(Options options)
        {
            m_connect = new ConnectInterface(this, options);
        }

        /// <summary>
        /// Options are ignored here, while the SDK requires a non-empty ProductName and
        /// ProductVersion.
        /// </summary>
        public static Result Initialize(ref InitializeOptions options)
        {
            if (s_initialized)
            {
                return Result.AlreadyConfigured;
            }
            s_initialized = true;
            return Result.Success;
        }

        // As in the SDK, there is no platform before Initialize.
        public static PlatformInterface Create(ref Options options)
        {
            return s_initialized ? new PlatformInterface(options) : null;
        }

        public ConnectInterface GetConnectInterface()
        {
            return m_connect;
        }

        internal void Queue(Action callback)
        {
            m_pending.Enqueue(callback);
        }

        // Completion callbacks run here, on the caller's thread, as the SDK does.
        public void Tick()
        {
            for (int n = m_pending.Count; n > 0; n--)
            {
                m_pending.Dequeue()();
            }
        }
    }
}
