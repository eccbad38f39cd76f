// Stand-in for Unity Transport's relay support (Unity.Networking.Transport.Relay): the driver connects to the allocation's relay server.
using System;
using Unity.Services.Relay.Models;

namespace Unity.Networking.Transport.Relay
{
    public struct RelayServerData
    {
        internal NetworkEndPoint m_Endpoint;

        public RelayServerData(JoinAllocation allocation, string connectionType)
        {
            RelayServerEndpoint server = allocation.ServerEndpoints.Find(e => e.ConnectionType == connectionType)
                ?? throw new ArgumentException("No relay server endpoint for connection type " + connectionType);
            m_Endpoint = NetworkEndPoint.Parse(server.Host, (ushort)server.Port);
        }
    }

    public static class RelayParameterExtensions
    {
        public static NetworkSettings WithRelayParameters(this ref NetworkSettings settings, ref RelayServerData serverData, int relayConnectionTimeMS = 3000)
        {
            settings.m_Relay = serverData;
            return settings;
        }
    }
}
