// Stand-in for ENet-CSharp's native layer (ENet.Native): P/Invoke into Debian's ENet 1.3 library (libenet7).
using System;
using System.Runtime.InteropServices;

namespace ENet.Native
{
    // Struct layouts of ENet 1.3.17 (enet/enet.h) as they fall on 64-bit Linux.
    [StructLayout(LayoutKind.Sequential)]
    internal struct ENetAddress
    {
        public uint host; // IPv4, network byte order
        public ushort port;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ENetEvent
    {
        public int type; // 0 none, 1 connect, 2 disconnect (timeouts too), 3 receive
        public IntPtr peer;
        public byte channelID;
        public uint data;
        public IntPtr packet;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ENetPacket
    {
        public UIntPtr referenceCount;
        public uint flags;
        public IntPtr data;
        public UIntPtr dataLength;
        public IntPtr freeCallback;
        public IntPtr userData;
    }

    // The leading fields of ENetPeer, up to its address.
    [StructLayout(LayoutKind.Sequential)]
    internal struct ENetPeerHead
    {
        public IntPtr dispatchNext;
        public IntPtr dispatchPrevious;
        public IntPtr host;
        public ushort outgoingPeerID;
        public ushort incomingPeerID;
        public uint connectID;
        public byte outgoingSessionID;
        public byte incomingSessionID;
        public ENetAddress address;
    }

    internal static class NativeMethods
    {
        /// <summary>
        /// ENet-CSharp loads its own build under the name enet. This stub binds the system's ENet
        /// 1.3 by its soname.
        /// </summary>
        private const string LibraryName = "libenet.so.7";

        [DllImport(LibraryName)] public static extern int enet_initialize();
        [DllImport(LibraryName)] public static extern void enet_deinitialize();
        [DllImport(LibraryName)] public static extern int enet_address_set_host(ref ENetAddress address, string hostName);
        [DllImport(LibraryName)] public static extern IntPtr enet_host_create(ref ENetAddress address, UIntPtr peerCount, UIntPtr channelLimit, uint incomingBandwidth, uint outgoingBandwidth);
        [DllImport(LibraryName)] public static extern IntPtr enet_host_create(IntPtr address, UIntPtr peerCount, UIntPtr channelLimit, uint incomingBandwidth, uint outgoingBandwidth);
        [DllImport(LibraryName)] public static extern void enet_host_destroy(IntPtr host);
        [DllImport(LibraryName)] public static extern IntPtr enet_host_connect(IntPtr host, ref ENetAddress address, UIntPtr channelCount, uint data);
        [DllImport(LibraryName)] public static extern int enet_host_check_events(IntPtr host, out ENetEvent @event);
        [DllImport(LibraryName)] public static extern int enet_host_service(IntPtr host, out ENetEvent @event, uint timeout);
        [DllImport(LibraryName)] public static extern void enet_host_flush(IntPtr host);
        [DllImport(LibraryName)] public static extern IntPtr enet_packet_create(byte[] data, UIntPtr dataLength, uint flags);
        [DllImport(LibraryName)] public static extern void enet_packet_destroy(IntPtr packet);
        [DllImport(LibraryName)] public static extern int enet_peer_send(IntPtr peer, byte channelID, IntPtr packet);
        [DllImport(LibraryName)] public static extern void enet_peer_disconnect(IntPtr peer, uint data);
        [DllImport(LibraryName)] public static extern void enet_peer_disconnect_later(IntPtr peer, uint data);
    }
}
