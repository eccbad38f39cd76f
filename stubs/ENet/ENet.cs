// Stand-in for ENet-CSharp (namespace ENet): its managed API, handing on to the native library in Native.cs.
using System;
using System.Net;
using System.Runtime.InteropServices;
using ENet.Native;

namespace ENet
{
    // ENet 1.3 reports a timeout as Disconnect, so Timeout never arrives from it.
    public enum EventType
    {
        None = 0,
        Connect = 1,
        Disconnect = 2,
        Receive = 3,
        Timeout = 4
    }

    [Flags]
    public enum PacketFlags
    {
        None = 0,
        /// <summary>
        /// Only Reliable exists here. ENet-CSharp's PacketFlags also has Unsequenced, NoAllocate
        /// and other flags.
        /// </summary>
        Reliable = 1 << 0
    }

    public static class Library
    {
        public static bool Initialize()
        {
            return NativeMethods.enet_initialize() == 0;
        }

        public static void Deinitialize()
        {
            NativeMethods.enet_deinitialize();
        }
    }

    public struct Address
    {
        internal ENetAddress nativeAddress;

        public ushort Port
        {
            get { return nativeAddress.port; }
            set { nativeAddress.port = value; }
        }

        public bool SetHost(string hostName)
        {
            if (hostName == null)
                throw new ArgumentNullException(nameof(hostName));
            return NativeMethods.enet_address_set_host(ref nativeAddress, hostName) == 0;
        }
    }

    public struct Event
    {
        private ENetEvent nativeEvent;

        internal Event(ENetEvent nativeEvent)
        {
            this.nativeEvent = nativeEvent;
        }

        public EventType Type => (EventType)nativeEvent.type;
        public Peer Peer => new Peer(nativeEvent.peer);
        public byte ChannelID => nativeEvent.channelID;
        public uint Data => nativeEvent.data;
        public Packet Packet => new Packet(nativeEvent.packet);
    }

    public struct Packet : IDisposable
    {
        private IntPtr nativePacket;

        internal Packet(IntPtr packet)
        {
            nativePacket = packet;
        }

        internal IntPtr NativeData => nativePacket;

        public unsafe int Length => (int)((ENetPacket*)Checked())->dataLength;

        public void Create(byte[] data, PacketFlags flags)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            nativePacket = NativeMethods.enet_packet_create(data, (UIntPtr)data.Length, (uint)flags);
        }

        public unsafe void CopyTo(byte[] destination)
        {
            Marshal.Copy(((ENetPacket*)Checked())->data, destination, 0, Length);
        }

        // Like ENet-CSharp's enet_packet_dispose: a packet still queued for sending belongs to ENet.
        public unsafe void Dispose()
        {
            if (nativePacket != IntPtr.Zero && ((ENetPacket*)nativePacket)->referenceCount == UIntPtr.Zero)
                NativeMethods.enet_packet_destroy(nativePacket);
            nativePacket = IntPtr.Zero;
        }

        private IntPtr Checked()
        {
            if (nativePacket == IntPtr.Zero)
                throw new InvalidOperationException("Packet not created");
            return nativePacket;
        }
    }

    public struct Peer
    {
        private IntPtr nativePeer;

        internal Peer(IntPtr peer)
        {
            nativePeer = peer;
        }

        public IntPtr NativeData => nativePeer;
        public bool IsSet => nativePeer != IntPtr.Zero;
        /// <summary>
        /// Here IP reads only the IPv4 host field. ENet-CSharp gets the address string from its
        /// native library, IPv6 included.
        /// </summary>
        public unsafe string IP => new IPAddress(((ENetPeerHead*)Checked())->address.host).ToString();
        public unsafe ushort Port => ((ENetPeerHead*)Checked())->address.port;

        public bool Send(byte channelID, ref Packet packet)
        {
            return NativeMethods.enet_peer_send(Checked(), channelID, packet.NativeData) == 0;
        }

        public void Disconnect(uint data)
        {
            NativeMethods.enet_peer_disconnect(Checked(), data);
        }

        public void DisconnectLater(uint data)
        {
            NativeMethods.enet_peer_disconnect_later(Checked(), data);
        }

        private IntPtr Checked()
        {
            if (nativePeer == IntPtr.Zero)
                throw new InvalidOperationException("Peer not created");
            return nativePeer;
        }
    }

    public class Host : IDisposable
    {
        private IntPtr nativeHost;

        public bool IsSet => nativeHost != IntPtr.Zero;

        // A client host: no address, one peer, every channel.
        public void Create()
        {
            Created(NativeMethods.enet_host_create(IntPtr.Zero, (UIntPtr)1, UIntPtr.Zero, 0, 0));
        }

        public void Create(Address address, int peerLimit)
        {
            Created(NativeMethods.enet_host_create(ref address.nativeAddress, (UIntPtr)peerLimit, UIntPtr.Zero, 0, 0));
        }

        public Peer Connect(Address address)
        {
            IntPtr peer = NativeMethods.enet_host_connect(Checked(), ref address.nativeAddress, UIntPtr.Zero, 0);
            if (peer == IntPtr.Zero)
                throw new InvalidOperationException("Host connect call failed");
            return new Peer(peer);
        }

        public int CheckEvents(out Event @event)
        {
            int result = NativeMethods.enet_host_check_events(Checked(), out ENetEvent nativeEvent);
            @event = result > 0 ? new Event(nativeEvent) : default;
            return result;
        }

        public int Service(int timeout, out Event @event)
        {
            if (timeout < 0)
                throw new ArgumentOutOfRangeException(nameof(timeout));
            int result = NativeMethods.enet_host_service(Checked(), out ENetEvent nativeEvent, (uint)timeout);
            @event = result > 0 ? new Event(nativeEvent) : default;
            return result;
        }

        public void Flush()
        {
            NativeMethods.enet_host_flush(Checked());
        }

        public void Dispose()
        {
            if (nativeHost != IntPtr.Zero)
                NativeMethods.enet_host_destroy(nativeHost);
            nativeHost = IntPtr.Zero;
        }

        private void Created(IntPtr host)
        {
            if (host == IntPtr.Zero)
                throw new InvalidOperationException("Host creation call failed");
            nativeHost = host;
        }

        private IntPtr Checked()
        {
            if (nativeHost == IntPtr.Zero)
                throw new InvalidOperationException("Host not created");
            return nativeHost;
        }
    }
}
