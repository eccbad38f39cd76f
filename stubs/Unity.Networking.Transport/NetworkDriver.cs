// Stand-in for Unity Transport 1.x's NetworkDriver (Unity.Networking.Transport), carried by the ENet stand-in: each message
// goes as one reliable ENet packet on channel 0 holding the bytes written between BeginSend and EndSend, and each packet
// received is one Data event.
using System;
using System.Collections.Generic;
using ENet;
using Unity.Jobs;
using Unity.Networking.Transport.Relay;

namespace Unity.Networking.Transport
{
    public struct NetworkDriver
    {
        private sealed class Connection
        {
            public Peer Peer;
            public bool Closed;
            public readonly Queue<(NetworkEvent.Type type, byte[] data)> Events = new Queue<(NetworkEvent.Type, byte[])>();
        }

        private sealed class State
        {
            public Host Host;
            public RelayServerData? Relay;
            // A connection's id is its index here plus one.
            public readonly List<Connection> Connections = new List<Connection>();
        }

        private State m_State;

        public static NetworkDriver Create(NetworkSettings settings)
        {
            Library.Initialize();
            Host host = new Host();
            host.Create();
            return new NetworkDriver { m_State = new State { Host = host, Relay = settings.m_Relay } };
        }

        // Every pipeline is delivered reliably and in order by ENet.
        public NetworkPipeline CreatePipeline(params Type[] stages)
        {
            return default(NetworkPipeline);
        }

        public int Bind(NetworkEndPoint endpoint)
        {
            Host host = new Host();
            try
            {
                host.Create(endpoint.ToAddress(), 1);
            }
            catch (InvalidOperationException)
            {
                return -1;
            }
            m_State.Host.Dispose();
            m_State.Host = host;
            return 0;
        }

        // Through a relay the connection goes to the relay server, whatever endpoint is given.
        public NetworkConnection Connect(NetworkEndPoint endpoint)
        {
            if (m_State.Relay is RelayServerData relay)
            {
                endpoint = relay.m_Endpoint;
            }
            m_State.Connections.Add(new Connection { Peer = m_State.Host.Connect(endpoint.ToAddress()) });
            return new NetworkConnection { m_Id = m_State.Connections.Count };
        }

        // A connection closed here gets no Disconnect event and loses what it had not popped.
        public int Disconnect(NetworkConnection con)
        {
            Connection connection = Find(con);
            if (connection == null || connection.Closed)
            {
                return -1;
            }
            connection.Peer.Disconnect(0);
            connection.Closed = true;
            connection.Events.Clear();
            return 0;
        }

        // Sends what was queued and takes in what arrived.
        public JobHandle ScheduleUpdate(JobHandle dependency = default(JobHandle))
        {
            while (m_State.Host.Service(0, out Event netEvent) > 0)
            {
                Connection connection = m_State.Connections.Find(c => !c.Closed && c.Peer.NativeData == netEvent.Peer.NativeData);
                switch (netEvent.Type)
                {
                    case EventType.Connect:
                        connection?.Events.Enqueue((NetworkEvent.Type.Connect, null));
                        break;
                    case EventType.Receive:
                        byte[] data = new byte[netEvent.Packet.Length];
                        netEvent.Packet.CopyTo(data);
                        netEvent.Packet.Dispose();
                        connection?.Events.Enqueue((NetworkEvent.Type.Data, data));
                        break;
                    case EventType.Disconnect:
                    case EventType.Timeout:
                        if (connection != null)
                        {
                            connection.Closed = true;
                            connection.Events.Enqueue((NetworkEvent.Type.Disconnect, null));
                        }
                        break;
                }
            }
            return default(JobHandle);
        }

        public NetworkEvent.Type PopEventForConnection(NetworkConnection con, out DataStreamReader reader, out NetworkPipeline pipeline)
        {
            reader = default(DataStreamReader);
            pipeline = default(NetworkPipeline);
            Connection connection = Find(con);
            if (connection == null || connection.Events.Count == 0)
            {
                return NetworkEvent.Type.Empty;
            }
            (NetworkEvent.Type type, byte[] data) = connection.Events.Dequeue();
            if (data != null)
            {
                reader = new DataStreamReader(data);
            }
            return type;
        }

        public int BeginSend(NetworkPipeline pipe, NetworkConnection id, out DataStreamWriter writer, int requiredPayloadSize = 0)
        {
            if (Find(id) == null)
            {
                writer = default(DataStreamWriter);
                return -1;
            }
            writer = new DataStreamWriter(id);
            return 0;
        }

        // Returns the bytes sent, or -3 when the connection is not open.
        public int EndSend(DataStreamWriter writer)
        {
            Connection connection = Find(writer.m_Connection);
            if (connection == null || writer.m_Data == null)
            {
                return -1;
            }
            Packet packet = default(Packet);
            packet.Create(writer.m_Data.ToArray(), PacketFlags.Reliable);
            bool sent = !connection.Closed && connection.Peer.Send(0, ref packet);
            packet.Dispose();
            return sent ? writer.m_Data.Count : -3;
        }

        private Connection Find(NetworkConnection con)
        {
            return con.m_Id > 0 && con.m_Id <= m_State.Connections.Count ? m_State.Connections[con.m_Id - 1] : null;
        }
    }
}
