// Stand-in for Unity Transport 1.x's connections, events, pipelines, settings, endpoints and data streams (Unity.Networking.Transport).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using ENet;
using Unity.Collections;
using Unity.Networking.Transport.Relay;

namespace Unity.Networking.Transport
{
    public struct NetworkConnection
    {
        internal int m_Id;

        public bool IsCreated => m_Id != 0;

        public NetworkEvent.Type PopEvent(NetworkDriver driver, out DataStreamReader stream, out NetworkPipeline pipeline)
        {
            return driver.PopEventForConnection(this, out stream, out pipeline);
        }
    }

    public struct NetworkEvent
    {
        public enum Type : short
        {
            Empty = 0,
            Data,
            Connect,
            Disconnect
        }
    }

    public struct NetworkPipeline
    {
    }

    public struct FragmentationPipelineStage
    {
    }

    public struct ReliableSequencedPipelineStage
    {
    }

    public struct UnreliableSequencedPipelineStage
    {
    }

    public enum NetworkFamily
    {
        Ipv4 = 2
    }

    public struct NetworkEndPoint
    {
        private string m_Address;
        private ushort m_Port;

        public static NetworkEndPoint AnyIpv4 => Parse("0.0.0.0", 0);

        public static NetworkEndPoint Parse(string address, ushort port, NetworkFamily family = NetworkFamily.Ipv4)
        {
            return new NetworkEndPoint { m_Address = address, m_Port = port };
        }

        internal Address ToAddress()
        {
            Address address = default(Address);
            address.SetHost(m_Address);
            address.Port = m_Port;
            return address;
        }
    }

    public struct NetworkSettings
    {
        internal RelayServerData? m_Relay;
    }

    // ENet keeps its own queues and sizes, so these parameters change nothing here.
    public static class BaselibNetworkParameterExtensions
    {
        public static NetworkSettings WithBaselibNetworkInterfaceParameters(this ref NetworkSettings settings, int receiveQueueCapacity = 512, int sendQueueCapacity = 512, uint maximumPayloadSize = 2000)
        {
            return settings;
        }
    }

    public static class FragmentationStageParameterExtensions
    {
        public static NetworkSettings WithFragmentationStageParameters(this ref NetworkSettings settings, int payloadCapacity = 4096)
        {
            return settings;
        }
    }

    // Reads little-endian, from the start of one received message.
    public struct DataStreamReader
    {
        private readonly byte[] m_Data;
        private int m_Offset;

        internal DataStreamReader(byte[] data)
        {
            m_Data = data;
            m_Offset = 0;
        }

        public ushort ReadUShort()
        {
            ushort value = BinaryPrimitives.ReadUInt16LittleEndian(m_Data.AsSpan(m_Offset));
            m_Offset += 2;
            return value;
        }

        public void ReadBytes(NativeArray<byte> array)
        {
            Array.Copy(m_Data, m_Offset, array.m_Array, 0, array.m_Array.Length);
            m_Offset += array.m_Array.Length;
        }
    }

    // Writes little-endian; one that BeginSend refused takes no writes.
    public struct DataStreamWriter
    {
        internal readonly NetworkConnection m_Connection;
        internal readonly List<byte> m_Data;

        internal DataStreamWriter(NetworkConnection connection)
        {
            m_Connection = connection;
            m_Data = new List<byte>();
        }

        public bool WriteUShort(ushort value)
        {
            m_Data?.AddRange(new[] { (byte)value, (byte)(value >> 8) });
            return m_Data != null;
        }

        public bool WriteBytes(NativeArray<byte> value)
        {
            m_Data?.AddRange(value.m_Array);
            return m_Data != null;
        }
    }
}

namespace Unity.Networking.Transport.Utilities
{
    public static class ReliableStageParameterExtensions
    {
        public static NetworkSettings WithReliableStageParameters(this ref NetworkSettings settings, int windowSize = 32)
        {
            return settings;
        }
    }
}
